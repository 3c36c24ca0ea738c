/*
 * Describes the settings of a gathering, either a free battle or a tournament, and loads them from
 * one of two sources: two server JSON objects or stored player prefs. The JSON constructor takes
 * member limit, owner participation, watch mode and type from the room data, and builds the battle
 * parameters from that same object. It takes deck-entry, tournament format and reset from the
 * config object. SaveToPlayerPrefs and LoadFromPlayerPrefs write and read the same eleven keys, so
 * a saved rule can be restored. SaveToPlayerPrefs reads BattleParameterInstance, so it needs an
 * instance built from JSON or already loaded; the parameterless constructor leaves it unset.
 */
using System.
Collections.Generic;

using UnityEngine.SocialPlatforms.GameCenter;
using Cute;
using Wizard.RoomMatch
;
namespace Wizard
{
    public class GatheringRule
    {
        public enum eRole
        {
            NONE,
            OWNER,
            GUEST,
        }

        /// <summary>
        /// Numbering starts at 1, so a received or stored 0 casts to a value with no named member.
        /// </summary>
        public enum eType
        {
            FREE_BATTLE = 1,
            TOURNAMENT,
        }

        /// <summary>
        /// Also starts at 1; the int stored in player prefs and the server's watch_type are cast
        /// straight to this type.
        /// </summary>
        public enum eWatchSetting
        {
            OWNER_ONLY = 1,     // オーナーのみ
            ALL_MEMBER,         // 観戦希望するメンバー
            NONE,               // 観戦しない
        };

        public enum eTournamentType
        {
            NONE,
            SINGLE_ELIMINATION,  // シングル・エリミネーション
            DOUBLE_ELIMINATION,  // ダブル・エリミネーション
        };

        //-----------------------------------------------
        public const int DEFAULT_DECK_ENTRY_MINUTE = 5; //デッキエントリー制限最短時間
        public const int ID_NUMBER_OF_DIGIT = 6;
        public const int DEFAULT_MAX_MEMBER = 2;
        public const int DEFAULT_BATTLE_HOUR = 1;
        public const eWatchSetting DEFAULT_WATCH_SETTING = eWatchSetting.OWNER_ONLY;
        
        //-----------------------------------------------
        public eType Type { get; set; } = eType.FREE_BATTLE;
        public int MaxMember { get; set; } = DEFAULT_MAX_MEMBER;
        public int BattleTimeHour { get; set; } = DEFAULT_BATTLE_HOUR;
        public int DeckEntryTimeMinute { get; set; } = DEFAULT_DECK_ENTRY_MINUTE;
        public bool IsOwnerEntryBattle { get; set; } = true;
        public bool IsEntryDeckOnly { get; set; }
        public bool IsReset;
        public eWatchSetting WatchSetting { get; set; } = eWatchSetting.OWNER_ONLY;
        public eTournamentType TournamentType { get; set; }

        public BattleParameter BattleParameterInstance { get; private set; }

        //-----------------------------------------------

        //***********************************************
        public string GetGatheringTypeString()
        {
            return GatheringUtility.GetGatheringTypeString(Type, TournamentType, IsReset);
        }

        //***********************************************
        /// <summary>
        /// 仮リセットの有無の文字列を取得
        /// </summary>
        public string GetGatheringResetString()
        {
            // Returns one of two fixed labels, for with and without a provisional reset.
            if (IsReset == false)
            {
                return "仮リセットなし";
            }
            else
            {
                return "仮リセットあり";
            }
        }
        //***********************************************
        //トーナメント判定
        public bool IsTournament
        {
            // Depends only on TournamentType, not on Type, so Type TOURNAMENT with TournamentType
            // NONE still gives false.
            get { return (TournamentType == eTournamentType.SINGLE_ELIMINATION || TournamentType == eTournamentType.DOUBLE_ELIMINATION); }
        }

        //JSonからコンストラクタへ--------------------------------
        public GatheringRule() { }

