/*
 * Maps integer jump ids to navigation actions across the app's scenes, dialogs and web views. Jump
 * looks the id up through Get in one static table of handlers and calls the handler with optional
 * params; an unknown id only logs an error. Most handlers first call CleanBeforeJump, which tears
 * down a battle, rank match or room scene if one is current. They then build a
 * ChangeViewSceneParam and ask UIManager to change scene, often with an OnFinishChangeView
 * callback that opens a sub-menu once the new scene is up. Some handlers fetch data over the
 * network first and change scene only in the request's completion callback.
 */
using System;
using System.Collections.Generic;
using Cute;
using Wizard;
using static Cute.Toolbox;
using Object = UnityEngine.Object;

namespace Zenvalor
{
    public class JumpMgr
    {
        private static JumpMgr m_inst;
        private JumpMgr() { }
        /// <summary>
        /// Creates the instance lazily on first call; it has no fields, so all routing goes through
        /// the static table and static helpers.
        /// </summary>
        public static JumpMgr GetInstance()
        {
            if (m_inst == null)
            {
                m_inst = new JumpMgr();
            }

            return m_inst;
        }

        /// <summary>
        /// Static table shared by every caller. Each handler receives the caller's params, which
        /// may be null because Jump defaults to null; each handler that reads them checks for that.
        /// </summary>
        static private Dictionary<int, Action<JumpTipsParams>> mJumpActionFunc = new Dictionary<int, Action<JumpTipsParams>>
        {
        { 0, (JumpTipsParams obj) =>
            {
            }
        },
        {
            10000, (JumpTipsParams obj) =>
            {
                // Id 10000 opens obj.url in the web view over the current scene, with no cleanup;
                // a null obj does nothing. Id 0 above is an empty handler, so Jump(0) neither
                // navigates nor logs an error.
                if (obj != null)
                {
                    UnityEngine.Debug.Log("Url:" + obj.url);
                    UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(obj.url);

                }
            }
        },
        {
            10001 , (JumpTipsParams obj) =>
            {

                CleanBeforeJump();

                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 4;
                // The global format and the deck list format are both set before the scene change,
                // so the deck page is built in Unlimited. 1000101 below is the same path with
                // Rotation.
                Wizard.Data.CurrentFormat = Wizard.Format.Unlimited;
                DeckListUI.ntSetFormat(Wizard.Format.Unlimited);
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.NtDeckPage, param, new DeckListUIParam(Wizard.Format.Unlimited));
            }
        },
        {
            1000101 , (JumpTipsParams obj) =>
            {

                CleanBeforeJump();

                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 4;
                Wizard.Data.CurrentFormat = Wizard.Format.Rotation;
                DeckListUI.ntSetFormat(Wizard.Format.Rotation);
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.NtDeckPage, param, new DeckListUIParam(Wizard.Format.Rotation));
            }
        },
        {
            10002 , (JumpTipsParams obj) =>
            {

                CleanBeforeJump();

                // 10002 opens MyPage with menu index 5. The sub-ids 1000201, 1000202 and 1000203
                // use the same index and then run a shop or crystal action in OnFinishChangeView.
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 5;
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
            }
        },
        {
            1000201 , (JumpTipsParams obj) =>
            {

                CleanBeforeJump();

                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 5;
                // Deferred to OnFinishChangeView so the shop call runs on MyPage after the change,
                // not on the scene being left.
                param.OnFinishChangeView = () =>
                    {
                        MyPageMenu.Instance.GoToShopSupply();
                    };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
            }
        },
        {
            100020101 , (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                // 100020101 and 100020102 go to dedicated purchase scenes with a param that sets
                // no menu index.
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.CardSleevePurchasePage, param);
            }
        },
        {
            100020102 , (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.ClassSkinPurchasePage, param);
            }
        },
        {
            1000202 , (JumpTipsParams obj) =>
            {

                CleanBeforeJump();

                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 5;
                param.OnFinishChangeView = () =>
                {
                    MyPageMenu.Instance.GoToShopCard();
                };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
            }
        },
        {
            100020201 , (JumpTipsParams obj) =>
            {

                CleanBeforeJump();

                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                // Passes a fresh GachaUIParam as the Gacha scene's data alongside the change
                // param.
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Gacha, param, new GachaUIParam());

            }
        },
        {
            100020202 , (JumpTipsParams obj) =>
            {

                CleanBeforeJump();

                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.BuildDeckPurchasePage, param);
            }
        },
        {
            1000203 , (JumpTipsParams obj) =>
            {

                CleanBeforeJump();

                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 5;
                param.OnFinishChangeView = () =>
                    {
                        BuyCrystal.CreateBuyCrystal();
                    };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
            }
        },
        {
            100020301 , (JumpTipsParams obj) =>
            {

                CleanBeforeJump();

                // 100020301, and 10008 further down, open the crystal purchase UI without changing
                // scene. 100020302 opens the month card the same way.
                UIManager.GetInstance().CreateCystalBuy();

            }
        },
        {
            100020302 , (JumpTipsParams obj) =>
            {

                CleanBeforeJump();

                UIManager.GetInstance().CreateShopMonthCard();

            }
        },
        {
            10003 , (JumpTipsParams obj) =>
            {

                // The param is built before CleanBeforeJump here. The order does not matter,
                // because CleanBeforeJump only touches battle, rank match and room state.
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 3;
                CleanBeforeJump();
                param.OnFinishChangeView = () =>
                {
                    MyPageMenu.Instance.GoToArenaNewModeMenu();
                };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);

            }
        },
        {
            100030000 , (JumpTipsParams obj) =>
            {

                // Same menu index as 10003, but without the arena sub-menu callback.
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 3;
                CleanBeforeJump();
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);

            }
        },
        {
            10004, (JumpTipsParams obj) =>
            {

                CleanBeforeJump();

                // Uses the ChangeViewScene overload that takes no param object.
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.CardAllList);
            }
        },
        {
            1000401, (JumpTipsParams obj) =>
            {
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                CleanBeforeJump();
                param.OnFinishChangeView = () =>
                {
                    // The direct cast throws if the current scene's UI is another type. Only a
                    // null result skips OpenDecsruct.
                    CardAllListUI iui = (CardAllListUI)UIManager.GetInstance().GetUiBaseOfCurrentScene();
                    if (iui != null)
                    {
                        iui.OpenDecsruct();
                    }
                };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.CardAllList, param);
            }
        },
        {
            10005, (JumpTipsParams obj) =>
            {

                CleanBeforeJump();

                // If the Mission scene is already showing, the tab switches in place. Otherwise
                // mission info is fetched first and OpenMission changes scene in the completion
                // callback. 1000501 and 1000502 follow the same pattern with their own tab
                // callbacks.
                if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Mission)
                {
                    Mission.OnJumpMission();
                }
                else
                {
                    MissionInfoTask task = GameMgr.GetIns().GetMissionInfoTask();
                    task.SetParameter();
                    // Connect runs as a coroutine on NetworkManager. OpenMission receives the
                    // result code but changes scene whatever it is.
                    Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(task, OpenMission));
                }
            }
        },
        {
            1000501, (JumpTipsParams obj) =>
            {
                CleanBeforeJump();

                if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Mission)
                {
                    Mission.OnJumpAchiviement();
                }
                else
                {
                    MissionInfoTask task = GameMgr.GetIns().GetMissionInfoTask();
                    task.SetParameter();
                    Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(task, OpenMissionAchievemnt));
                }
            }
        },
        {
            1000502, (JumpTipsParams obj) =>
            {

                CleanBeforeJump();
                if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Mission)
                {
                    Mission.OnJumpMonthScore();
                }
                else
                {
                    MissionInfoTask task = GameMgr.GetIns().GetMissionInfoTask();
                    task.SetParameter();
                    Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(task, OpenMissionMonth));
                }
            }
        },
        {
            10006, (JumpTipsParams obj) =>
            {

                CleanBeforeJump();

                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 0;
                // Two scene changes happen in sequence: first MyPage, then, once the mail request
                // completes, OnRequestMail moves to the Mail scene.
                param.OnFinishChangeView = () =>
                    {
                        MailTopTask task = GameMgr.GetIns().GetMailTopTask();
                        task.SetParameter(false);
                        Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(task, OnRequestMail));
                    };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
            }
        },
        {
            10007,
            (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 1;
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
            }
        },
        {
            1000701,
            (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                // Passes null for both the change param and the scene data.
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.StorySelectPage, null, null);
            }
        },
        {
            1000702,
            (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 1;
                param.OnFinishChangeView = () =>
                    {
                        // 1000702 only sets the battle type to Practice after MyPage index 1 is
                        // shown; it opens no sub-menu.
                        GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.Practice;
                    };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
            }
        },
        {
            10008,
            (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.GetInstance().CreateCystalBuy();
            }
        },
        {
            10009, (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 2;
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
            }
        },
        {
            1000901, (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 2;
                param.OnFinishChangeView = () =>
                {
                    // The battle type is set before the menu call, so the data manager already
                    // holds FreeBattle when the free match menu opens. 1000902 does the same with
                    // RankBattle.
                    GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.FreeBattle;
                    MyPageMenu.Instance.GotoFreeMactch();
                };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
            }
        },
        {
            1000902, (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 2;
                param.OnFinishChangeView = () =>
                {
                    GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RankBattle;
                    MyPageMenu.Instance.GotoRankMactch();
                };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
            }
        },
        {
            1000903, (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 2;
                param.OnFinishChangeView = () =>
                {
                    MyPageMenu.Instance.GoToRoomMatch();
                };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
            }
        },
        {
            1000904, (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 2;
                param.OnFinishChangeView = () =>
                {
                };
                // 1000904 changes to the OCFastCompetitionWatch scene. Its menu index and empty
                // callback match the other battle-menu ids.
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionWatch, param);
            }
        },
        {
            10012, (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 6;
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
            }
        },
        {
            10013,
            (JumpTipsParams obj) =>
            {
                // There is no CleanBeforeJump here: the GM page opens over whatever scene is
                // current. A null obj opens the plain GM page.
                UnityEngine.Debug.Log("Url:" + (obj != null ? obj.url : null));
                bool isJump = false;
                // paramlist[0] is unboxed to bool and paramlist[1] is cast to string, so elements
                // of other types throw. Example: url "u" with paramlist {true, "x"} calls
                // OpenGMPageByParam(["u","x"], true); with no url it calls OpenGMPage(true).
                if (obj != null && obj.paramlist != null && obj.paramlist.Length > 0)
                {
                    isJump = (bool)obj.paramlist[0];
                }
                if (obj != null && !string.IsNullOrEmpty(obj.url))
                {
                    string[] par = new string[2];
                    par[0] = obj.url;
                    par[1] = "";
                    if (obj.paramlist != null && obj.paramlist.Length > 1) par[1] = (string)obj.paramlist[1];
                    GMSDK.instance.OpenGMPageByParam(par, isJump);
                }
                else
                {
                    GMSDK.instance.OpenGMPage(isJump);
                }
            }
        },
        {
            1001301,
            (JumpTipsParams obj) =>
            {
                // A null obj is replaced with empty params because the deferred callback captures
                // obj and reads its fields. Unlike 10013, the GM page opens only after MyPage is
                // shown, and the param array has a single element.
                obj = obj ?? new JumpTipsParams();
                CleanBeforeJump();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 0;
                param.OnFinishChangeView = () =>
                {
                    bool isJump = false;
                    if (obj.paramlist != null && obj.paramlist.Length > 0)
                    {
                        isJump = (bool)obj.paramlist[0];
                    }
                    UnityEngine.Debug.Log("Url:" + obj.url);
                    if (!string.IsNullOrEmpty(obj.url))
                    {
                        string[] par = new string[1];
                        par[0] = obj.url;
                        GMSDK.instance.OpenGMPageByParam(par, isJump);
                    }
                    else
                    {
                        GMSDK.instance.OpenGMPage(isJump);
                    }
                };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage,
                    param, null);
            }
        },
        {
            10014,
            (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.GetInstance().GetCurrentScene();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 0;
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage,
                    param, null);
            }
        },
        {
            10015,
            (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                // Requests a footer texture update and uses OnChange, not OnFinishChangeView, to
                // turn on the background magic circle for Profile.
                param.IsUpdateFooterMenuTexture = true;
                param.OnChange = () =>
                {
                    CommonBackGround.Instance.SetMagicCircle(true);
                };
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Profile,
                    param, null);
            }
        },
        {
            10016,
            (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.GetInstance().GetCurrentScene();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 6;
                // 10016, 10017 and 10018 each assign the same static hook before the scene change,
                // passing the MyPageOtherButtons component. Each assignment replaces the last, so
                // only the latest jump's action is held.
                MyPageOtherButtons.CallbackOnStart = (Wizard.MyPageOtherButtons mono) =>
                {
                    mono.OnBtnConnectPhone();
                };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param, null);
            }
        },
        {
            10017,
            (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.GetInstance().GetCurrentScene();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 6;
                MyPageOtherButtons.CallbackOnStart = (Wizard.MyPageOtherButtons mono) =>
                {
                    // A null obj makes OpenWatchLive receive null instead of a url.
                    if (obj == null)
                    {
                        mono.OpenWatchLive(null);
                    } 
                    else
                    {
                        mono.OpenWatchLive(obj.url);
                    }
                };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param, null);
            }
        },
        {
            10018,
            (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.GetInstance().GetCurrentScene();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 6;
                MyPageOtherButtons.CallbackOnStart = (Wizard.MyPageOtherButtons mono) =>
                {
                    mono.OnBtnReplay();
                };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param, null);
            }
        },
        {
            10019,
            (JumpTipsParams obj) =>
            {

                // A system text url is the fallback. obj.url overrides it when non-empty; a null
                // obj keeps the fallback.
                string url = Data.SystemText.Get("Nt_Url_004");
                if (obj != null && !string.IsNullOrEmpty(obj.url))
                {
                    url = obj.url;
                }
                // The last argument handles messages from the page. An "ex_url:" message is opened
                // in the external browser after the prefix is removed. Example: "ex_url:abc" opens
                // "abc". Replace strips every occurrence of the prefix, not only the leading one.
                UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(url, "", null, null, 0, (msg) => {
                    if (msg.StartsWith("ex_url:"))
                    {
                        UnityEngine.Application.OpenURL(msg.Replace("ex_url:", ""));
                    }
                    else if (msg.StartsWith("qrcode:AADE"))
                    {
                        UIManager.GetInstance().WebViewHelper.DestroyWebView();
                        QRCodeMgr.DispatchToDeckEdit(msg.Substring(11), () => {
                            if (null != GameMgr.GetIns().GetBattleCtrl())
                            {
                                UIManager.GetInstance().StartCoroutine(GameMgr.GetIns().GetBattleCtrl().BattleEnd(() =>
                                {
                                    EndRankMactch();
                                    EndRoom();
                                }));
                            }
                        });

                    }
                });

            }
        },
        {
            10020,
            (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 0;
                param.OnFinishChangeView = () =>
                {
                };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.NtActivityMatch,
                    param, null);
            }
        },
        { 10021, (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = 0;
                param.OnFinishChangeView = () =>
                    {
                        DeckIntroduction.Create(UnityEngine.Resources.Load("UI/layoutParts/MyPage/DeckIntroduction") as UnityEngine.GameObject,
                            MyPageMenu.Instance.HomeMenu.ContentsRoot, 
                            -1, Wizard.Format.Rotation, true);
                    };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage,
                    param, null);
            }
        },
        { 10031, (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                // CleanBeforeJump has already run, so a current battle is torn down even when the
                // flag is off. The error dialog is then shown and no scene change follows.
                if (!OpenFlagMgr.IsEnabled(
                OpenFlagType.CONTEST_QUIZZES_FLAG))
                {
                    Wizard.ErrorDialog.Dialog.Create(99950);
                    return;
                }
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.ContestQuizzes);
            }
        },
        { 10032, (JumpTipsParams obj) =>
            {
                obj = obj ?? new JumpTipsParams();
                CleanBeforeJump();
                // Story mode and battle type are set first. Two requests are then chained: the
                // section task, then the leader select task. The scene change happens in the inner
                // callback whatever codes the requests return.
                AreaSelectUI.AREASELECT_MODE = AreaSelectUI.AreaSelectMode.Story;
                GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.Story;
                UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(new StorySectionTask(), (code) => {
                    StoryLeaderSelectTask task = new StoryLeaderSelectTask();
                    int sectionId = 1;
                    // Section ids of 1 or below fall back to 1. Example: section_id 0 gives 1, and
                    // 3 gives 3.
                    if(obj.section_id > 1) sectionId = obj.section_id;
                    task.SetParameter(sectionId);
                        UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(task, (res) =>
                        {
                            AreaSelectUI._selectSectionId = sectionId;
                            AreaSelectUI._selectCharaId = obj.selectClassId;
                            Data.StorySection.IsLimitedStory = false;
                            // A default story-select param is installed only if ClassSelectionPage
                            // has none, so an existing param is kept.
                            if (UIManager.GetInstance().GetSceneParam<ClassSelectionPageParam>(UIManager.ViewScene.ClassSelectionPage) == null)
                            {
                                UIManager.GetInstance().OverrideSceneParam(UIManager.ViewScene.ClassSelectionPage, ClassSelectionPageParam.CreateStorySelect());
                            }
                            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.AreaSelect);
                            UIManager.GetInstance()._Footer.ShowFooterMenu(false);
                            // Persists obj.selectClassId under the class selection key after the
                            // area select scene is requested with the footer hidden.
                            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.CLASS_SELECTION_CN, obj.selectClassId);
                        }));
                }));
            }
        }
        ,{ 10033, (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.OnFinishChangeView = () =>
                    {
                        // After the Friend scene loads, this triggers the category menu's battle
                        // button and sets footer index 6. 10034 below sets index 5 for TradePage.
                        Wizard.UIFriend.Friend.instance.CategoryMenuInst.BattleButtonCallBack();
                        UIManager.GetInstance()._Footer.UpdateCurrentIndex(6);
                    };

                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Friend, param);
            }
        },
        { 10034, (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.OnFinishChangeView = () =>
                    {
                        UIManager.GetInstance()._Footer.UpdateCurrentIndex(5);
				    };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.TradePage, param);
            }
        },
        {
            10035, (JumpTipsParams obj) =>
            {
                CleanBeforeJump();
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.NtFriendRecruitActivity, null, null);
            }
        },
        };

        /// <summary>
        /// Returns null for ids not in the table; Jump treats null as an unknown id.
        /// </summary>
        public Action<JumpTipsParams> Get(int jumpId)
        {
            if (mJumpActionFunc.ContainsKey(jumpId))
            {
                return mJumpActionFunc[jumpId];
            }
            return null;
        }

        /// <summary>
        /// Passes param, which defaults to null, straight to the handler, and any exception a
        /// handler throws reaches the caller. An unknown id only logs an error.
        /// </summary>
        public void Jump(int id, JumpTipsParams param = null)
        {
            Action<JumpTipsParams> action = Get(id);
            if (null != action)
            {
                action(param);
            }
            else
            {
                UnityEngine.Debug.LogError("Can not find JumpId:" + id + ",可以找程序到 JumpMgr文件 加上对应的跳转ID！");
            }
        }




        /// <summary>
        /// Changes to the Mail scene whatever the mail request's result code is.
        /// </summary>
        private static void OnRequestMail(Cute.NetworkTask.ResultCode error)
        {
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Mail);
        }
        private static void OpenMission(Cute.NetworkTask.ResultCode error)
        {
            UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
            param.MyPageMenuIndex = 0;


            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Mission, param);
        }
        /// <summary>
        /// Opens Mission with menu index 0, then switches to the achievement tab once the change
        /// finishes. OpenMissionMonth does the same for the month score tab.
        /// </summary>
        private static void OpenMissionAchievemnt(Cute.NetworkTask.ResultCode error)
        {
            UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
            param.MyPageMenuIndex = 0;
            param.OnFinishChangeView = () =>
                {
                    Mission.OnJumpAchiviement();
                };

            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Mission, param);
        }
        private static void OpenMissionMonth(Cute.NetworkTask.ResultCode error)
        {

            UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
            param.MyPageMenuIndex = 0;
            param.OnFinishChangeView = () =>
                {
                    Mission.OnJumpMonthScore();
                };
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Mission, param);



        }

        /// <summary>
        /// True only while the Battle scene is current.
        /// </summary>
        public static bool isCurBattleScene()
        {
            return UIManager.GetInstance().IsCurrentScene(UIManager.ViewScene.Battle);
        }

        /// <summary>
        /// Acts only in the Battle scene. In order, it destroys effects, resets enemy data,
        /// disposes battle objects, destroys the battle managers and hides the UI container, with
        /// each manager null-checked before use.
        /// </summary>
        private static void EndBattle()
        {
            if (UIManager.GetInstance().IsCurrentScene(UIManager.ViewScene.Battle))
            {
                if (GameMgr.GetIns().GetEffectMgr() != null)
                {
                    GameMgr.GetIns().GetEffectMgr().DestroyBattleEffectContainer();
                }
                if (GameMgr.GetIns().GetDataMgr() != null)
                {
                    GameMgr.GetIns().GetDataMgr().ResetEnemyData();
                }
                if (BattleManagerBase.GetIns() != null)
                {
                    BattleManagerBase.GetIns().DisposeBattleGameObj();
                }
                if (GameMgr.GetIns() != null)
                {
                    GameMgr.GetIns().DestroyBattleManagements();
                    GameMgr.GetIns().GetGameObjMgr().GetUIContainer().SetActive(false);
                }
            }
        }
        /// <summary>
        /// Calls the BattleEnd overload that takes a scene. This is distinct from the coroutine
        /// BattleEnd(callback) used by 10019.
        /// </summary>
        private static void EndRankMactch()
        {

            if (UIManager.GetInstance().IsCurrentScene(UIManager.ViewScene.RankMatch))
            {
                GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.RankMatch);
            }
        }
        private static void EndRoom()
        {

            if (UIManager.GetInstance().IsCurrentScene(UIManager.ViewScene.Room))
            {
                GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.Room);
            }
        }
        /// <summary>
        /// Tears down battle, then rank match, then room. Each step checks the current scene at its
        /// own call, so outside those scenes nothing happens.
        /// </summary>
        private static void CleanBeforeJump()
        {
            EndBattle();
            EndRankMactch();
            EndRoom();
        }
    }
}
