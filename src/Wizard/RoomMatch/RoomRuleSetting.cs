/*
 * Holds the settings a room is created with: friend and guild watch flags, the battle parameters,
 * and the callbacks the deck-selection screen runs on decide or cancel. It also maps a
 * BattleParameter to caption, battle-type and win-type strings looked up in Data.SystemText. A new
 * instance starts as an OpenRoom battle with Format.Max, TwoPickFormat.None, a Bo1 rule and no
 * open deck. The static helpers do not use instance state. Any combination they do not map logs an
 * error and yields an empty string instead of throwing.
 */
using System;
using UnityEngine;
using Wizard.UIFriend;

namespace Wizard.RoomMatch
{
    public class RoomRuleSetting {

        // フレンド観戦を有効化
        public bool EnableFriendWatch { get; set; }

        // ギルド観戦を有効化
        public bool EnableGuildWatch { get; set; }

        // デッキ選択画面で「設定を決定」ボタンを押された際の処理
        public Action OnDecide;

        // デッキ選択画面で「設定キャンセル」ボタンを押された際の処理
        public Action OnCancel;

        // ルーム側で指定するバトル情報
        // ルーム作成呼び出し時にアプリから指定する
        public BattleParameter BattleParameterInstance { get; set; } = new BattleParameter(NetworkDefine.ServerBattleType.OpenRoom,
            Format.Max, TwoPickFormat.None, RoomConnectController.BattleRule.Bo1, false);

        /// <summary>
        /// EnableGuildWatch is not set here, so it stays at the bool default of false.
        /// </summary>
        public RoomRuleSetting()
        {
            EnableFriendWatch = false;
        }

        /// <summary>
        /// Builds a new BattleParameter from the source's five values instead of assigning the
        /// source's instance. Later replacing the BattleParameterInstance of either setting
        /// therefore does not affect the other. The two callbacks are copied by reference, so both
        /// settings then invoke the same handlers.
        /// </summary>
        public void CopyFrom(RoomRuleSetting src) {
            BattleParameterInstance = new BattleParameter(
                src.BattleParameterInstance.BattleType,
                src.BattleParameterInstance.DeckFormat,
                src.BattleParameterInstance.TwoPickFormat,
                src.BattleParameterInstance.Rule,
                src.BattleParameterInstance.IsOpenDeckRoom);
            EnableFriendWatch = src.EnableFriendWatch;
            OnDecide = src.OnDecide;
            OnCancel = src.OnCancel;
        }

        /// <summary>
        /// Only the battle type decides this: deck format, two-pick format and rule are ignored.
        /// </summary>
        public bool Is2Pick
        {
            get {
                if (BattleParameterInstance.BattleType == NetworkDefine.ServerBattleType.RoomTwoPick) {
                    return true;
                }
                return false;
            }
        }


