/*
 * Keeps one process-wide cache of card voice info keyed only by card ID, so each card's
 * ReadOnlyVoiceInfo is built once and then shared. Battle setup can fill it in bulk with
 * CacheCardVoiceInfo. GetCardVoiceInfo builds and stores any entry that is still missing, and
 * ClearCardVoiceInfo empties the cache. The key holds no card master ID, so the master that first
 * creates an entry for an ID is the one every later caller gets until the cache is cleared.
 */
using System.Collections.Generic;

namespace Wizard.Battle.View {
  public static class CardVoiceInfoCache {
    private const int CAP_VOICE_DIC = 32;
    // システムで保持し続ける事が望ましいサイズ
    private const int WARNING_SIZE = 100;
    /// <summary>
    /// Starts with room for CAP_VOICE_DIC entries and grows past that as needed.
    /// </summary>
    private static Dictionary<int, IReadOnlyVoiceInfo> _voiceInfoDic = new Dictionary<int, IReadOnlyVoiceInfo>(CAP_VOICE_DIC);

    /// <summary>
    /// 戦闘に関するカードの音声辞書をすべてクリアする
    /// </summary>
    public static void ClearCardVoiceInfo() {
      _voiceInfoDic.Clear();
    }

    /// <summary>
    /// 戦闘ように必要なカードの音声辞書をすべてインスタンス化する
    /// </summary>
    /// <param name="cardID"></param>
    public static void CacheCardVoiceInfoForBattle(IList<int> cardID) {
      CacheCardVoiceInfo(cardID, CardMaster.BatttleCardMasterId);
    }

    /// <summary>
    /// 指定したIDのカードの音声辞書をすべてインスタンス化する
    /// </summary>
    /// <param name="cardID"></param>
    /// <param name="cardMasterId"></param>
    public static void CacheCardVoiceInfo(IList<int> cardID, CardMaster.CardMasterId cardMasterId) {
      for (int i = 0, l = cardID.Count; i < l; i++) {
        // IDs already present, including repeats within cardID, are skipped, so Add never throws
        // and existing entries are kept.
        if (!_voiceInfoDic.ContainsKey(cardID[i])) {
          _voiceInfoDic.Add(cardID[i], new ReadOnlyVoiceInfo(cardID[i], cardMasterId));
        }
      }
    }

    /// <summary>
    /// 戦闘に必要なカードIDの音声辞書を取得する
    /// </summary>
    /// <param name="cardID"></param>
    /// <returns></returns>
    public static IReadOnlyVoiceInfo GetCardVoiceInfoForBattle(int cardID) {
      return GetCardVoiceInfo(cardID, CardMaster.BatttleCardMasterId);
    }

    /// <summary>
    /// 指定されたIDのカードの音声辞書を取得する
    /// </summary>
    /// <param name="cardID"></param>
    /// <param name="cardMasterId"></param>
    /// <returns></returns>
    public static IReadOnlyVoiceInfo GetCardVoiceInfo(int cardID, CardMaster.CardMasterId cardMasterId) {
      IReadOnlyVoiceInfo voiceInfo = null;
      // A hit returns the stored entry even when it was built from a different cardMasterId.
      if (_voiceInfoDic.TryGetValue(cardID, out voiceInfo)) {
        return voiceInfo;
      }

      voiceInfo = new ReadOnlyVoiceInfo(cardID, cardMasterId);
      _voiceInfoDic.Add(cardID, voiceInfo);
      return voiceInfo;
    }
  }
}
