/*
 * Chat action panel whose button lets a guild member create an open room that is posted to guild
 * chat. A click checks room maintenance codes, restores the last rule and format from PlayerPrefs
 * into a RoomRuleSetting, and opens the rule select dialog. When the player decides, OnDecide
 * builds owner parameters and CreateRoom connects. On success, chat polling stops and the view
 * switches to the Room scene.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Wizard
{
    public class GuildChatSendRoomMatchUI : MonoBehaviour, IChatActionUI
    {
        [SerializeField]
        private UIButton _buttonRoomMatch;

        /// <summary>
        /// Kept from Init so CreateRoom can stop chat polling once a room is created.
        /// </summary>
        ChatConnectController _chatConnectCtr;

        public void Init(IChatSettings chatSettings, ChatConnectController chatConnectCtr, ChatLogUI chatLogUI, Action actionAddNewChatLogAfterSendChat)
        {
            _chatConnectCtr = chatConnectCtr;
            // Clearing first means a repeated Init replaces the handler instead of stacking a
            // second one.
            _buttonRoomMatch.onClick.Clear();

            _buttonRoomMatch.onClick.Add(new EventDelegate(() =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

                // Room creation is blocked when all rooms are under maintenance, or when normal
                // battle and two-pick both are, leaving neither mode; error number 2030 is shown.
                if (Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_ALL_MAINTENANCE) ||
                (Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_BATTLE_MAINTENANCE) && Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_TWOPICK_MAINTENANCE)))
                {
                    ErrorDialog.Dialog.Create(2030);
                    return;
                }

                // オープンルールセッティング生成
                RoomMatch.RoomRuleSetting setting = new RoomMatch.RoomRuleSetting();

                // 2pick か 通常対戦かのフラグ保持
                bool isTwoPickFirstSelect = IsTwoPickFirstSelect();

                //各種パラメータを決められた通りにセットする
                if (isTwoPickFirstSelect)
                {
                    // Two-pick path: the last rule and two-pick format are restored, falling back
                    // to Bo1 and TwoPickFormat.Normal, and DeckFormat is fixed to Format.TwoPick.
                    setting.BattleParameterInstance.Rule = RoomMatch.RoomRuleSelectDialog.GetLastRule(PlayerPrefsWrapper.LAST_ROOM_MATCH_RULE_2PICK, RoomMatch.RoomConnectController.BattleRule.Bo1); //前回選択したルールを復元
                    setting.BattleParameterInstance.DeckFormat = Format.TwoPick;
                    setting.BattleParameterInstance.TwoPickFormat = RoomMatch.RoomRuleSelectDialog.GetLastTwoPickFormat(PlayerPrefsWrapper.LAST_ROOM_MATCH_FORMAT_2PICK, TwoPickFormat.Normal);//前回選択したフォーマットを復元
                }
                else
                {
                    // Normal path: the stored integer is cast straight to Format, and
                    // TwoPickFormat is set to None.
                    setting.BattleParameterInstance.DeckFormat = (Format)PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.ROOM_MATCH_FORMAT); //前回選択したフォーマットを復元
                    setting.BattleParameterInstance.Rule = RoomMatch.RoomRuleSelectDialog.GetLastRule(PlayerPrefsWrapper.LAST_ROOM_MATCH_RULE, RoomMatch.RoomConnectController.BattleRule.Bo1); //前回選択したルールを復元
                    setting.BattleParameterInstance.TwoPickFormat = TwoPickFormat.None;
                }

                // オープンルールセッティング生成
                RoomMatch.RoomRuleSelectDialog dialog;
                // The out dialog is not used further here; the decide handler is attached to the
                // same setting object right after.
                RoomMatch.RoomRuleSelectDialog.Create(setting, out dialog, isTwoPickFirstSelect, true);

                // 戦う！押下時
                setting.OnDecide = () =>
                {
                    // パラメータ生成
                    var param = new RoomMatch.RoomConnectController.InitializeParameter(
                        RoomMatch.RoomConnectController.PositionMode.OWNER,
                        setting.BattleParameterInstance,
                        "");

                    // オープンルーム初期化
                    param.IsPermitFriendWatch = setting.EnableFriendWatch;
                    param.IsPermitGuildWatch = setting.EnableGuildWatch;
                    // The room is created in OWNER mode with an empty room id, and is flagged for
                    // posting to guild chat.
                    param.IsGuildChatPost = true;

                    // Started on UIManager rather than this component, so the coroutine is not
                    // tied to this panel's lifetime across the scene change.
                    UIManager.GetInstance().StartCoroutine(CreateRoom(param));
                };
            }));
        }

        private System.Collections.IEnumerator CreateRoom(Wizard.RoomMatch.RoomConnectController.InitializeParameter param)
        {
            UIManager.GetInstance().createInSceneCenterLoading(true, false, true, null);

            // ルームコネクト生成
            var room = new Wizard.RoomMatch.RoomConnectController(param);

            // ルーム接続
            yield return UIManager.GetInstance().StartCoroutine(room.StartConnect(""));

            // 成功かどうか
            if (room.ConnectRoomResultType == Wizard.RoomMatch.RoomConnectController.ConnectRoomResult.Success)
            {
                // Polling stops only on success; after a failed connect the chat keeps polling.
                _chatConnectCtr.StopPolling();

                GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RoomBattle;
                // 招待フラグの解除
                UIManager.GetInstance()._Footer.InviteIconDisp(false);
                // ロビーからオープン対戦に切り替わる
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Room, null);
            }

            // The loading indicator is closed on both success and failure.
            UIManager.GetInstance().closeInSceneCenterLoading(true, false);
        }

        /// <summary>
        /// Normal battle maintenance forces two-pick, and two-pick maintenance forces normal
        /// battle. Otherwise a stored base rule of 1 means two-pick. The case where both are under
        /// maintenance never reaches here, because the click handler returns first.
        /// </summary>
        private bool IsTwoPickFirstSelect()
        {
            // 通常対戦メンテの場合、常に2pick
            if (Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_BATTLE_MAINTENANCE))
            {
                return true;
            }

            // 2pickメンテの場合、常に通常対戦
            if (Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_TWOPICK_MAINTENANCE))
            {
                return false;
            }

            return PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_ROOM_MATCH_BASE_RULE) == 1;
        }
    }
}