        public GatheringRule(LitJson.JsonData data, LitJson.JsonData config)
        {
            // The battle parameters come from the same room data object as the fields below, not
            // from config.
            this.BattleParameterInstance = BattleParameter.JsonToBattleParameter(data);

            this.MaxMember = data["join_member_limit"].ToInt();
            // Only the value 1 means the owner joins the battle; any other number gives false.
            this.IsOwnerEntryBattle = data["is_master_joined"].ToInt() == 1 ? true : false;
            this.WatchSetting = (eWatchSetting)data["watch_type"].ToInt();

            this.Type = (eType)data["gathering_type"].ToInt();

            // A tournament always forces deck-entry-only and ignores the config flag. For other
            // types the flag is read only when config has the key; otherwise it keeps its default
            // of false.
            if (this.Type == eType.TOURNAMENT)
            {
                this.IsEntryDeckOnly = true;
            }
            else if (config.Keys.Contains("is_deck_entry"))
            {
                this.IsEntryDeckOnly = config["is_deck_entry"].ToInt() == 1;
            }
            // When either key is missing from config, the field keeps its default: TournamentType
            // NONE and IsReset false. The out variable val is reused by the second lookup.
            if (JsonDataExtension.TryGetValue(config, "format", out var val))
            {
                TournamentType = (eTournamentType) val.ToInt();
            }
            if (JsonDataExtension.TryGetValue(config, "is_reset", out val))
            {
                IsReset = val.ToInt() == 1 ? true : false;
            }
        }

        //プレイヤープリファレンスへ保存と読み出し----------------
        public void SaveToPlayerPrefs()
        {
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.GATHERING_MAX_MEMBER, MaxMember);
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.GATHERING_FORMAT, (int)BattleParameterInstance.DeckFormat);
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.GATHERING_BATTLE_STYLE, (int)BattleParameterInstance.Rule);
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.GATHERING_BATTLE_TYPE, (int)Type);
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.GATHERING_BATTLE_TORNAMENT_TYPE, (int)TournamentType);
                PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.GATHERING_IS_RESET, IsReset);
                PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.GATHERING_OWNER_ENTRY_BATTLE, IsOwnerEntryBattle);
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.GATHERING_WATCH_SETTING, (int)WatchSetting);
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.GATHERING_DECK_ENTRY_MINUTE, DeckEntryTimeMinute);
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.GATHERING_BATTLE_HOUR, BattleTimeHour);
                PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.GATHERING_IS_ENTRY_DECK_ONLY, IsEntryDeckOnly);
        }

        public void LoadFromPlayerPrefs()
        {
            MaxMember = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.GATHERING_MAX_MEMBER);
            Format format = (Format)PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.GATHERING_FORMAT);
            // A saved PreRotation format is restored only while Prerelease status is PRE_ROTATION.
            // Otherwise it falls back to Rotation, so an old saved choice does not reopen that
            // format.
            if (format == Format.PreRotation &&
                Prerelease.Status != Prerelease.eStatus.PRE_ROTATION)
            {
                format = Format.Rotation;
            }

            // Rebuilds the battle parameters from the stored format and battle style, with the
            // gathering battle type and no two-pick format.
            BattleParameterInstance = new BattleParameter(NetworkDefine.ServerBattleType.Gathering,
                format,
                TwoPickFormat.None,
                (RoomConnectController.BattleRule)PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.GATHERING_BATTLE_STYLE),
                false);
            IsOwnerEntryBattle = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.GATHERING_OWNER_ENTRY_BATTLE);
            WatchSetting = (eWatchSetting)PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.GATHERING_WATCH_SETTING);
            DeckEntryTimeMinute = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.GATHERING_DECK_ENTRY_MINUTE);
            BattleTimeHour = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.GATHERING_BATTLE_HOUR);
            IsEntryDeckOnly = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.GATHERING_IS_ENTRY_DECK_ONLY);
            Type = (eType)PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.GATHERING_BATTLE_TYPE);
            TournamentType = (eTournamentType)PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.GATHERING_BATTLE_TORNAMENT_TYPE);
            IsReset = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.GATHERING_IS_RESET);
        }
    }
}
