/*
 * Records, just before a battle scene loads, which deck, format and leader were used so later
 * screens can restore the selection. Two-pick, sealed, ColosseumWindFall and watched battles save
 * nothing. Single battle types store their deck format first. Room battles at Format.Max,
 * PreRotation decks, convention mode and the class-tutorial story each take a short path and
 * return. Colosseum battles save the edited deck list as JSON, while other types save deck IDs,
 * flags and leader, plus a MyPage entry for owned-card decks. Story and Quest battles also record
 * pre-build deck details.
 */
using static Wizard.Master;
using Wizard;
using Wizard.UI;
using LitJson;
using UnityEngine;

namespace Wizard
{
    public static class BattleSceneChangeUtility
    {
        /// <summary>
        /// バトルシーンに遷移する際に処理を行う。
        /// </summary>
        public static void OnChangeSceneBattle()
        {
            var dataMgr = GameMgr.GetIns().GetDataMgr();
            if (dataMgr.IsTwoPickBattleType()
                || dataMgr.m_BattleType == DataMgr.BattleType.Sealed
                || dataMgr.m_BattleType == DataMgr.BattleType.ColosseumWindFall
                || GameMgr.GetIns().IsWatchBattle)
            {
                return;
            }

            // This happens before the room-battle and format checks below, so a single battle's
            // format is stored even when a later branch returns early.
            if (DataMgr.IsSingleBattleType(dataMgr.m_BattleType))
            {
                // シングルバトル時、内部保持したBO3出現時用のフォーマット情報を保存
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_FORMAT_FOR_SINGLE_RECOVER,
                    (int)dataMgr.GetSelectDeckFormat());
            }

            if (dataMgr.m_BattleType == DataMgr.BattleType.RoomBattle && Data.CurrentFormat == Format.Max)
            {
                return;
            }

            // PreRotation decks save only the selected deck, leader and deck ID, skipping the
            // MyPage and Colosseum keys below.
            if (dataMgr.GetSelectDeckFormat() == Format.PreRotation)
            {
                // 離島マナー時以外で離島デッキを使用した場合
                SaveLastBattleInfoForPreRelease();
                return;
            }

            // コンベンション時に選択したデッキを覚えておく
            if (Convention.Offline.IsConventionMode)
            {
                // オフライン、離島（コンベンション）対戦時、次回起動時に利用する
                // 「前回選択したデッキ」情報を保持する
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.CONVENTION_LAST_SELECT_DECK_ID, dataMgr.GetSelectDeckId());
                // Convention mode keeps just the deck ID for the next launch and saves nothing
                // else.
                return;
            }

            //クラスチュートリアル→シナリオ学習中の場合はstoryのデッキ選択状態に強制。
            if (dataMgr.m_BattleType == DataMgr.BattleType.Story && AreaSelectUI.IsClassTutorial)
            {
                // Forces the selection back to deck ID 0 and skips all other saving.
                GameMgr.GetIns().GetDataMgr().SetSelectDeckId(0);
                return;
            }

            if (dataMgr.m_BattleType == DataMgr.BattleType.ColosseumNormal || dataMgr.m_BattleType == DataMgr.BattleType.ColosseumHof)
            {
                // コロッセオ時の編集デッキを保存する
                string deckData = LitJson.JsonMapper.ToJson(dataMgr.GetCurrentDeckData());
                // The Colosseum deck is saved as its full card list in JSON along with the sleeve
                // ID, and the default-deck flag is forced to false.
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_CARD_LIST, deckData);
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_SLEEVE_ID, dataMgr.GetPlayerSleeveId().ToString());
                PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.LAST_BATTLE_IS_DEFDECK, false);
            }
            else
            {
                // The last argument is true only for Story and Practice battles.
                deckSelectEnd.SaveLastSelectDeck(
                                    dataMgr.GetSelectDeckId(),
                                    dataMgr.GetSelectDefDeck(),
                                    dataMgr.GetSelectTrialDeck(),
                                    Data.CurrentFormat,
                                    dataMgr.m_BattleType == DataMgr.BattleType.Story ||
                                    dataMgr.m_BattleType == DataMgr.BattleType.Practice);

                PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.LAST_BATTLE_IS_DEFDECK, dataMgr.GetSelectDefDeck());
                PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.LAST_BATTLE_IS_TRIALDECK, dataMgr.GetSelectTrialDeck());
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_ID, dataMgr.GetSelectDeckId());

                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_LEADER_ID, dataMgr.GetPlayerCharaId());

                // Example: a pre-built deck is skipped. A custom deck holding even one card not
                // possessed under the format's default behaviour is also skipped. Only fully owned
                // custom decks update the MyPage keys.
                if (!dataMgr.IsPreBuildDeck && !DeckData.ContainsNonPossessionCard(
                        dataMgr.GetCurrentDeckData(),
                        FormatBehaviorManager.GetDefaultBehaviour(dataMgr.GetSelectDeckFormat())))
                {
                    // 保有カードのみで構成された任意のデッキで、対戦した場合
                    // リストのインデックスではなく、デッキIDと対戦したフォーマットを記録する
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_FORMAT_FOR_MYPAGE, (int)dataMgr.GetSelectDeckFormat());
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_ID_FOR_MYPAGE, dataMgr.GetSelectDeckId());
                    PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.LAST_BATTLE_IS_DEFAULT_DECK_FOR_MYPAGE, dataMgr.GetSelectDefDeck());
                }

                // コロッセオ時の編集デッキを保存していたもを削除する
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_CARD_LIST, string.Empty);
                // Emptying the Colosseum list and sleeve keeps values from an earlier Colosseum
                // battle from lingering.
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_SLEEVE_ID, string.Empty);
            }

            // Only reached for non-tutorial Story and for Quest. These mark the story battle done
            // and store whether a pre-built deck was used, along with its ID.
            if (dataMgr.m_BattleType == DataMgr.BattleType.Story || dataMgr.m_BattleType == DataMgr.BattleType.Quest)
            {
                // シナリオ、ストーリークエストで、対戦した場合、
                // 選択したデッキをマイページに表示されないようにする。
                Data.StoryInfo.IsStoryBattleDone = true;
                // ビルドデッキを使用したかを保存する
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_SELECT_IS_BUILD_DECK, (dataMgr.IsPreBuildDeck ? 1 : 0));
                // 選択したデッキのIDも保存する。
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_SELECT_STORY_PRE_BUILD_DECK, dataMgr.GetSelectDeckId());
            }
        }

        /// <summary>
        /// PreRotation使用時にバトルに入る際の保存処理
        /// </summary>
        private static void SaveLastBattleInfoForPreRelease()
        {
            var mgr = GameMgr.GetIns().GetDataMgr();

            deckSelectEnd.SaveLastSelectDeck(
                mgr.GetSelectDeckId(),
                mgr.GetSelectDefDeck(),
                mgr.GetSelectTrialDeck(),
                Data.CurrentFormat,
                mgr.m_BattleType == DataMgr.BattleType.Story ||
                mgr.m_BattleType == DataMgr.BattleType.Practice);

            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_LEADER_ID, mgr.GetPlayerCharaId());
            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_ID, mgr.GetSelectDeckId());
        }
    }
}
