/*
 * Chooses which voice a card plays for each battle event, using the VoiceDictionaries that the
 * constructor builds from the card ID and master ID. Play voices follow a priority chain: union
 * burst, super skybound art and skybound art by index band, then the enhance voice, ally combo,
 * enemy combo and finally the normal voice. Destroy voices depend on a card ID stored earlier
 * through SetDestroyCardId. Attached-skill voices sit in a list that grows as AddAttachSkillVoice
 * registers new IDs.
 */
using System.Collections.Generic;
using System.Linq;

namespace Wizard.Battle.View
{
using System;
using Cute;
using BGNetwork;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

    public class ReadOnlyVoiceInfo : IReadOnlyVoiceInfo
    {
        public const string IGNORE_OPTION = "_none";
        public const string NONE_NAME = "none";

        /// <summary>
        /// Skill voice indexes fall into three bands of ten: 0-9 union burst, 10-19 skybound art,
        /// 20-29 super skybound art. Each band's NONE value is its exclusive lower bound and its
        /// PLAY value the inclusive upper bound in GetPlayVoice.
        /// </summary>
        public const int UNION_BURST_NONE = 0;
        public const int UNION_BURST_NORMAL = 1;
        public const int UNION_BURST_SHORT = 2;
        public const int UNION_BURST_NORMAL_60 = 3;
        public const int UNION_BURST_SHORT_60 = 4;
        public const int UNION_BURST_NORMAL_DIRECTLY = 5;
        public const int UNION_BURST_SHORT_DIRECTLY = 6;
        public const int UNION_BURST_NORMAL_DIRECTLY_60 = 7;
        public const int UNION_BURST_SHORT_DIRECTLY_60 = 8;

        public const int UNION_BURST_PLAY = 9;

        public const int SKYBOUND_ART_NONE = 10;
        public const int SKYBOUND_ART_NORMAL = 11;
        public const int SKYBOUND_ART_SHORT = 12;
        public const int SKYBOUND_ART_NORMAL_60 = 13;
        public const int SKYBOUND_ART_SHORT_60 = 14;
        public const int SKYBOUND_ART_NORMAL_DIRECTLY = 15;
        public const int SKYBOUND_ART_SHORT_DIRECTLY = 16;
        public const int SKYBOUND_ART_NORMAL_DIRECTLY_60 = 17;
        public const int SKYBOUND_ART_SHORT_DIRECTLY_60 = 18;

        public const int SKYBOUND_ART_PLAY = 19;

        public const int SUPER_SKYBOUND_ART_NONE = 20;
        public const int SUPER_SKYBOUND_ART_NORMAL = 21;
        public const int SUPER_SKYBOUND_ART_SHORT = 22;
        public const int SUPER_SKYBOUND_ART_NORMAL_60 = 23;
        public const int SUPER_SKYBOUND_ART_SHORT_60 = 24;
        public const int SUPER_SKYBOUND_ART_NORMAL_DIRECTLY = 25;
        public const int SUPER_SKYBOUND_ART_SHORT_DIRECTLY = 26;
        public const int SUPER_SKYBOUND_ART_NORMAL_DIRECTLY_60 = 27;
        public const int SUPER_SKYBOUND_ART_SHORT_DIRECTLY_60 = 28;

        public const int SUPER_SKYBOUND_ART_PLAY = 29;

        private VoiceDictionaries _voiceDictionaries;

        public bool HasSummonTokenVoice {
            get {
                // Returns false instead of reading playVoices when no play dictionary was built.
                if (_voiceDictionaries.playVoices == null) {
                    return false;
                }
                return _voiceDictionaries.playVoices.HasSummonTokenVoice;
            }
        }

        public string VoiceId {
            get {
                return _voiceDictionaries.VoiceId;
            }
        }

