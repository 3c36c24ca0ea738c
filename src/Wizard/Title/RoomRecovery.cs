/*
 * Resumes or abandons an interrupted room match during the title sequence. Start skips the step
 * when the saved RoomRecoveryStatus is STATUS_RECOVERY_NONE or a battle recovery is pending.
 * Otherwise it asks the player in a dialog and starts the RecoveryRoom coroutine on UIManager,
 * either to return or to abort. RecoveryRoom resets the software after an abort or an error; on a
 * return it rebuilds a RoomConnectController from the server's recovery parameters, reconnects and
 * sets IsFinished. The static Nt methods form a separate exit path that shares
 * _connectControllerNt, so RoomExitCoroutineNt must run before OnReceivedNt or
 * FinishCancelRoomRecoveryNt can use it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;
using static Cute.Toolbox;
using UnityEngine;
using Wizard;
using Wizard.RoomMatch;

namespace Wizard.Title
{
    public class RoomRecovery : ITitleProc
    {
        public bool IsFinished
        {
            get;
            private set;
        }

        public bool IsCanceled
        {
            get;
            private set;
        }

        /// <summary>
        /// Values of Data.Load.data.RoomRecoveryStatus that Start and the dialog handlers compare
        /// against.
        /// </summary>
        public const int STATUS_RECOVERY_NONE = 0;
        public const int STATUS_RECOVERY_ENABLE = 1;
        public void Start()
        {
            if (Data.Load.data.RoomRecoveryStatus == STATUS_RECOVERY_NONE)
            {
                // 通常起動
                IsFinished = true;
                return;
            }

            if (UIManager.GetInstance().isBattleRecovery)
            {
                // ＳＤバトルの復帰が優先。何もしなくていいのでスルー
                IsFinished = true;
                return;
            }

            // When OCFastCompetitionManager needs a return, this dialog replaces the usual one.
            // Its first button keeps isOcFastNotBattleRecovery true and returns to the room. Its
            // second button calls OCFastRefuseReturn first and starts the abort only in that
            // call's callback.
            if (OCFastCompetitionManager.GetInstance().isNeedReturn())
            {
                DialogBase waitConvenDialog = UIManager.GetInstance().CreateDialogClose(false);
                waitConvenDialog.SetText(Data.SystemText.Get("Nt_Offline_211"), false);
                waitConvenDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
                waitConvenDialog.SetButtonText(Data.SystemText.Get("Title_0020"), Data.SystemText.Get("Title_0021"));
                waitConvenDialog.onPushButton1 = () =>
                {
                    UIManager.GetInstance().isOcFastNotBattleRecovery = true;
                    // Start only ruled out STATUS_RECOVERY_NONE, so the status is checked again
                    // here before the return is started.
                    if (Data.Load.data.RoomRecoveryStatus == STATUS_RECOVERY_ENABLE)
                    {
                        UIManager.GetInstance().StartCoroutine(RecoveryRoom(true));
                    }
                };
                waitConvenDialog.onPushButton2 = () =>
                {
                    OCFastCompetitionManager.GetInstance().OCFastRefuseReturn(() =>
                        {
                            UIManager.GetInstance().isOcFastNotBattleRecovery = false;
                            UIManager.GetInstance().StartCoroutine(RecoveryRoom(false));
                        });
                };
                waitConvenDialog.SetFadeButtonEnabled(false);
            }
            else
            {
                UIManager.GetInstance().isOcFastNotBattleRecovery = false;
                if (Data.Load.data.RoomRecoveryStatus == STATUS_RECOVERY_ENABLE)
                {
                    RecoveryRoomStart();
                }
            }
        }

        private void RecoveryRoomStart()
        {
            // 対戦部屋へ戻る
            Action Yes = () =>
            {
                LocalLog.SendLastTraceLog();
                UIManager.GetInstance().StartCoroutine(RecoveryRoom(true));
            };

            // セーブデータ削除（ソフトウェアリセット）
            Action No = () =>
            {
                UIManager.GetInstance().StartCoroutine(RecoveryRoom(false));
            };

            SystemText sysText = Data.SystemText;

            DialogBase messageDialog = UIManager.GetInstance().CreateDialogClose(false);
            messageDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            messageDialog.SetText(sysText.Get("RoomBattle_0115"), false);
            messageDialog.SetButtonText(sysText.Get("RoomBattle_0116"), sysText.Get("RoomBattle_0117"));
            // The sub-text prefab is loaded from Resources, attached to the dialog and then given
            // its text.
            GameObject obj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/layoutParts/Dialog/DialogSubText")) as GameObject;
            messageDialog.SetObj(obj);
            obj.GetComponent<DialogSubText>().SetSubText(sysText.Get("Title_0035"));
            messageDialog.onPushButton1 = Yes;
            messageDialog.onPushButton2 = No;
            // Closing without a choice only sets IsCanceled and starts no coroutine.
            messageDialog.onCloseWithoutSelect = () =>
            {
                IsCanceled = true;
            };
        }

        /// <summary>
        /// エラー時の戻り先
        /// </summary>
        private void ErrorFinish()
        {
            // Both a failed request and a nonzero ResultReason end here, in a software reset.
            SoftwareReset.exec();
        }

        /// <summary>
        /// サーバーチェック完了
        /// </summary>
        private IEnumerator RecoveryRoom(bool isReturnRoom)
        {
            // Runs before the request, so the stored recovery status is cleared whichever branch
            // follows, even when the request then fails.
            Data.Load.data.InitRecoveryStatus();

            //チェック
            int status = 0;
            // status is 0 while waiting, 1 after onRequestFinished and 2 after onFailedErrorCode;
            // onRequestFailed leaves it unchanged.
            Action<Cute.NetworkTask.ResultCode> onRequestFinished = (r) =>
                {
                    status = 1;
                };

            Action<Cute.NetworkTask.ResultCode> onRequestFailed = (r) =>
                {

                };

            Action<int> onFailedErrorCode = (errorCode) =>
                {
                    status = 2;
                };



            BaseTask task;
            // A return fetches the room's recovery parameters, while an abort sends
            // RoomAbortRecoveryTask.
            if (isReturnRoom)
            {
                task = new OpenRoomBattleGetRecoveryParamTask();
            }
            else
            {
                task = new RoomAbortRecoveryTask();
            }
            
            yield return UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(task, onRequestFinished, onRequestFailed, onFailedErrorCode, true, false, true, true));
            // Connect is awaited, but the loop still polls each frame until one of the callbacks
            // has set status.
            while (status == 0)
            {
                yield return null;
            }

            // Then waits until UIManager has no open dialog, so the reset or the room connection
            // below does not start under a dialog.
            while (UIManager.GetInstance().NowOpenDialog != null)
            {
                yield return null;
            }

            if (status == 2)
            {
                ErrorFinish();
                yield break;
            }

            // The abort ends in a reset with convention mode switched off, without touching the
            // room.
            if (!isReturnRoom)
            {
                Convention.Offline.IsConventionMode = false;
                SoftwareReset.exec();
                yield break;
            }

            // This cast holds because the return branch always built an
            // OpenRoomBattleGetRecoveryParamTask.
            OpenRoomBattleGetRecoveryParamTask recoveryTask = task as OpenRoomBattleGetRecoveryParamTask;

            if (recoveryTask.ResultReason != 0)
            {
                ErrorFinish();
                yield break;
            }

            if ( OCFastCompetitionManager.GetInstance().isNeedReturn())
            {
                // RoomID is a string here, e.g. "1024" becomes 1024; int.Parse throws on text that
                // is not an integer.
                OCFastCompetitionManager.GetInstance().RecoverJpRoomId = 
                    int.Parse(recoveryTask.RoomID);
            }else
            {
                OCFastCompetitionManager.GetInstance().RecoverJpRoomId = 0;
            }

            // 復帰処理
            RoomConnectController.InitializeParameter param = new RoomConnectController.InitializeParameter(recoveryTask.IsOwner ? RoomConnectController.PositionMode.OWNER : RoomConnectController.PositionMode.MEMBER, recoveryTask.BattleParameterInstance, recoveryTask.RoomID);

            // The parameter was built as OWNER or MEMBER from recoveryTask.IsOwner. Convention
            // info copies its turn-select flag, but gathering info then forces IsEnableTurnSelect
            // to true, so with both present it ends true.
            if (recoveryTask.ConventionInfo != null)
            {
                param.IsEnableTurnSelect = recoveryTask.ConventionInfo.IsSelectableTurn;
                param.ConventionInfo = recoveryTask.ConventionInfo;
            }
            if (recoveryTask.GatheringInfo != null)
            {
                param.IsEnableTurnSelect = true;
                param.IsGathering = true;
            }

            // The room ID, first turn and card rule are set and the player controller is
            // initialized before ConnectRecoveryRoom runs, and the node server URL is stored
            // before the connection too.
            RoomConnectController room = new RoomConnectController(param);
            room.DisplayRoomID = recoveryTask.DisplayRoomID;
            room.FirstTurnType = recoveryTask.FirstTurnType;
            room.CanUseNonPossessionCard = recoveryTask.CanUseNonPossessionCard;
            room.InitPlayerController();
            CustomPreference.SetNodeServerURL(recoveryTask.NodeURL);

            yield return UIManager.GetInstance().StartCoroutine(room.ConnectRecoveryRoom(recoveryTask));
            // A failed connection stops the coroutine with IsFinished still false.
            if (room.ConnectRoomResultType != RoomConnectController.ConnectRoomResult.SUCCESS)
            {
                yield break;
            }

            // RecoverRoomSuccess runs only when the own controller is a PlayerControllerForOwn.
            PlayerControllerForOwn myCtrl = room.OwnCtrl as PlayerControllerForOwn;
            if (myCtrl != null)
            {
                myCtrl.RecoverRoomSuccess(recoveryTask);
            }
            // IsFinished is set last, after the room state and the UIManager flag.
            UIManager.GetInstance().IsRoomRecovery = true;

            IsFinished = true;
        }

        /// <summary>
        /// Shared by the Nt methods: set by RoomExitCoroutineNt, read by OnReceivedNt and cleared
        /// by FinishCancelRoomRecoveryNt.
        /// </summary>
        private static RoomConnectController _connectControllerNt;

        public static IEnumerator RoomExitCoroutineNt(bool isOwner, RoomConnectController connectController, OpenRoomBattleGetRecoveryParamTask task)
        {
            _connectControllerNt = connectController;

            Wizard.RoomMatch.PlayerControllerForOwn myCtrl = connectController.OwnCtrl as Wizard.RoomMatch.PlayerControllerForOwn;

            // Waits each frame until the own controller stops emitting, before subscribing and
            // sending the close or exit.
            while (myCtrl.IsEmitting)
            {
                yield return null;
            }

            // コールバック登録
            connectController.NetworkAgent.OnReceivedEvent += OnReceivedNt;

            // OnReceivedNt is subscribed just before this, so the node's reply to CloseRoom or
            // ExitRoom reaches it. An owner closes the room; a member exits it by RoomID.
            if (isOwner)
            {
                connectController.OwnCtrl.CloseRoom();
            }
            else
            {
                connectController.OwnCtrl.ExitRoom(task.RoomID);
            }
        }

        /// <summary>
        /// Parses the "uri" entry into ROOM_URI with Enum.Parse, which throws on a name that isn't
        /// in the enum.
        /// </summary>
        static private void OnReceivedNt(Dictionary<string, object> received)
        {
            string json = received["uri"].ToString();
            Wizard.RoomMatch.PlayerController.ROOM_URI resultUri
                = (Wizard.RoomMatch.PlayerController.ROOM_URI)Enum.Parse(typeof(Wizard.RoomMatch.PlayerController.ROOM_URI), json);

            //ログアウト（結果待ちを解除）
            Wizard.RoomMatch.PlayerControllerForOwn myCtrl = _connectControllerNt.OwnCtrl as Wizard.RoomMatch.PlayerControllerForOwn;

            // Messages without a result code return here, and the handler stays subscribed for
            // later ones.
            if (!received.Keys.Contains<string>(NetworkBattleDefine.NetworkParameter.resultCode.ToString()))
            {
                return;
            }

            NetworkBattleDefine.ReceiveNodeResultCode resultCode = (NetworkBattleDefine.ReceiveNodeResultCode)Enum.Parse(typeof(NetworkBattleDefine.ReceiveNodeResultCode), received[NetworkBattleDefine.NetworkParameter.resultCode.ToString()].ToString());

            // Leave is handled only for a member and Release only for an owner; other pairs return
            // with the handler still subscribed.
            if (resultUri == Wizard.RoomMatch.PlayerController.ROOM_URI.Leave)
            {
                if (!myCtrl.Target.IsOwner)
                {
                    if (resultCode == NetworkBattleDefine.ReceiveNodeResultCode.Success)
                    {
                        // On success the matching API task runs, and the reset follows only in its
                        // completion callback. The handler is unsubscribed right after the call,
                        // before that callback.
                        OpenRoomBattleLeaveRoomTask task = new OpenRoomBattleLeaveRoomTask(_connectControllerNt);
                        task.SetParameter(_connectControllerNt.RoomID);
                        myCtrl.ConnectAPI(task, () =>
                            {
                                FinishCancelRoomRecoveryNt();
                            });
                    }
                    else
                    {
                        // On failure an error dialog is shown; the handler is still unsubscribed
                        // below.
                        RoomBase.ExitFailuredErrorDialog();
                    }

                    // Nodeのコールバック解除（次回検索時再登録）
                    _connectControllerNt.NetworkAgent.OnReceivedEvent -= OnReceivedNt;
                }
            }
            else if (resultUri == Wizard.RoomMatch.PlayerController.ROOM_URI.Release)
            {
                if (myCtrl.Target.IsOwner)
                {
                    if (resultCode == NetworkBattleDefine.ReceiveNodeResultCode.Success)
                    {
                        OpenRoomBattleCloseRoomTask task = new OpenRoomBattleCloseRoomTask(_connectControllerNt);
                        myCtrl.ConnectAPI(task, () =>
                            {
                                FinishCancelRoomRecoveryNt();
                            });
                    }
                    else
                    {
                        RoomBase.ExitFailuredErrorDialog();
                    }

                    // Nodeのコールバック解除（次回検索時再登録）
                    _connectControllerNt.NetworkAgent.OnReceivedEvent -= OnReceivedNt;
                }
            }
        }

        /// <summary>
        /// Clears the room info and convention mode before the reset, then drops the stored
        /// controller.
        /// </summary>
        private static void FinishCancelRoomRecoveryNt()
        {
            RoomBase.DestroyMyRoomInfo();
            Convention.Offline.IsConventionMode = false;
            SoftwareReset.exec();

            _connectControllerNt = null;
        }
    }
}
