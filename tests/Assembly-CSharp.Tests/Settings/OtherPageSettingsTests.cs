using System;
using UnityEngine;
using Wizard.Dialog.Setting;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Settings
{
    /// <summary>
    /// The other page's settings buttons, tapped as my page shows them: the graphics quality keeps
    /// the battle effects' level chosen, the push notifications are turned on with the server, the
    /// language's change asks to be confirmed, and today's contest quiz is answered once.
    /// </summary>
    public sealed class OtherPageSettingsTests
    {
        /// <summary>The other page's buttons, as my page's other page holds them.</summary>
        private static MyPageOtherButtons Buttons()
        {
            GameObject otherPage = PrefabBuilder.Get<GameObject>(
                Resources.Load<GameObject>(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.MyPage).GetComponent<MyPageMenu>(), "_pagePrefabOther");
            return UnityEngine.Object.Instantiate(otherPage).GetComponentInChildren<MyPageOtherButtons>(true);
        }

        /// <summary>Taps the button (or object) and waits for a new dialog waiting for input.</summary>
        private static DialogBase TapForDialog(GameAtMyPage game, GameObject target)
        {
            UIManager ui = UIManager.GetInstance();
            DialogBase before = ui.NowOpenDialog;
            UICamera.Notify(target, "OnClick", null);
            game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog != before && ui.NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT);
            return ui.NowOpenDialog;
        }

        private static GameObject Button(Component holder, string name)
        {
            return PrefabBuilder.Get<Component>(holder, name).gameObject;
        }

        [Fact]
        public void TheBattleEffectsDraggedToTheirLowestAreKeptWithTheLeadersAnimationOff()
        {
            int level = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT);
            bool leader = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION);
            bool scenario = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.NT_SCENARIO_EFFECT);
            bool effect = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_BATTLE_EFFECT);
            bool restricted = Cute.Certification.IsBanshuFlag;
            using (var game = new GameAtMyPage())
            {
                try
                {
                    Cute.Certification.IsBanshuFlag = false;
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT, 3);
                    PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION, true);
                    MyPageOtherButtons buttons = Buttons();
                    DialogBase dialog = TapForDialog(game, Button(buttons, "_btnGameQuality"));
                    Assert.Equal("Nt_Setting_001", dialog.GetTitleLabelStr());
                    UISlider slider = PrefabBuilder.Get<UISlider>(dialog.GetComponentInChildren<SettingBase>().FindItem(SettingBase.ID.BATTLE_EFFECT_DISPLAY), "m_slider");
                    UICamera.Notify(slider.gameObject, "OnPress", true);
                    UICamera.Notify(slider.gameObject, "OnDrag", new Vector2(-10000f, 0f));
                    UICamera.Notify(slider.gameObject, "OnPress", false);
                    Assert.Equal(1, PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT));
                    UIManager.GetInstance().dialogAllClear();

                    SettingBase setting = TapForDialog(game, Button(buttons, "_btnGameQuality")).GetComponentInChildren<SettingBase>();
                    ItemSlider battleEffects = (ItemSlider)setting.FindItem(SettingBase.ID.BATTLE_EFFECT_DISPLAY);
                    Assert.Equal(0f, battleEffects.GetValue());
                    Assert.Equal("NtSimpleEffect_010", battleEffects.m_NtSimpleEffectTips.text);
                    Assert.False(((ItemToggle)setting.FindItem(SettingBase.ID.LEADER_ANIMATION_DISPLAY)).GetValue());
                    UIManager.GetInstance().dialogAllClear();
                }
                finally
                {
                    Cute.Certification.IsBanshuFlag = restricted;
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT, level);
                    PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION, leader);
                    PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.NT_SCENARIO_EFFECT, scenario);
                    PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SHOW_BATTLE_EFFECT, effect);
                }
            }
        }

        [Fact]
        public void WithTheRestrictedResourcesTheBattleEffectsStayAtTheMiddleLevel()
        {
            int level = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT);
            bool restricted = Cute.Certification.IsBanshuFlag;
            using (var game = new GameAtMyPage())
            {
                try
                {
                    Cute.Certification.IsBanshuFlag = true;
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT, 3);
                    DialogBase dialog = TapForDialog(game, Button(Buttons(), "_btnGameQuality"));
                    UISlider slider = PrefabBuilder.Get<UISlider>(dialog.GetComponentInChildren<SettingBase>().FindItem(SettingBase.ID.BATTLE_EFFECT_DISPLAY), "m_slider");
                    UICamera.Notify(slider.gameObject, "OnPress", true);
                    UICamera.Notify(slider.gameObject, "OnDrag", new Vector2(-10000f, 0f));
                    UICamera.Notify(slider.gameObject, "OnPress", false);
                    Assert.Equal(2, PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT));
                    UIManager.GetInstance().dialogAllClear();
                }
                finally
                {
                    Cute.Certification.IsBanshuFlag = restricted;
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT, level);
                }
            }
        }

        [Fact]
        public void ThePushNotificationsTurnedOnAreKeptByTheServerAndShownOnTheButton()
        {
            int push = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.ENABLE_PUSH_NOTIFICATION);
            using (var game = new GameAtMyPage())
            {
                try
                {
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.ENABLE_PUSH_NOTIFICATION, 0);
                    MyPageOtherButtons buttons = Buttons();
                    DialogBase notice = TapForDialog(game, Button(buttons, "_btnPush"));
                    Assert.Contains("Nt_Setting_021", GameAtMyPage.Texts(notice));
                    game.Settle(() => PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.ENABLE_PUSH_NOTIFICATION) == 1);
                    Assert.Equal(1, game.User.AllowPush);
                    Assert.Equal("Nt_Setting_015:Nt_Setting_019", PrefabBuilder.Get<UILabel>(buttons, "_pushLabel").text);
                    UIManager.GetInstance().dialogAllClear();
                }
                finally
                {
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.ENABLE_PUSH_NOTIFICATION, push);
                }
            }
        }

        [Fact]
        public void ThePushSettingTakesOnlyOnOrOff()
        {
            using (var game = new GameAtMyPage())
            {
                NgPushPushOpenTask task = new NgPushPushOpenTask();
                task.SetParam(2);
                game.Session.Connect(task);
                Assert.Equal(new[] { GameServer.Apis.INVALID_PARAMETER }, game.Session.ErrorCodes);
                Assert.Equal(0, game.User.AllowPush);
            }
        }

        [Fact]
        public void TheCustomerServicePageOpensWithATokenOfTheServerKeptUntilItExpires()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    MyPageOtherButtons buttons = Buttons();
                    UICamera.Notify(Button(buttons, "_btnGM"), "OnClick", null);
                    game.Settle(() => !string.IsNullOrEmpty(GMSDK.instance.TokenJson) && Cute.Toolbox.SavedataManager.GetInt("GMSDKFinishTask") == 1);
                    string token = GMSDK.instance.TokenJson;
                    Assert.StartsWith("http://127.0.0.1:", LitJson.JsonMapper.ToObject(token)["refer"].ToString());
                    Assert.False(GMSDK.instance.isOverExpireTime());
                    UICamera.Notify(Button(buttons, "_btnGM"), "OnClick", null);
                    game.Settle(() => !Cute.Toolbox.NetworkManager.isConnect);
                    Assert.Equal(token, GMSDK.instance.TokenJson);
                }
                finally
                {
                    GMSDK.instance.Reset();
                    Cute.Toolbox.SavedataManager.SetInt("GMSDKFinishTask", 0);
                }
            }
        }

        [Fact]
        public void TheTicketsListShowsItsNoticeWhileNoneIsHeld()
        {
            using (var game = new GameAtMyPage())
            {
                DialogBase dialog = TapForDialog(game, Button(Buttons(), "_btnTicketCount"));
                Assert.Equal("OtherTop_0062", dialog.GetTitleLabelStr());
                UserTicketCountDialog tickets = dialog.GetComponentInChildren<UserTicketCountDialog>();
                Assert.True(PrefabBuilder.Get<GameObject>(tickets, "_noItemObject").activeSelf);
                Assert.False(PrefabBuilder.Get<UIWrapContent>(tickets, "_wrapContents").gameObject.activeSelf);
                UIManager.GetInstance().dialogAllClear();
            }
        }

        [Fact]
        public void ThePersonalisedRecommendationsTurnedOffAreToldOfAndKept()
        {
            int recommendations = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_PERSONALIZED_RECOMMENDATION_TOGGLE);
            using (var game = new GameAtMyPage())
            {
                try
                {
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_PERSONALIZED_RECOMMENDATION_TOGGLE, 1);
                    MyPageOtherButtons buttons = Buttons();
                    DialogBase notice = TapForDialog(game, Button(buttons, "_btnPersonalizedRecommendation"));
                    Assert.Contains("Nt_Setting_026", GameAtMyPage.Texts(notice));
                    Assert.Equal(0, PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_PERSONALIZED_RECOMMENDATION_TOGGLE));
                    Assert.Equal("Nt_Setting_025:Nt_Setting_020", PrefabBuilder.Get<UILabel>(buttons, "_personalizedReLabel").text);
                    UIManager.GetInstance().dialogAllClear();
                }
                finally
                {
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_PERSONALIZED_RECOMMENDATION_TOGGLE, recommendations);
                }
            }
        }

        [Fact]
        public void ALanguageChosenAsksToConfirmAndCancelledKeepsTheLanguage()
        {
            using (var game = new GameAtMyPage())
            {
                string language = Cute.Toolbox.SavedataManager.GetString("LANG_SETTING", SystemDefine._languagePref);
                DialogBase languages = TapForDialog(game, Button(Buttons(), "_btnSwitchLanguage"));
                Assert.Equal("Dia_Language_003_Title", languages.GetTitleLabelStr());
                Transform text = languages.GetComponentInChildren<SwitchLanguage>().transform.Find("BtnTextLanguage");
                DialogBase list = TapForDialog(game, text.gameObject);
                UIEventListener row = Array.Find(list.GetComponentsInChildren<UIEventListener>(), r => r.GetComponent<UILabel>().text == Global.GetDisplayLanguage("Cht"));
                UICamera.Notify(row.gameObject, "OnClick", null);
                UICamera.Notify(list.Btn1GameObject, "OnClick", null);
                UIManager ui = UIManager.GetInstance();
                game.Settle(() => ui.NowOpenDialog == languages && languages.GetNowScene() == DialogBase.DialogScene.WAIT);
                Assert.Equal(Global.GetDisplayLanguage("Cht"), text.GetComponentInChildren<UILabel>().text);

                DialogBase confirm = TapForDialog(game, languages.Btn1GameObject);
                Assert.Equal("System_0040", confirm.GetTitleLabelStr());
                UICamera.Notify(confirm.transform.Find("ButtonBase/Button2").gameObject, "OnClick", null);
                game.Settle(() => ui.NowOpenDialog == null);
                Assert.Equal(language, Cute.Toolbox.SavedataManager.GetString("LANG_SETTING", SystemDefine._languagePref));
            }
        }

        [Fact]
        public void TodaysQuizAnsweredIsKeptByTheServerAndMarked()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    // the quality the screen's backgrounds are kept by
                    GameObject.Find("GameMgr").AddComponent<Cute.QualityManager>();
                    ContestQuizzesUI quizzes = game.Open<ContestQuizzesUI>(UIManager.ViewScene.ContestQuizzes);
                    ContestQuizzesCurrentItem today = null;
                    game.Settle(() => (today = quizzes.GetComponentInChildren<ContestQuizzesCurrentItem>()) != null);
                    UICamera.Notify(Button(today, "_btnGo"), "OnClick", null);
                    ContestQuizzesVoteItem[] candidates = null;
                    game.Settle(() => (candidates = quizzes.GetComponentsInChildren<ContestQuizzesVoteItem>()).Length == GameServer.Apis.CLASS_ID_MAX);
                    DialogBase detail = TapForDialog(game, Button(candidates[2], "_btnVote"));
                    Assert.Equal("Nt_ContestQuizzes_028", detail.GetTitleLabelStr());
                    DialogBase confirm = TapForDialog(game, detail.Btn1GameObject);
                    DialogBase answered = TapForDialog(game, confirm.Btn1GameObject);
                    Assert.Equal("Nt_ContestQuizzes_019", answered.GetTitleLabelStr());
                    Assert.Equal(3, game.User.ContestVotes[GameServer.Apis.CONTEST_QUIZ_TODAY]);
                    game.Settle(() => Array.Exists(quizzes.GetComponentsInChildren<ContestQuizzesVoteItem>(), c => PrefabBuilder.Get<UITexture>(c, "_votedSign").gameObject.activeSelf));
                    UIManager.GetInstance().dialogAllClear();

                    // the quizzes asked again: today's answered with the third class
                    game.Session.ConnectOk(new ContestQuizzesInfoTask());
                    Assert.Equal(3, ContestQuizzesManager.GetInstance().contestQuizzesCurrentItemList[0].votePlayerId);
                }
                finally
                {
                    Cute.Toolbox.QualityManager = null;
                }
            }
        }

        /// <summary>
        /// Today's quiz answered by two players, each for another class: each of those classes has
        /// half the answers, as the server's dot-decimal rate tells, also where the device writes
        /// a decimal comma.
        /// </summary>
        [Fact]
        public void TheQuizsRatesAreReadAlikeWhereTheDeviceWritesADecimalComma()
        {
            using (var game = new GameAtMyPage())
            {
                game.User.ContestVotes[GameServer.Apis.CONTEST_QUIZ_TODAY] = 3;
                game.Session.Server.Users.SignUp("another device", u => u.ContestVotes[GameServer.Apis.CONTEST_QUIZ_TODAY] = 1);
                System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
                try
                {
                    System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                    game.Session.ConnectOk(new ContestQuizzesInfoTask());
                }
                finally
                {
                    System.Globalization.CultureInfo.CurrentCulture = culture;
                }
                var candidates = ContestQuizzesManager.GetInstance().contestQuizzesCurrentItemList[0].playerList;
                Assert.Equal(0.5f, candidates.Find(c => c.playerId == 1).rate);
                Assert.Equal(0.5f, candidates.Find(c => c.playerId == 3).rate);
                Assert.Equal(0f, candidates.Find(c => c.playerId == 2).rate);
            }
        }

        [Fact]
        public void AQuizIsAnsweredOnceAndOnlyWhileHeld()
        {
            using (var game = new GameAtMyPage())
            {
                game.User.ContestVotes[GameServer.Apis.CONTEST_QUIZ_TODAY] = 1;
                ContestQuizzesVoteTask again = new ContestQuizzesVoteTask();
                again.SetParameter(GameServer.Apis.CONTEST_QUIZ_TODAY, 2, 0);
                game.Session.Connect(again);
                Assert.Equal(new[] { GameServer.Apis.CONTEST_QUIZ_ANSWERED }, game.Session.ErrorCodes);
                Assert.Equal(1, game.User.ContestVotes[GameServer.Apis.CONTEST_QUIZ_TODAY]);

                ContestQuizzesVoteTask tomorrow = new ContestQuizzesVoteTask();
                tomorrow.SetParameter(GameServer.Apis.CONTEST_QUIZ_TOMORROW, 2, 0);
                game.Session.Connect(tomorrow);
                Assert.Equal(new[] { GameServer.Apis.CONTEST_QUIZ_CLOSED }, game.Session.ErrorCodes);
                Assert.False(game.User.ContestVotes.ContainsKey(GameServer.Apis.CONTEST_QUIZ_TOMORROW));
            }
        }

        [Fact]
        public void TheItemQuizsVoteWantsTheItemsStaked()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    GameObject.Find("GameMgr").AddComponent<Cute.QualityManager>();
                    ContestQuizzesUI quizzes = game.Open<ContestQuizzesUI>(UIManager.ViewScene.ContestQuizzes);
                    ContestQuizzesCurrentItem[] held = null;
                    game.Settle(() => (held = quizzes.GetComponentsInChildren<ContestQuizzesCurrentItem>()).Length == 2);
                    UICamera.Notify(Button(held[1], "_btnGo"), "OnClick", null);
                    ContestQuizzesVoteItem[] candidates = null;
                    game.Settle(() => (candidates = quizzes.GetComponentsInChildren<ContestQuizzesVoteItem>()).Length == GameServer.Apis.CLASS_ID_MAX);

                    // a player holding fewer vote items than the least stake cannot vote
                    DialogBase stake = TapForDialog(game, Button(candidates[0], "_btnVote"));
                    Assert.NotNull(stake.GetComponentInChildren<ContestQuizzesVoteByItem>());
                    Assert.False(stake.Btn1GameObject.GetComponent<UIButton>().isEnabled);
                    UIManager.GetInstance().dialogAllClear();

                    // nor does the server take a stake of items not held, nor a free answer
                    foreach (int items in new[] { GameServer.Apis.CONTEST_ITEM_MIN, 0 })
                    {
                        ContestQuizzesVoteTask vote = new ContestQuizzesVoteTask();
                        vote.SetParameter(GameServer.Apis.CONTEST_QUIZ_ITEM, 1, items);
                        game.Session.Connect(vote);
                        Assert.Equal(new[] { GameServer.Apis.INVALID_PARAMETER }, game.Session.ErrorCodes);
                    }
                    Assert.False(game.User.ContestVotes.ContainsKey(GameServer.Apis.CONTEST_QUIZ_ITEM));
                }
                finally
                {
                    Cute.Toolbox.QualityManager = null;
                }
            }
        }

        /// <summary>
        /// A BGM asked for by its cue sheet with no acb name, while that sheet is not loaded, is
        /// not played: the call answers -1.
        /// </summary>
        [Fact]
        public void ABgmWithNoAcbNameWhoseSheetIsNotLoadedIsNotPlayed()
        {
            TestGame.Start();
            Assert.Equal(-1, Cute.Toolbox.AudioManager.PlayBgmFromName("bgm_not_loaded", "bgm_not_loaded", ""));
        }
    }
}