        /// <summary>
        /// Default -1. GetDestroyVoice compares enemy combo entries against this value, so an
        /// enemy-combo destroy voice is only reachable after SetDestroyCardId stores a matching ID.
        /// </summary>
        private int _destroyCardId = -1;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cardID">カード情報</param>
        public ReadOnlyVoiceInfo(int cardID, CardMaster.CardMasterId cardMasterId)
        {
            _voiceDictionaries = new VoiceDictionaries(cardID, cardMasterId);
        }
        public VoiceAndWaitTime GetPlayVoice(IReadOnlyBattleCardInfo cardInfo, BattlePlayerReadOnlyInfoPair playerPair, int executedFixedUseCostIndex, int skillVoiceIndex)
        {
            VoiceDictionary playVoice = _voiceDictionaries.playVoices;

            // Bands are checked in order: union burst, super skybound art, skybound art. An index
            // outside the band of a voice type the card has falls through. Example:
            // skillVoiceIndex 23 on a card with a super skybound art voice returns
            // GetSuperSkyboundArtVoice(23), while 20 matches no band and goes on to the enhance
            // check.
            if (playVoice.HasUnionBurstVoice) {
                if (skillVoiceIndex > 0 && skillVoiceIndex <= UNION_BURST_PLAY) {
                    return (playVoice.GetUnionBurstVoice(skillVoiceIndex));
                }
            }
            if (playVoice.HasSuperSkyboundArtVoice) {
                if (skillVoiceIndex > SUPER_SKYBOUND_ART_NONE && skillVoiceIndex <= SUPER_SKYBOUND_ART_PLAY) {
                    return (playVoice.GetSuperSkyboundArtVoice(skillVoiceIndex));
                }
            }
            if (playVoice.HasSkyboundArtVoice) {
                if (skillVoiceIndex > SKYBOUND_ART_NONE && skillVoiceIndex <= SKYBOUND_ART_PLAY) {
                    return (playVoice.GetSkyboundArtVoice(skillVoiceIndex));
                }
            }

            // 増幅型のボイスあれば
            if (playVoice.HasFixedUseCost && executedFixedUseCostIndex != -1) {
                // -1 means no fixed-use cost was executed; any other index goes straight to
                // GetEnhanceVoice.
                return playVoice.GetEnhanceVoice(executedFixedUseCostIndex);
            }

            // コンボカードボイスあれば
            if (playVoice.AllyComvoList.Count != 0) {
                // The playing card itself is excluded by reference, so another in-play card with
                // the same base ID can still trigger the ally combo.
                var inPlayCards = playerPair.ReadOnlySelf.SkillInfoInPlayCards.Where(c => (c != cardInfo));
                var list = playVoice.AllyComvoList.Where(c => inPlayCards.Any(o => ((c == o.BaseParameter.BaseCardId))));

                if (list.Count() > 0) {
                    // One matching combo ID is picked at random. If its voice text is empty, the
                    // method moves on to the enemy check rather than trying another match.
                    var voice = playVoice.GetAllyConvVoice(list.ToArray()[new System.Random().Next(0, list.Count())]);
                    if (!string.IsNullOrEmpty(voice.Voice)) { return voice; }
                }
            }
            if (playVoice.EnemyComvoList.Count != 0) {
                // Unlike the ally check, every card the opponent has in play counts, matched by
                // base card ID.
                var list = playVoice.EnemyComvoList.Where(c => playerPair.ReadOnlyOpponent.SkillInfoInPlayCards.Any(o => c == o.BaseParameter.BaseCardId));
                if (list.Count() > 0) {
                    var voice = playVoice.GetEnemyConvVoice(list.ToArray()[new System.Random().Next(0, list.Count())]);
                    if (!string.IsNullOrEmpty(voice.Voice)) { return voice; }
                }

            }
            return playVoice.GetNormalVoice();
        }

        public VoiceAndWaitTime GetSummonTokenVoice()
        {
            return _voiceDictionaries.playVoices.GetSummonTokenVoice();
        }

        public VoiceAndWaitTime GetEvolutionVoice()
        {
            return _voiceDictionaries.evoVoices.GetNormalVoice();
        }

        public VoiceAndWaitTime GetAttackVoice(bool isEvolution)
        {
            // An evolved card uses its evolved attack voice only when that voice has text;
            // otherwise it falls back to the normal attack voice.
            if (isEvolution && !string.IsNullOrEmpty(_voiceDictionaries.evoAtkVoices.GetNormalVoice().Voice)) { return _voiceDictionaries.evoAtkVoices.GetNormalVoice(); }
            return _voiceDictionaries.atkVoices.GetNormalVoice();
        }

