/*
 * Walks the player through linking, unlinking and transferring game accounts by way of social
 * sign-in services, an Apple token, or a transfer code, all through chained dialogs. Each flow
 * starts a lookup task, and the result handlers read that task's static results to choose between
 * an unlinked account, one linked to this account, and one linked to another account. The Blue
 * buttons lead through one or two confirmation dialogs to an UpdateSocialAccountTask or
 * UpdateTransitionCodeTask, whose callbacks show the final result. PressedTransitongButton selects
 * the per-service text and request parameters at every step, TransitionFromScreen changes the
 * choices offered, and _appleTokenId carries the Apple token from GetAppleData to later requests.
 * A completed transfer ends in deleting the recovery file and resetting the software.
 */
using UnityEngine;
using System;
using Cute;
using Wizard.Battle.Recovery;

namespace Wizard
{
    public class AccountTransferHelper
    {
        /// <summary>
        /// Chooses the per-service titles, texts and request parameters in every later step.
        /// Nothing in this class assigns it, so the caller must set it before starting a flow.
        /// Request builders send any value other than FACEBOOK or APPLE_ID through the generic
        /// social-service branch. Dialogs that branch on it get no title or text when it matches
        /// none of the four checked types.
        /// </summary>
        public CuteNetworkDefine.ACCOUNT_TYPE PressedTransitongButton;
        /// <summary>
        /// Set by CreateAccountTransferDialog. A value of Title makes the social-account
        /// confirmation show fewer choices: only information when already linked here, and a direct
        /// jump to transfer when linked elsewhere.
        /// </summary>
        public AccountBase.TransitionOriginalScreen TransitionFromScreen{ get; set; }
        /// <summary>
        /// Written only by GetAppleData and read by the Apple branches of the link, unlink and
        /// transfer requests. Until GetAppleData runs it holds the field default of null.
        /// </summary>
        string _appleTokenId;

        /// <summary>
        /// Records where the dialog was opened from, then instantiates the AccountBase prefab held
        /// by UIManager. It returns whatever that page's Init produces, forwarding type, origin and
        /// close_callback unchanged.
        /// </summary>
        public DialogBase CreateAccountTransferDialog(AccountBase.DisplayType type, AccountBase.TransitionOriginalScreen from, Action close_callback = null)
        {
            // Stored before anything else because ShowAccountMagritionConfirmBySocialAccount reads
            // it later, after the network round trip, to decide which buttons to offer.
            TransitionFromScreen = from;
            var page = UnityEngine.Object.Instantiate(UIManager.GetInstance().AccountBasePrefab);

            return page.Init(type, from, close_callback);
        }

        //連携してみる
        public void DataTransferByFaceBook()
        {
            // Removes the in-scene loading indicator before the Facebook sign-in starts, so the
            // result dialogs are not stacked over it.
            UIManager.GetInstance().closeInSceneCenterLoading(false,false);
            var st = Data.SystemText;
            // Called directly with a fixed Success code, because startFacebookSign has the same
            // parameter shape as the network callbacks used elsewhere in this class.
            startFacebookSign(NetworkTask.ResultCode.Success);

        }


