/*
 * Central anti-addiction coordinator, reached through a lazily created shared instance. It keeps
 * the latest limit info, the persistent ping component, and a single replaceable handler slot that
 * both keep-live successes and SDK info events invoke; the title procs install their handlers in
 * that slot. The checks derive play permission from the info. The dialog builders block play and
 * offer quit with a logout report and, where allowed, real-name registration. The ping and
 * counting methods do nothing until InitPingComponent has created the component, and ClearGameTime
 * needs it to exist.
 */
using System;
using UnityEngine;
using Wizard;

namespace NtAas
{
    public class NtAasManager
    {
        private static NtAasManager instance;

        public NtAasInfo AASInfo;

        /// <summary>
        /// Assigning replaces any previous handler, so whichever proc set it last decides what each
        /// info result does.
        /// </summary>
        public Action AASinfoReturnCallback;

        private NtRealNameRegister realNamePrefab;

        // ping Component
        public NtAasKeepLiveComponent pingComponent;

        public static NtAasManager GetInstance()
        {
            if (instance == null)
            {
                instance = new NtAasManager();
                if (instance.realNamePrefab == null)
                {
                    // The prefab is loaded once, when the instance is first created;
                    // CreateDialogNameRegist instantiates a fresh copy from it for every dialog.
                    instance.realNamePrefab = Resources.Load<GameObject>("UI/layoutParts/NtRealNameRegister").GetComponent<NtRealNameRegister>();
                }
            }

            return instance;
        }

        // 设置Aas信息
        public void CheckAasInfo()
        {
            // NtAasProc installs this as the ongoing handler. Every later info result then
            // rechecks the limits, shows a blocking dialog if play is no longer allowed, and
            // refreshes the remaining time on an active home menu.
            if (IsAAsFlagOpen())
            {
                if (!IsCanPlayGame())
                {
                    ShowAasDialog();
                }

                if (MyPageMenu.Instance != null && MyPageMenu.Instance.HomeMenu != null && MyPageMenu.Instance.HomeMenu.isActiveAndEnabled)
                {
                    MyPageMenu.Instance.HomeMenu.UpdateAasTime();
                }
            }
        }

        public bool IsOcFastRecovering()
        {
            // && binds tighter than ||. This is therefore true when the non-battle recovery flag
            // is set, or when room info is not yet initialized and a scene change is pending after
            // it.
            if (UIManager.GetInstance().isOcFastNotBattleRecovery || !OCFastCompetitionManager.GetInstance().InitedRoomInfo && OCFastCompetitionManager.GetInstance().isNeedChangeSceneAfterRoomInfo)
            {
                return true;
            }

            return false;
        }
        #region ClearTime
        public void ReLoginGame()
        {
            // The component has to exist before ClearGameTime, which uses it without a null check.
            InitPingComponent();
            ClearGameTime();
        }

        public void ClearGameTime()
        {
            pingComponent.ClearGameTime();
        }
        #endregion
        #region Ping
        public void InitPingComponent()
        {
            // Unity's null check also treats a destroyed component as null, so a lost ping object
            // is replaced here.
            if (pingComponent == null)
            {
                // An existing component in the scene is reused; otherwise a new GameObject carries
                // one. Either way, the object is renamed and kept across scene loads.
                pingComponent = UnityEngine.Object.FindObjectOfType(typeof(NtAasKeepLiveComponent)) as NtAasKeepLiveComponent;
                GameObject compObj;
                if (pingComponent == null)
                {
                    compObj = new GameObject();
                    pingComponent = compObj.AddComponent<NtAasKeepLiveComponent>(); ;
                }
                else
                {
                    compObj = pingComponent.gameObject;
                }
                compObj.name = "NtAasManager";
                UnityEngine.Object.DontDestroyOnLoad(compObj);
            }
        }

        /// <summary>
        /// This method and the three counting and ping methods below are no-ops while no component
        /// exists.
        /// </summary>
        public void StartOnlinePing()
        {
            if (pingComponent != null)
            {
                pingComponent.StartKeepLive();
            }
        }
        public void StopOnlinePing()
        {
            if (pingComponent != null)
            {
                pingComponent.StopKeepAlive();
            }
        }

        public void StartToCountTime()
        {
            if (pingComponent != null)
            {
                pingComponent.StartCounting();
            }
        }
        public void StopToCountTime()
        {
            if (pingComponent != null)
            {
                pingComponent.StopCounting();
            }
        }

        #endregion Ping

        #region Dialog