        public VoiceAndWaitTime GetDestroyVoice(bool isEvolution, bool isExecutedWhiteRitual)
        {
            VoiceDictionary dest = _voiceDictionaries.destroyVoices;
            // コンボカードのボイスあれば
            if (dest.EnemyComvoList.Count != 0)
            {
                // Only entries equal to the stored destroy card ID remain, so the random pick
                // below chooses among duplicates of that one ID.
                var list = dest.EnemyComvoList.Where(c => c == _destroyCardId);

                if (list.Count() > 0) {
                    var voice = dest.GetEnemyConvVoice(list.ToArray()[new System.Random().Next(0, list.Count())]);
                    if (!string.IsNullOrEmpty(voice.Voice)) { return voice; }
                }
            }

            // Order for an evolved card: evolved earth rite voice, then base earth rite voice
            // (both only when the white ritual ran), then evolved normal voice, then base normal
            // voice. Each step except the last needs non-empty text.
            if (isEvolution)
            {
                VoiceDictionary evoDest = _voiceDictionaries.evoDestroyVoices;
                if (isExecutedWhiteRitual && !string.IsNullOrEmpty(evoDest.GetEarthRiteVoice().Voice)) { return evoDest.GetEarthRiteVoice(); }
                if (isExecutedWhiteRitual && !string.IsNullOrEmpty(dest.GetEarthRiteVoice().Voice)) { return dest.GetEarthRiteVoice(); }
                if (!string.IsNullOrEmpty(evoDest.GetNormalVoice().Voice)) { return evoDest.GetNormalVoice(); }
                return dest.GetNormalVoice();
            }
            else
            {
                if (isExecutedWhiteRitual && !string.IsNullOrEmpty(dest.GetEarthRiteVoice().Voice)) { return dest.GetEarthRiteVoice(); }
                return dest.GetNormalVoice();
            }
        }

        public VoiceAndWaitTime GetSkillVoice(bool isEvolution, int skillIndex)
        {
            // -1 means no skill voice. For any other index the chosen list must exist, be longer
            // than skillIndex and hold a voice with text, or the null voice is returned.
            if (skillIndex == -1) return VoiceAndWaitTime._nullVoice;
            List<VoiceDictionary> list = isEvolution ? _voiceDictionaries.evoSkillVoices : _voiceDictionaries.skillVoices;
            if (list != null && list.Count > 0 && list.Count > skillIndex && !string.IsNullOrEmpty(list[skillIndex].GetNormalVoice().Voice)) { return list[skillIndex].GetNormalVoice(); }
            return VoiceAndWaitTime._nullVoice;
        }

        public int GetSkillVoiceCount(bool isEvolution)
        {
            List<VoiceDictionary> list = isEvolution ? _voiceDictionaries.evoSkillVoices : _voiceDictionaries.skillVoices;
            // -1 tells a missing list apart from an empty one, which returns 0.
            if (list == null) { return -1; }
            return list.Count;
        }

        public void SetDestroyCardId(int id)
        {
            _destroyCardId = id;
        }

        /// <summary>
        /// ボイスファイル名の妥当性チェック
        /// </summary>
        public static bool IsInvalidFileName(string voiceData)
        {
            // True for null or empty names, the exact name "none", or any name containing "_none".
            // For example, "abc_none" is invalid while "abc" is not.
            return (string.IsNullOrEmpty(voiceData) || voiceData == NONE_NAME || voiceData.Contains(IGNORE_OPTION));
        }

        /// <summary>
        /// 付与スキルのボイスを登録する
        /// </summary>
        public int AddAttachSkillVoice(string id) {
            // Reuses an existing entry whose voice list already contains id. Example: with two
            // entries, an id found in the second entry's list returns 1 and adds nothing. An id
            // found in neither is appended as a third entry and returns 2.
            VoiceDictionary voice = _voiceDictionaries.attachSkillVoices.Find(v => v.GetAllVoiceList().Contains(id));
            if (voice != null) {
                return _voiceDictionaries.attachSkillVoices.IndexOf(voice);
            }
            _voiceDictionaries.attachSkillVoices.Add(new VoiceDictionary(id));

            return (_voiceDictionaries.attachSkillVoices.Count - 1);
        }
        public string GetAttachSkillVoice(int index) {
            if (index >= 0 && index < _voiceDictionaries.attachSkillVoices.Count) {
                // Returns the first name in that entry's voice list; indexes outside the list give
                // an empty string.
                return _voiceDictionaries.attachSkillVoices[index].GetAllVoiceList()[0];
            }
            return string.Empty;
        }
    }
}