        /// <summary>
        /// Signs in to Facebook with the nonce currently held in GetFacebookNonceTask.Nonce. That
        /// static value is used as it stands, so it must already be filled in.
        /// </summary>
        void startFacebookSign(NetworkTask.ResultCode resultCode)
        {
            // On success, looks up the game data linked to the Facebook account, and
            // ShowAccountMagritionConfirmBySocialAccount handles the reply. On failure, signs out
            // and shows the not-found error.
            SocialServiceUtility.Instance.FbSignIn(GetFacebookNonceTask.Nonce, success =>
            {
                if(success)
                {
                    GetGameDataBySocialAccountTask task = new GetGameDataBySocialAccountTask();
                    // The account type is sent as the decimal string of the enum's integer value.
                    // The Facebook authentication token is the third argument, unlike the generic
                    // path, which sends an empty string.
                    task.SetParameter(SocialServiceUtility.Instance.FaceBookAccountId, ((int)(CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK)).ToString(), SocialServiceUtility.Instance.FaceBookAuthenticationToken);
                    UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, ShowAccountMagritionConfirmBySocialAccount, null, null, true, false, true, true));
                    // Returning here skips the sign-out and error dialog below, which belong only
                    // to the failed sign-in.
                    return;
                }
                SocialServiceUtility.Instance.FbSignOut();
                DisplayCannotFindAccountError();
            });

        }

        /// <summary>
        /// Generic social-service counterpart of the Facebook flow. The service type comes from
        /// SocialServiceUtility.GetSocialServiceType, and the account is identified by
        /// SocialServiceUserId with no token.
        /// </summary>
        public void DataTransfer(Action close_callback = null)
        {
            var st = Data.SystemText;
            SocialServiceUtility.Instance.SignIn(success =>
            {
                if (success)
                {
                    GetGameDataBySocialAccountTask task = new GetGameDataBySocialAccountTask();
                    // An empty string takes the token's place. Only the Facebook and Apple lookups
                    // carry a credential.
                    task.SetParameter(SocialServiceUtility.Instance.SocialServiceUserId, ((int)(SocialServiceUtility.GetSocialServiceType())).ToString(), "");
                    UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, ShowAccountMagritionConfirmBySocialAccount, null, null, true, false, true, true));
                }
                else
                {
                    // A failed sign-in is followed by an explicit sign-out, so a partial session
                    // is not left behind before the error is shown.
                    SocialServiceUtility.Instance.SignOut(null);
                    DisplayCannotFindAccountError();
                }
                // Runs in both outcomes, as soon as the lookup coroutine has been started, so the
                // caller's callback does not wait for the lookup's result.
                close_callback.Call();
            });
        }

        /// <summary>
        /// Apple counterpart of the sign-in flows. The caller supplies the token, so no sign-in
        /// happens here. The token is kept in _appleTokenId because the link, unlink and transfer
        /// requests for APPLE_ID need it again later.
        /// </summary>
        public void GetAppleData(string tokenId)
        {
            _appleTokenId = tokenId;
            UIManager.GetInstance().closeInSceneCenterLoading(false, false);
            GetGameDataBySocialAccountTask task = new GetGameDataBySocialAccountTask();
            task.SetParameterAppleId(tokenId);
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, ShowAccountMagritionConfirmBySocialAccount, null, null, true, false, true, true));

        }
        /// <summary>
        /// Public entry for the Apple path, whose sign-in happens outside this class, to show the
        /// same not-found error used by the other services.
        /// </summary>
        public void DisplayAppleError()
        {
            DisplayCannotFindAccountError();
        }

        /// <summary>
        /// A single OK dialog with no callbacks, so closing it ends the flow with nothing further
        /// to clean up.
        /// </summary>
        void DisplayCannotFindAccountError()
        {
            var st = Data.SystemText;
            var dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(st.Get("Account_0013"));
            dialog.SetText(st.Get("Account_0014"), false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetPanelDepth(3000);
        }
        //ソーシャルアカウントに紐づく情報確認
        public void ShowAccountMagritionConfirmBySocialAccount(NetworkTask.ResultCode resultCode)
        {
            // Reads the static ChainedPlayData that the lookup task filled in; resultCode is not
            // consulted. An empty ChainedViewerId means the social account is not linked. An id
            // equal to the current viewer means it is already linked to this account. Any other id
            // means it is linked to a different account.
            var st = Data.SystemText;
            if (!String.IsNullOrEmpty(GetGameDataBySocialAccountTask.ChainedPlayData.ChainedViewerId))
            {

                // Compares as strings after ViewerId.ToString(), so a viewer id of 123456 matches
                // only the exact text "123456".
                if (GetGameDataBySocialAccountTask.ChainedPlayData.ChainedViewerId == Certification.ViewerId.ToString())
                {
                    //同じアカウントに紐づいてる
                    DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
                    // Opened from the title screen, an already-linked account only gets an OK
                    // notice. Elsewhere the player is offered the unlink step.
                    if (TransitionFromScreen == AccountBase.TransitionOriginalScreen.Title)
                    {
                        dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                        dialog.SetTitleLabel(st.Get("Account_0020"));
                        dialog.SetText(st.Get("Account_0044"), false);
                    }
                    else
                    {
                        // The single red button leads to the unlink confirmation; the cancel
                        // button has no callback here.
                        dialog.SetButtonLayout(DialogBase.ButtonLayout.RedBtn_CancelBtn);
                        dialog.SetButtonText(st.Get("Account_0048"));
                        dialog.SetButtonDelegate(() =>  DisconnectAccountBySocialAccountConfirm());
                        // Only the title and text keys differ by service. Every variant formats
                        // the same four values into {0} to {3}: chained viewer id, user name, and
                        // the two rank values.
                        if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK)
                        {
                            dialog.SetTitleLabel(st.Get("Account_0059"));
                            dialog.SetText(string.Format(st.Get("Account_0060"),
                                 GetGameDataBySocialAccountTask.ChainedPlayData.ChainedViewerId,
                                 GetGameDataBySocialAccountTask.ChainedPlayData.UserName,
                                 GetGameDataBySocialAccountTask.ChainedPlayData.UserRankRotation,
                                 GetGameDataBySocialAccountTask.ChainedPlayData.UserRankUnlimited), false);
                        }
                        else if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.GOOGLE_PLAY)
                        {
                            dialog.SetTitleLabel(st.Get("Account_0030"));
                            dialog.SetText(string.Format(st.Get("Account_0031"),
                                 GetGameDataBySocialAccountTask.ChainedPlayData.ChainedViewerId,
                                 GetGameDataBySocialAccountTask.ChainedPlayData.UserName,
                                 GetGameDataBySocialAccountTask.ChainedPlayData.UserRankRotation,
                                 GetGameDataBySocialAccountTask.ChainedPlayData.UserRankUnlimited), false);
                        }
                        else if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.GAME_CENTER)
                        {
                            dialog.SetTitleLabel(st.Get("Account_0032"));
                            dialog.SetText(string.Format(st.Get("Account_0033"),
                                 GetGameDataBySocialAccountTask.ChainedPlayData.ChainedViewerId,
                                 GetGameDataBySocialAccountTask.ChainedPlayData.UserName,
                                 GetGameDataBySocialAccountTask.ChainedPlayData.UserRankRotation,
                                 GetGameDataBySocialAccountTask.ChainedPlayData.UserRankUnlimited), false);
                        }
                        else if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.APPLE_ID)
                        {
                            dialog.SetTitleLabel(st.Get("Account_0153"));
                            dialog.SetText(string.Format(st.Get("Account_0154"),
                                 GetGameDataBySocialAccountTask.ChainedPlayData.ChainedViewerId,
                                 GetGameDataBySocialAccountTask.ChainedPlayData.UserName,
                                 GetGameDataBySocialAccountTask.ChainedPlayData.UserRankRotation,
                                 GetGameDataBySocialAccountTask.ChainedPlayData.UserRankUnlimited), false);
                        }
                    }
                    // Size and depth are applied after the branches, so both the title-screen and
                    // in-game variants get them. Every dialog in this class uses depth 3000.
                    dialog.SetSize(DialogBase.Size.M);
                    dialog.SetPanelDepth(3000);
                }
                else
                {
                    // From the title screen the choice dialog is skipped and the flow goes
                    // straight to the transfer confirmation, so unlinking is not offered there.
                    if (TransitionFromScreen == AccountBase.TransitionOriginalScreen.Title)
                    {
                        UpdateAccountBySocialAccountConfirm();
                    }
                    else { 
                    DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);

                    // Blue leads to the transfer confirmation. The second and third callbacks both
                    // lead to the unlink confirmation, so the player can either load the other
                    // account or detach the service from it.
                    dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_RedBtn);
                    dialog.SetButtonDelegate(() => { UpdateAccountBySocialAccountConfirm(); }, () =>
                    {

                        DisconnectAccountBySocialAccountConfirm();

                    },
                        () =>
                        {
                            DisconnectAccountBySocialAccountConfirm();
                        }
                        , null, null);
                    // The title and button texts are shared across services; only the body text
                    // key depends on the pressed button.
                    dialog.SetButtonText(st.Get("Account_0050"), st.Get("Account_0054"));
                    dialog.SetTitleLabel(st.Get("Account_0052"));
                    if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK)
                    {
                        dialog.SetText(string.Format(st.Get("Account_0061"),
                            GetGameDataBySocialAccountTask.ChainedPlayData.ChainedViewerId,
                            GetGameDataBySocialAccountTask.ChainedPlayData.UserName,
                            GetGameDataBySocialAccountTask.ChainedPlayData.UserRankRotation,
                            GetGameDataBySocialAccountTask.ChainedPlayData.UserRankUnlimited), false);
                    }
                    else if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.GOOGLE_PLAY)
                    {
                        dialog.SetText(string.Format(st.Get("Account_0051"),
                            GetGameDataBySocialAccountTask.ChainedPlayData.ChainedViewerId,
                            GetGameDataBySocialAccountTask.ChainedPlayData.UserName,
                            GetGameDataBySocialAccountTask.ChainedPlayData.UserRankRotation,
                            GetGameDataBySocialAccountTask.ChainedPlayData.UserRankUnlimited), false);
                    }
                    else if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.GAME_CENTER)
                    {
                        dialog.SetText(string.Format(st.Get("Account_0053"),
                            GetGameDataBySocialAccountTask.ChainedPlayData.ChainedViewerId,
                            GetGameDataBySocialAccountTask.ChainedPlayData.UserName,
                            GetGameDataBySocialAccountTask.ChainedPlayData.UserRankRotation,
                            GetGameDataBySocialAccountTask.ChainedPlayData.UserRankUnlimited), false);
                    }
                    else if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.APPLE_ID)
                    {
                        dialog.SetText(string.Format(st.Get("Account_0155"),
                            GetGameDataBySocialAccountTask.ChainedPlayData.ChainedViewerId,
                            GetGameDataBySocialAccountTask.ChainedPlayData.UserName,
                            GetGameDataBySocialAccountTask.ChainedPlayData.UserRankRotation,
                            GetGameDataBySocialAccountTask.ChainedPlayData.UserRankUnlimited), false);
                    }

                    dialog.SetSize(DialogBase.Size.M);
                    dialog.SetPanelDepth(3000);
                    }
                }
            }
            else
            {
                //紐づいていないアカウント
                DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);

                // An unlinked account is offered linking. The cancel and third callbacks both go
                // to CancelAccountBySocialAccount, which signs the service back out.
                dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
                dialog.SetButtonText(Data.SystemText.Get("Dia_Transfer_006_Button"));
                dialog.SetButtonDelegate(() => { AddAccountBySocialAccountConfirm(); }, () => { CancelAccountBySocialAccount(); }, () => { CancelAccountBySocialAccount(); },null,null);
                // Also set for closing without a button, so dismissing the dialog signs out just
                // as cancelling does.
                dialog.onCloseWithoutSelect = () => { CancelAccountBySocialAccount(); };
                if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK)
                {
                    dialog.SetText(st.Get("Account_0057"), false);
                }
                else if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.GOOGLE_PLAY)
                {
                    dialog.SetText(st.Get("Account_0042"), false);
                }
                else if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.GAME_CENTER)
                {
                    // For GAME_CENTER, the delegates and layout set above are replaced: all three
                    // callbacks cancel and only an OK button remains, so linking is not offered
                    // from this dialog for that service.
                    dialog.SetText(st.Get("Account_0163"), false);
                    dialog.SetButtonDelegate(() => { CancelAccountBySocialAccount(); }, () => { CancelAccountBySocialAccount(); }, () => { CancelAccountBySocialAccount(); }, null, null);
                    dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                }
                else if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.APPLE_ID)
                {
                    dialog.SetText(st.Get("Account_0156"), false);
                }
                dialog.SetSize(DialogBase.Size.M);
                dialog.SetPanelDepth(3000);
            }

        }

        /// <summary>
        /// Transfer-code counterpart of the social confirmation, using the same three-way check on
        /// GetGameDataByTransitionCode.ChainedPlayDatas. The title is set once for all outcomes.
        /// Only the linked-elsewhere case offers a next step.
        /// </summary>
        public void ShowAccountMagritionConfirmByTransferCode(NetworkTask.ResultCode resultCode)
        {
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            var st = Data.SystemText;
            dialog.SetTitleLabel(st.Get("Account_0018"));
            if (!String.IsNullOrEmpty(GetGameDataByTransitionCode.ChainedPlayDatas.ChainedViewerId))
            {

                if (GetGameDataByTransitionCode.ChainedPlayDatas.ChainedViewerId == Certification.ViewerId.ToString())
                {
                    //同じアカウントに紐づいてる
                    dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                    dialog.SetText(st.Get("Account_0076"), false);
                }
                else
                {
                    dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
                    dialog.SetButtonText(st.Get("Dia_Transfer_001_Button"));
                    // Only the blue callback is given, so cancel has no follow-up step in this
                    // class.
                    dialog.SetButtonDelegate(() => { UpdateAccountByTransferCodeConfirm(); });
                    // The formatted account details and a second message are joined with two
                    // newlines, leaving a blank line between them.
                    dialog.SetText(string.Format(st.Get("Account_0019"),
                         GetGameDataByTransitionCode.ChainedPlayDatas.ChainedViewerId,
                         GetGameDataByTransitionCode.ChainedPlayDatas.UserName,
                         GetGameDataByTransitionCode.ChainedPlayDatas.UserRankRotation,
                         GetGameDataByTransitionCode.ChainedPlayDatas.UserRankUnlimited) + "\n\n" + st.Get("Account_0091"), false);

                }
            }
            else
            {
                //紐づいていないアカウント
                dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                dialog.SetText(st.Get("Account_0009"), false);
            }
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetPanelDepth(3000);

        }

        /// <summary>
        /// Second step of linking. It shows the current account, Certification.ViewerId together
        /// with the NowUser values from the lookup task, because this is the account that will be
        /// linked. Blue performs the link; the other two callbacks cancel and sign out.
        /// </summary>
        void AddAccountBySocialAccountConfirm()
        {
            var st = Data.SystemText;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(st.Get("Dia_Transfer_002_Button"));
            dialog.SetTitleLabel(st.Get("Account_0045"));
            dialog.SetText(string.Format(st.Get("Account_0056"),
                Certification.ViewerId,
                GetGameDataBySocialAccountTask.NowUserName,
                GetGameDataBySocialAccountTask.NowUserRankRotation,
                GetGameDataBySocialAccountTask.NowUserRankUnlimited), false);
            dialog.SetPanelDepth(3000);


            dialog.SetButtonDelegate(() => { AddAccountBySocialAccountExecute(); }, () => { CancelAccountBySocialAccount(); }, () => { CancelAccountBySocialAccount(); },null,null);
        }

        /// <summary>
        /// Confirms unlinking and shows the chained account's details. Only the blue callback is
        /// set, leading to DisconnectAccountBySocialAccountExecute.
        /// </summary>
        void DisconnectAccountBySocialAccountConfirm()
        {
            var st = Data.SystemText;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(st.Get("Dia_Transfer_003_Button"));
            dialog.SetTitleLabel(st.Get("Account_0049"));
            dialog.SetText(string.Format(st.Get("Account_0047"),
                GetGameDataBySocialAccountTask.ChainedPlayData.ChainedViewerId,
                GetGameDataBySocialAccountTask.ChainedPlayData.UserName,
                GetGameDataBySocialAccountTask.ChainedPlayData.UserRankRotation,
                GetGameDataBySocialAccountTask.ChainedPlayData.UserRankUnlimited), false);
            dialog.SetPanelDepth(3000);
            dialog.SetButtonDelegate(() => { DisconnectAccountBySocialAccountExecute(); });
        }

        /// <summary>
        /// First of two transfer confirmations. It shows the chained account that will be loaded,
        /// using the same text key as the transfer-code confirmation. Blue moves on to
        /// UpdateAccountBySocialAccountConfirmLast; the others cancel and sign out.
        /// </summary>
        void UpdateAccountBySocialAccountConfirm()
        {
            var st = Data.SystemText;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(st.Get("Dia_Transfer_004_Button"));
            dialog.SetButtonDelegate(() => { UpdateAccountBySocialAccountConfirmLast(); }, () => { CancelAccountBySocialAccount(); }, () => { CancelAccountBySocialAccount(); },null,null);
            dialog.SetText(string.Format(st.Get("Account_0019"),
                GetGameDataBySocialAccountTask.ChainedPlayData.ChainedViewerId,
                GetGameDataBySocialAccountTask.ChainedPlayData.UserName,
                GetGameDataBySocialAccountTask.ChainedPlayData.UserRankRotation,
                GetGameDataBySocialAccountTask.ChainedPlayData.UserRankUnlimited), false);

            dialog.SetTitleLabel(st.Get("Account_0018"));

            dialog.SetSize(DialogBase.Size.M);
            dialog.SetPanelDepth(3000);
        }

        /// <summary>
        /// Final transfer confirmation. It shows the current account, PlayerStaticData.UserViewerID
        /// with the NowUser values, so the player sees both sides across the two steps before
        /// UpdateAccountBySocialAccountExecute runs.
        /// </summary>
        void UpdateAccountBySocialAccountConfirmLast()
        {
            var st = Data.SystemText;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(st.Get("Dia_Transfer_004_Button"));
            dialog.SetTitleLabel(st.Get("Account_0045"));
            dialog.SetText(string.Format(st.Get("Account_0046"),
                PlayerStaticData.UserViewerID,
                GetGameDataBySocialAccountTask.NowUserName,
                GetGameDataBySocialAccountTask.NowUserRankRotation,
                GetGameDataBySocialAccountTask.NowUserRankUnlimited), false);
            dialog.SetPanelDepth(3000);
            dialog.SetButtonDelegate(() => { UpdateAccountBySocialAccountExecute(); }, () => { CancelAccountBySocialAccount(); }, () => { CancelAccountBySocialAccount(); },null,null);
        }

        /// <summary>
        /// Mirrors UpdateAccountBySocialAccountConfirmLast for the transfer-code path, taking the
        /// NowUser values from GetGameDataByTransitionCode instead.
        /// </summary>
        void UpdateAccountByTransferCodeConfirm()
        {
            var st = Data.SystemText;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(st.Get("Dia_Transfer_005_Button"));
            dialog.SetTitleLabel(st.Get("Account_0045"));
            dialog.SetText(string.Format(st.Get("Account_0046"),
                PlayerStaticData.UserViewerID,
                GetGameDataByTransitionCode.NowUserName,
                GetGameDataByTransitionCode.NowUserRankRotation,
                GetGameDataByTransitionCode.NowUserRankUnlimited), false);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetPanelDepth(3000);
            dialog.SetButtonDelegate(() => { UpdateAccountByTransitionCodeExecute(); });
        }

        void AddAccountBySocialAccountExecute()//紐づけ
        {
            // Kept on UIManager rather than in a local, because ShowAccountChainResult reads this
            // task's AchievedInfo rewards when its dialog closes. The unlink and transfer requests
            // use locals.
            UIManager.GetInstance()._updateSocialAccountTask = new UpdateSocialAccountTask();
            // Parameter choice: Facebook sends account id, type and token; APPLE_ID sends the
            // saved token; any other value sends the generic user id and service type with an
            // empty token. The leading 1 is the only argument that differs from the otherwise
            // identical unlink (2) and transfer (3) requests.
            if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK)
            {
                UIManager.GetInstance()._updateSocialAccountTask.SetParameter(1, SocialServiceUtility.Instance.FaceBookAccountId, ((int)CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK), SocialServiceUtility.Instance.FaceBookAuthenticationToken);
            }else if(PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.APPLE_ID)
            {
                UIManager.GetInstance()._updateSocialAccountTask.SetParameterAppleId(1, _appleTokenId);
            }else
            {
                UIManager.GetInstance()._updateSocialAccountTask.SetParameter(1, SocialServiceUtility.Instance.SocialServiceUserId, (int)SocialServiceUtility.GetSocialServiceType(), "");
            }
            // The reply goes to ShowAccountChainResult, which shows the success dialog and any
            // rewards.
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(UIManager.GetInstance()._updateSocialAccountTask, ShowAccountChainResult, null, null, true, false, true, true));
        }

        /// <summary>
        /// Signs out only for FACEBOOK and GOOGLE_PLAY. GAME_CENTER and APPLE_ID leave the session
        /// as is.
        /// </summary>
        void CancelAccountBySocialAccount()
        {
            if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK)
            {
                SocialServiceUtility.Instance.FbSignOut();
            }
            else if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.GOOGLE_PLAY)
            {
                SocialServiceUtility.Instance.SignOut(null);
            }
        }

        void DisconnectAccountBySocialAccountExecute()//連携解除
        {
            // Built like the link request, but with 2 as the first argument and
            // ShowAccountDisconnectResult as the callback.
            UpdateSocialAccountTask updateSocialAccountTask = new UpdateSocialAccountTask();
            if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK)
            {
                updateSocialAccountTask.SetParameter(2, SocialServiceUtility.Instance.FaceBookAccountId, ((int)CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK), SocialServiceUtility.Instance.FaceBookAuthenticationToken);
            }
            else if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.APPLE_ID)
            {
                updateSocialAccountTask.SetParameterAppleId(2, _appleTokenId);
            }
            else
            {
                updateSocialAccountTask.SetParameter(2, SocialServiceUtility.Instance.SocialServiceUserId, (int)SocialServiceUtility.GetSocialServiceType(), "");
            }
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(updateSocialAccountTask, ShowAccountDisconnectResult, null, null, true, false, true, true));
        }

        void UpdateAccountBySocialAccountExecute()//引き継ぎ
        {
            // Built like the link request, but with 3 as the first argument. The reply goes to the
            // static ShowAccountMagritionResult, which ends in a software reset.
            UpdateSocialAccountTask updateSocialAccountTask = new UpdateSocialAccountTask();
            if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK)
            {
                updateSocialAccountTask.SetParameter(3, SocialServiceUtility.Instance.FaceBookAccountId, ((int)CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK), SocialServiceUtility.Instance.FaceBookAuthenticationToken);
            }else if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.APPLE_ID)
            {
                updateSocialAccountTask.SetParameterAppleId(3, _appleTokenId);

            }else
            {
                updateSocialAccountTask.SetParameter(3, SocialServiceUtility.Instance.SocialServiceUserId, (int)SocialServiceUtility.GetSocialServiceType(), "");
            }
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(updateSocialAccountTask, ShowAccountMagritionResult, null, null, true, false, true, true));
        }

        void UpdateAccountByTransitionCodeExecute()
        {

            // Transfer-code request with 4 as the first argument. It sends the chained viewer id
            // and password that GetGameDataByTransitionCode stored, so that lookup must have
            // completed first.
            UpdateTransitionCodeTask updateTransitionCodeTask = new UpdateTransitionCodeTask();
            updateTransitionCodeTask.SetParameter(4, GetGameDataByTransitionCode.ChainedPlayDatas.ChainedViewerId, GetGameDataByTransitionCode.ChainedPlayDatas.Password);
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(updateTransitionCodeTask, ShowAccountMagritionResult, null, null, true, false, true, true));
        }



        //連携解除完了画面表示
        public void ShowAccountDisconnectResult(NetworkTask.ResultCode resultCode)
        {

            // Shown once the unlink request returns; resultCode is not read. Facebook and Google
            // Play are signed out at this point, and only the title differs by service while the
            // body text is shared.
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            var st = Data.SystemText;
            if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK)
            {
                SocialServiceUtility.Instance.FbSignOut();
                dialog.SetTitleLabel(st.Get("Account_0062"));
            }
            else if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.GOOGLE_PLAY)
            {
                SocialServiceUtility.Instance.SignOut(null);
                dialog.SetTitleLabel(st.Get("Account_0034"));
            }
            else if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.GAME_CENTER)
            {
                dialog.SetTitleLabel(st.Get("Account_0035"));
            }else if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.APPLE_ID)
            {
                dialog.SetTitleLabel(st.Get("Account_0157"));
            }
            dialog.SetText(st.Get("Account_0036"), false);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetPanelDepth(3000);
        }

        //連携の完了画面表示
        public void ShowAccountChainResult(NetworkTask.ResultCode resultCode)
        {
            // Success dialog after linking, with per-service title and text.
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            SystemText st = Data.SystemText;
            if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK)
            {
                dialog.SetTitleLabel(st.Get("Account_0058"));
                dialog.SetText(st.Get("Account_0063"), false);
            }
            else if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.GOOGLE_PLAY)
            {
                dialog.SetTitleLabel(st.Get("Account_0015"));
                dialog.SetText(st.Get("Account_0016"), false);
            }
            else if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.GAME_CENTER)
            {
                dialog.SetTitleLabel(st.Get("Account_0055"));
                dialog.SetText(st.Get("Account_0064"), false);
            }
            else if (PressedTransitongButton == CuteNetworkDefine.ACCOUNT_TYPE.APPLE_ID)
            {
                dialog.SetTitleLabel(st.Get("Account_0158"));
                dialog.SetText(st.Get("Account_0159"), false);
            }
            // Runs once this dialog closes, to show any rewards the link request returned in a
            // follow-up dialog.
            dialog.OnClose = () =>
            {

                // The null check is needed because _updateSocialAccountTask is assigned only by
                // AddAccountBySocialAccountExecute. An empty reward list shows nothing.
                if (UIManager.GetInstance()._updateSocialAccountTask != null && UIManager.GetInstance()._updateSocialAccountTask.AchievedInfo._rewards.Count > 0)
                {
                    DialogBase dialogTest = UIManager.GetInstance().CreateDialogClose(false);
                    dialogTest.SetTitleLabel(st.Get("Story_0029"));
                    dialogTest.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                    // On the title scene only a short text is shown. In other scenes a loading
                    // indicator is created and a RewardBase list is built under the dialog.
                    if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Title)
                    {
                        dialogTest.SetSize(DialogBase.Size.S);


                        dialogTest.SetText(st.Get("Mission_0040"), false);
                    }
                    else
                    {
                        UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);
                        dialogTest.SetSize(DialogBase.Size.M);
                        var page = NGUITools.AddChild(dialogTest.gameObject, UIManager.GetInstance().GetRewardDialogPrefab().gameObject).GetComponent<RewardBase>();
                        // Adds each reward in order. EndCreate is called only after all of them
                        // have been added.
                        for (int i = 0; i < UIManager.GetInstance()._updateSocialAccountTask.AchievedInfo._rewards.Count; i++)
                        {
                            page.AddReward(UIManager.GetInstance()._updateSocialAccountTask.AchievedInfo._rewards[i]);
                        }

                        page.EndCreate();
                    }
                }
            };
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetPanelDepth(3000);
        }

        //連携+引き継ぎの完了画面表示
        public static void ShowAccountMagritionResult(NetworkTask.ResultCode resultCode)
        {

            // Static, so any flow can use it as its network callback. Both social and
            // transfer-code transfers end here, with no way out except the OK callback, which
            // resets the app.
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            var st = Data.SystemText;
            dialog.SetTitleLabel(st.Get("Account_0020"));
            dialog.SetButtonDelegate(() => { AccountMigrationResultReset(); }, null, null, null, null);
            dialog.SetText(st.Get("Account_0021"), false);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetPanelDepth(3000);
            // Called last, after the button callback and text are in place.
            dialog.SetFadeButtonEnabled(false);
        }


        /// <summary>
        /// Deletes the battle recovery file before SoftwareReset.exec runs, so the reset begins
        /// with that file already gone.
        /// </summary>
        public static void AccountMigrationResultReset()
        {
            RecoveryRecordManagerBase.DeleteRecoveryFile();
            SoftwareReset.exec(null);
        }

    }
}