        /*************************
         * キャプション文字列を取得
         *************************/
        public static string GetTopBarString(BattleParameter battleParameter, bool isTournament) {
            // Two-pick rooms are resolved first and never reach the deck-format switch. For other
            // rooms, the caption depends on the deck format and, for most formats, on the rule.
            // Most keys have a separate variant chosen when isTournament is true.
            SystemText systemText = Data.SystemText;
            // The checks run in a fixed order, so the first match wins. For example, a Cube room
            // with a Bo3 rule gets the Cube caption. A Backdraft room with a Bo3 rule gets the Bo3
            // caption, not the Backdraft one. A two-pick room with a Bo1 rule and
            // TwoPickFormat.None falls through to the last key.
            if (battleParameter.BattleType == NetworkDefine.ServerBattleType.RoomTwoPick) {
                if (battleParameter.TwoPickFormat == TwoPickFormat.Cube) {
                    return systemText.Get(!isTournament ? "RoomBattle_0112" : "RoomBattle_0149");
                }
                if (battleParameter.Rule == RoomConnectController.BattleRule.Bo3) {
                    return systemText.Get(!isTournament ? "RoomBattle_0131" : "RoomBattle_0145");
                }
                if (battleParameter.Rule == RoomConnectController.BattleRule.Bo5) {
                    return systemText.Get(!isTournament ? "RoomBattle_0132" : "RoomBattle_0146");
                }
                if (battleParameter.TwoPickFormat == TwoPickFormat.Backdraft) {
                    return systemText.Get(!isTournament ? "RoomBattle_0081" : "RoomBattle_0147");
                }
                if (battleParameter.TwoPickFormat == TwoPickFormat.Chaos) {
                    return systemText.Get(!isTournament ? "Chaos_RoomTitle" : "Chaos_ConventionRoomTitle");
                }
                return systemText.Get(!isTournament ? "RoomBattle_0054" : "RoomBattle_0144");
            }
            // Rotation, Unlimited and PreRotation each map all five rules to their own keys. Hof
            // ignores the rule, and Windfall ignores both the rule and the tournament flag.
            Format deckFormat = battleParameter.DeckFormat;
            switch (deckFormat) {
                case Format.Rotation: {
                    RoomConnectController.BattleRule rule11 = battleParameter.Rule;
                    switch (rule11) {
                        case RoomConnectController.BattleRule.Bo1:
                            return systemText.Get(!isTournament ? "RoomBattle_0108" : "RoomBattle_0135");
                        case RoomConnectController.BattleRule.Bo3:
                            return systemText.Get(!isTournament ? "RoomBattle_0082" : "RoomBattle_0136");
                        case RoomConnectController.BattleRule.Bo5:
                            return systemText.Get(!isTournament ? "RoomBattle_0083" : "RoomBattle_0137");
                        case RoomConnectController.BattleRule.Bo3Ban:
                            return systemText.Get(!isTournament ? "RoomBattle_0152" : "RoomBattle_0158");
                        case RoomConnectController.BattleRule.Bo5Ban:
                            return systemText.Get(!isTournament ? "RoomBattle_0153" : "RoomBattle_0159");
                        // An unmapped rule breaks out of both switches and reaches the error log
                        // below.
                        default: {
                                break;
                            }
                    }
                    break;
                }
                case Format.Unlimited: {
                    RoomConnectController.BattleRule rule10 = battleParameter.Rule;
                    switch (rule10) {
                        case RoomConnectController.BattleRule.Bo1:
                            return systemText.Get(!isTournament ? "RoomBattle_0109" : "RoomBattle_0138");
                        case RoomConnectController.BattleRule.Bo3:
                            return systemText.Get(!isTournament ? "RoomBattle_0110" : "RoomBattle_0139");
                        case RoomConnectController.BattleRule.Bo5:
                            return systemText.Get(!isTournament ? "RoomBattle_0111" : "RoomBattle_0140");
                        case RoomConnectController.BattleRule.Bo3Ban:
                            return systemText.Get(!isTournament ? "RoomBattle_0154" : "RoomBattle_0160");
                        case RoomConnectController.BattleRule.Bo5Ban:
                            return systemText.Get(!isTournament ? "RoomBattle_0155" : "RoomBattle_0161");
                        default: {
                                break;
                            }
                    }
                    break;
                }
                case Format.Hof:
                    return systemText.Get(!isTournament ? "RoomBattle_0124" : "RoomBattle_0148");
                case Format.Windfall:
                    return systemText.Get("RoomBattle_0169");
                case Format.PreRotation: {
                    RoomConnectController.BattleRule rule2 = battleParameter.Rule;
                    switch (rule2) {
                        case RoomConnectController.BattleRule.Bo1:
                            return systemText.Get(!isTournament ? "RoomBattle_0125" : "RoomBattle_0141");
                        case RoomConnectController.BattleRule.Bo3:
                            return systemText.Get(!isTournament ? "RoomBattle_0126" : "RoomBattle_0142");
                        case RoomConnectController.BattleRule.Bo5:
                            return systemText.Get(!isTournament ? "RoomBattle_0127" : "RoomBattle_0143");
                        case RoomConnectController.BattleRule.Bo3Ban:
                            return systemText.Get(!isTournament ? "RoomBattle_0156" : "RoomBattle_0162");
                        case RoomConnectController.BattleRule.Bo5Ban:
                            return systemText.Get(!isTournament ? "RoomBattle_0157" : "RoomBattle_0163");
                        default: {
                                break;
                            }
                    }
                    break;
                }
            }
            // This is reached for any deck format not listed, such as the default Format.Max on a
            // non-two-pick battle, and for any rule outside the five mapped ones. All four
            // parameter fields are logged to help trace the case.
            Debug.LogError(string.Format("unknown BattleParameter\n  BattleType : {0}\n  DeckParameter : {1}\n  Rule : {2}\n  TwoPickFormat : {3}", battleParameter.BattleType, battleParameter.DeckFormat, battleParameter.Rule, battleParameter.TwoPickFormat));
            return "";
        }
        public static string GetBattleTypeString(BattleParameter battleParameter) {
            // Only two-pick rooms are told apart here, by two-pick format, with TwoPickFormat.None
            // taking the default key. Every other battle type shares one key, whatever its deck
            // format.
            SystemText systemText = Data.SystemText;
            if (battleParameter.BattleType == NetworkDefine.ServerBattleType.RoomTwoPick) {
                switch (battleParameter.TwoPickFormat) {
                    case TwoPickFormat.Backdraft:
                        return systemText.Get("RoomBattle_0080");
                    case TwoPickFormat.Cube:
                        return systemText.Get("RoomBattle_0113");
                    case TwoPickFormat.Chaos:
                        return systemText.Get("Chaos_FormatName");
                    default:
                        return systemText.Get("RoomBattle_0093");
                }
            }
            return systemText.Get("Battle_0463");
        }
        public static string GetWinTypeString(RoomConnectController.BattleRule rule) {
            // Depends only on the rule, so two-pick and deck-format rooms with the same rule get
            // the same string.
            SystemText systemText = Data.SystemText;
            switch (rule) {
                case RoomConnectController.BattleRule.Bo1:
                    return systemText.Get("RoomBattle_0079");
                case RoomConnectController.BattleRule.Bo3:
                    return systemText.Get("RoomBattle_0077");
                case RoomConnectController.BattleRule.Bo5:
                    return systemText.Get("RoomBattle_0078");
                case RoomConnectController.BattleRule.Bo3Ban:
                    return systemText.Get("RoomBattle_0150");
                case RoomConnectController.BattleRule.Bo5Ban:
                    return systemText.Get("RoomBattle_0151");
                default:
                    // An unknown rule is logged and answered with an empty string, as
                    // GetTopBarString does.
                    Debug.LogError("未知のルール：" + rule);
                    return "";
            }
        }
    }
}