        public void CreateDialogNameRegist(string title, bool isShowTip,bool isNotClose = true)
        {
            // Each call instantiates its own form from the prefab and places it in a dialog at
            // depth 4100, above the 4000 used by the other dialogs here.
            NtRealNameRegister realNameObj = UnityEngine.Object.Instantiate(realNamePrefab);
            DialogBase dia1 = UIManager.GetInstance().CreateDialogClose(false);
            dia1.SetSize(DialogBase.Size.M);
            dia1.SetTitleLabel(title);
            dia1.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);

            realNameObj.ShowAasTip(isShowTip);
            dia1.SetObj(realNameObj.gameObject);
            // The decision button does not close the window by itself. The dialog closes only
            // through the callback handed to SubmitRegist, which also resets the software.
            dia1.isNotCloseWindowButton1 = true;
            dia1.SetPanelDepth(4100);
            if(isNotClose)
            {
                // With the default isNotClose of true, the form cannot be dismissed; passing false
                // leaves it closable.
                dia1.SetDialogNoClose();
            }
            

            dia1.SetButtonDelegate(() =>
            {
                realNameObj.SubmitRegist(() =>
                {
                    dia1.Close();
                    SoftwareReset.exec(null);
                });
            });
        }

        public void CreateDialogNeedRegistName(bool isLogin = false)
        {
            // Pinging stops while this blocking dialog is shown, so no new keep-live pings start
            // behind it.
            StopOnlinePing();
            SystemText systemText = Data.SystemText;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(systemText.Get("Nt_RealName_003"));
            // The server text is used only on login, and only when present. For example, isLogin
            // true with a non-empty role_enter_msg shows that message; anything else shows the
            // standard text.
            string textMessage = (isLogin && IsAasError()) ? AASInfo.role_enter_msg : systemText.Get("Nt_RealName_021");
            dialog.SetText(textMessage);
            dialog.SetPanelDepth(4000);
            dialog.SetDialogNoClose();

            // With registration allowed, two buttons are added and two delegates are passed in the
            // same order: register first, quit second. Otherwise only quit is offered.
            if (IsCanRegistNameAgain())
            {
                dialog.AddButton(DialogBase.ButtonType.Blue, true, systemText.Get("Nt_RealName_002"));
                dialog.AddButton(DialogBase.ButtonType.Blue, true, systemText.Get("Nt_AntiAddiction_008"));
                dialog.SetButtonDelegate(() =>
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                    CreateDialogNameRegist(systemText.Get("Nt_RealName_003"), false);
                },
                () =>
                {
                    // 返回身份信息认证失败状态
                    BrivoRix.NtDRPF.NtAAsLogoutMessage(UIManager.GetInstance() != null ? UIManager.GetInstance().GetCurrentScene().ToString() : "", AASInfo.servertime, 0);
                    // The quit follows a logout report carrying the current scene name, the server
                    // time and 0; the night-limit dialog passes 1 and the time-limit dialog passes
                    // 2.
                    UIManager.ApplicationQuit();
                });
            }
            else
            {
                dialog.AddButton(DialogBase.ButtonType.Blue, true, systemText.Get("Nt_AntiAddiction_008"));
                dialog.SetButtonDelegate(() =>
                {
                    // 返回身份信息认证失败状态
                    BrivoRix.NtDRPF.NtAAsLogoutMessage(UIManager.GetInstance() != null ? UIManager.GetInstance().GetCurrentScene().ToString() : "", AASInfo.servertime, 0);
                    UIManager.ApplicationQuit();
                });
            }

        }

        public void CreateDialogNightLimit(bool isLogin = false)
        {
            StopOnlinePing();
            SystemText systemText = Data.SystemText;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.S);
            dialog.SetTitleLabel(systemText.Get("Nt_AntiAddiction_005"));
            string textMessage = (isLogin && IsAasError()) ? AASInfo.role_enter_msg : systemText.Get("Nt_AntiAddiction_007");
            dialog.SetText(textMessage);
            dialog.SetPanelDepth(4000);
            dialog.SetDialogNoClose();

            if (IsCanRegistNameAgain())
            {
                dialog.AddButton(DialogBase.ButtonType.Blue, true, systemText.Get("Nt_AntiAddiction_001"));
                dialog.AddButton(DialogBase.ButtonType.Blue, true, systemText.Get("Nt_AntiAddiction_008"));
                dialog.SetButtonDelegate(() =>
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                    // Unlike the registration dialog, this opens the form with its anti-addiction
                    // tip shown.
                    CreateDialogNameRegist(systemText.Get("Nt_AntiAddiction_001"), true);
                },
                () =>
                {
                    // 返回身份信息认证失败状态
                    BrivoRix.NtDRPF.NtAAsLogoutMessage(UIManager.GetInstance() != null ? UIManager.GetInstance().GetCurrentScene().ToString() : "", AASInfo.servertime, 1);
                    UIManager.ApplicationQuit();
                });
            }
            else
            {
                dialog.AddButton(DialogBase.ButtonType.Blue, true, systemText.Get("Nt_AntiAddiction_008"));
                dialog.SetButtonDelegate(() =>
                {
                    // 返回身份信息认证失败状态
                    BrivoRix.NtDRPF.NtAAsLogoutMessage(UIManager.GetInstance() != null ? UIManager.GetInstance().GetCurrentScene().ToString() : "", AASInfo.servertime, 1);
                    UIManager.ApplicationQuit();
                });
            }
        }

        public void CreateDialogTimeLimit(bool isLogin = false)
        {
            // This differs from the night-limit dialog only in its default text and in reporting 2
            // on quit.
            StopOnlinePing();
            SystemText systemText = Data.SystemText;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.S);
            dialog.SetTitleLabel(systemText.Get("Nt_AntiAddiction_005"));
            string textMessage = (isLogin && IsAasError()) ? AASInfo.role_enter_msg : systemText.Get("Nt_AntiAddiction_006");
            dialog.SetText(textMessage);
            dialog.SetPanelDepth(4000);
            dialog.SetDialogNoClose();

            if (IsCanRegistNameAgain())
            {
                dialog.AddButton(DialogBase.ButtonType.Blue, true, systemText.Get("Nt_AntiAddiction_001"));
                dialog.AddButton(DialogBase.ButtonType.Blue, true, systemText.Get("Nt_AntiAddiction_008"));
                dialog.SetButtonDelegate(() =>
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                    CreateDialogNameRegist(systemText.Get("Nt_AntiAddiction_001"), true); ;
                },
                () =>
                {
                    // 返回身份信息认证失败状态
                    BrivoRix.NtDRPF.NtAAsLogoutMessage(UIManager.GetInstance() != null ? UIManager.GetInstance().GetCurrentScene().ToString() : "", AASInfo.servertime, 2);
                    UIManager.ApplicationQuit();
                });
            }
            else
            {
                dialog.AddButton(DialogBase.ButtonType.Blue, true, systemText.Get("Nt_AntiAddiction_008"));
                dialog.SetButtonDelegate(() =>
                {
                    // 返回身份信息认证失败状态
                    BrivoRix.NtDRPF.NtAAsLogoutMessage(UIManager.GetInstance() != null ? UIManager.GetInstance().GetCurrentScene().ToString() : "", AASInfo.servertime, 2);
                    UIManager.ApplicationQuit();
                });
            }
        }

        /// <summary>
        /// Unlike the three limit dialogs, this leaves pinging running and does not quit. Its first
        /// button only runs callBack, which NtAasProc uses to finish its step.
        /// </summary>
        public void CreateDialogAasError(Action callBack = null)
        {
            SystemText systemText = Data.SystemText;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.S);
            dialog.SetTitleLabel(systemText.Get("Nt_AntiAddiction_005"));
            dialog.SetText(AASInfo.role_enter_msg);
            dialog.SetPanelDepth(4000);
            dialog.SetDialogNoClose();

            dialog.AddButton(DialogBase.ButtonType.Blue, true, systemText.Get("Nt_AntiAddiction_009"));
            dialog.onPushButton1 = () =>
            {
                if (callBack != null)
                {
                    callBack();
                }
            };

            // A second button, for real-name registration, appears only when re-registration is
            // allowed.
            if (IsCanRegistNameAgain())
            {
                dialog.AddButton(DialogBase.ButtonType.Blue, true, systemText.Get("Nt_AntiAddiction_001"));
                dialog.onPushButton2 = () =>
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                    CreateDialogNameRegist(systemText.Get("Nt_AntiAddiction_001"), true); ;
                };
            }
        }
        #endregion Dialog=

        #region CheckAAS
        public bool IsNeedAasControl()
        {
            if (AASInfo != null)
            {
                // For example, online_time_left of 30 with no curfew gives true. Both values at
                // the -1 default give false, as does missing info.
                return AASInfo.online_time_left >= 0 ||
                    AASInfo.curfew_start_time >= 0;
            }
            return false;
        }

        public bool IsCanPlayGame()
        {
            if (AASInfo != null)
            {
                // Missing info never blocks play.
                return !IsOverTime() && !IsNigntLimit();
            }
            return true;
        }

        public void ShowAasDialog(bool isLogin = false)
        {
            // Curfew takes precedence over exhausted time. Exhausted time shows the time-limit
            // dialog to registered users and the registration dialog to others. When neither
            // applies, nothing is shown.
            if (IsNigntLimit())
            {
                CreateDialogNightLimit(isLogin);
            }
            else if (IsOverTime())
            {
                if (IsRegistName())
                {
                    CreateDialogTimeLimit(isLogin);
                }
                else
                {
                    CreateDialogNeedRegistName(isLogin);
                }
            }
        }

        public bool IsRegistName()
        {
            if (AASInfo != null)
            {
                return AASInfo.IsRealNameRegist;
            }
            else
            {
                // Without info, the registration state comes straight from UnisdkMgr, which
                // NtAasInfo.IsRealNameRegist also reads.
                return UnisdkMgr.GetInstance().IsRealNameRegist;
            }
        }

        public bool IsOverTime()
        {
            // The -1 sentinel is excluded, so only 0 or a negative value other than -1 counts as
            // exhausted.
            if (AASInfo != null && AASInfo.online_time_left != -1 && AASInfo.online_time_left <= 0)
            {
                return true;
            }
            return false;
        }

        public bool IsNigntLimit()
        {
            // Both bounds are inclusive. With the -1 defaults and servertime 0, the check 0 <= -1
            // fails, so no curfew applies.
            if (AASInfo != null && AASInfo.servertime >= AASInfo.curfew_start_time && AASInfo.servertime <= AASInfo.curfew_end_time)
            {
                return true;
            }
            return false;
        }

        public bool IsAasError()
        {
            if (AASInfo != null && !string.IsNullOrEmpty(AASInfo.role_enter_msg))
            {
                return true;
            }
            return false;
        }

        public bool IsCanRegistNameAgain()
        {
            // Groups as (info present and update_guide is 2) or not registered. An unregistered
            // user can always register again; a registered one only when update_guide is 2.
            if (AASInfo != null && AASInfo.update_guide == 2 || IsRegistName() == false)
            {
                return true;
            }
            return false;
        }

        public bool IsAAsFlagOpen()
        {
            return Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.ANTI_ADDICTION_FLAG);
        }
        #endregion CheckAAS
        #region InterfaceCall
        public string ServerUrl
        {
            get
            {
                // Empty when no server list or current server is available.
                if (Cute.Toolbox.ServerListManager != null &&
                    Cute.Toolbox.ServerListManager.CurServerInfo != null)
                {
                    return Cute.Toolbox.ServerListManager.CurServerInfo.URLAddress;
                }
                return string.Empty;
            }
        }

        public string UserID
        {
            get
            {
                return Cute.Certification.ViewerId.ToString();
            }
        }

        public string SessionID
        {
            get
            {
                return UnisdkMgr.GetInstance().Sessionid;
            }
        }

        public string SignID
        {
            get
            {
                return "";
            }
        }

        // 设置服务器路由
        public void InitServerInfo()
        {
            NtAasSdkU3d.InitServerInfo(0, ServerUrl, false);
        }

        // 请求查询信息
        public void SendGetInfoMsg()
        {
            NtAasSdkU3d.SendGetInfoMsg(SessionID, UserID, SignID);
        }

        /// <summary>
        /// NtAasCallbackMessage calls this for SDK info events; the handler that runs depends on
        /// which proc last filled the slot.
        /// </summary>
        public void OnInfoMsgCallback()
        {
            // 角色需要根据查询结果提示玩家信息
            if (AASinfoReturnCallback != null)
            {
                AASinfoReturnCallback();
            }
        }

        // 发送角色玩家下线消息给审核SDK
        public void SendKickRoleMsg()
        {
            NtAasSdkU3d.SendKickRoleMsg();
        }

        // 设置应用回到前台隐藏宵禁提示消息
        public void AppChangeToFront()
        {
            NtAasSdkU3d.AppChangeToFront();
        }

        // 设置应用退到后台准备显示宵禁提示消息
        public void AppChangeToBack()
        {
            NtAasSdkU3d.AppChangeToBack();
        }

        public void Logout()
        {
            NtAasSdkU3d.Logout();
        }
        #endregion InterfaceCall
    }
}
