// The start's way through the other page's remaining buttons: the settings (the sound turned off,
// kept when they open again), the replays, the item history, a serial code, the real name's
// registration, the data link (its transfer code issued), the game guide (its series and the
// beginner's picks), the graphics quality, the push notifications, the language and the contest
// quizzes (the free one answered, the items asked for by the other).
using System;
using UnityEngine;
using Wizard;
using Wizard.Dialog.Setting;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The other page's buttons that open the game's own dialogs, each doing its job and closed in turn.</summary>
        private void Settings(Player player)
        {
            // the settings: the sound turned off, then the settings again show it off
            SettingBase setting = null;
            OtherButton(player, "_btnSetting", "OtherTop_0003");
            Add("tap on the sound's toggle", () => (setting = OpenDialog().GetComponentInChildren<SettingBase>()) != null,
                () => player.Tap(setting.FindItem(SettingBase.ID.SOUND), "_toggle"));
            Add("settings: OK", () => PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SOUND_MUTE), () => TapDialogButton(player, 1));
            OtherButton(player, "_btnSetting", "OtherTop_0003");
            Add("settings again: the sound is kept off", () => (setting = OpenDialog().GetComponentInChildren<SettingBase>()) != null
                && !((ItemToggle)setting.FindItem(SettingBase.ID.SOUND)).GetValue(), () => TapDialogButton(player, 1));

            // the replays: none kept, the list says so
            OtherButton(player, "_btnReplay", "OtherTop_0033");
            Add("replays: none", () => PrefabBuilder.Get<GameObject>(OpenDialog().GetComponentInChildren<ReplayDialog>(), "_noReplayLabel").activeSelf,
                () => TapDialogButton(player, 1));

            // the items got: the history's list
            OtherButton(player, "_btnItemsHistory", "Mail_0050");
            Add("item history shows", () => OpenDialog().GetComponentInChildren<DialogRewardScroll>() != null,
                () => { Console.WriteLine("items got: " + Data.ItemAcquireHistoryInfo.Histories.Count); TapDialogButton(player, 1); });

            // a serial code typed and sent (the input closes): the server's refusal
            OtherButton(player, "_btnCodeInput", "Nt_Serialcode_001");
            DialogBase codeInput = null;
            Add("type a serial code, then send it", () => (codeInput = OpenDialog()) != null,
                () => { codeInput.GetComponentInChildren<UIInput>().value = "abc123"; TapDialogButton(player, 1); });
            DialogBase answer = null;
            Add("the code's answer", () => (answer = OpenDialog()) != null && answer != codeInput && answer.GetTitleLabelStr() == Data.SystemText.Get("Nt_Serialcode_006"),
                () => { Console.WriteLine("serial code refused: " + DialogText(answer)); TapDialogButton(player, 1); });

            // the real name's registration: shown, closed unsent (the restart it ends in belongs to the title)
            OtherButton(player, "_btnRegistName", "Nt_RealName_003");
            Add(null, () => true, () => OpenDialog().Close());

            // the data link: the game's notice of the transfer, then its page of the ways to transfer
            OtherButton(player, "_btnData", "Account_0001");
            DialogBase notice = null;
            Add("data link: go on", () => (notice = OpenDialog()) != null, () => { Console.WriteLine("data link: " + DialogText(notice)); TapDialogButton(player, 1); });
            Add("data link: its page, tap on the transfer code's issue", () => OpenDialog() != null && OpenDialog() != notice && OpenDialog().GetComponentInChildren<AccountBase>() != null,
                () =>
                {
                    AccountBase page = OpenDialog().GetComponentInChildren<AccountBase>();
                    Console.WriteLine("data link page: " + page.BtnTransferCode.labels[0].text + ", " + page.ButtonGetCode.labels[0].text);
                    player.Tap(page.ButtonGetCode.buttons[0]);
                });
            TransferPassword(player);

            // the game guide: the deck introduction, the first class with decks chosen and its decks listed, closed
            OtherButton(player, "_btnGameGuide", null);
            DeckIntroduction guide = null;
            Add("the guide lists its decks", () => OpenDialog() != null && (guide = MyPageMenu.Instance.OtherMenu.GetComponentInChildren<DeckIntroduction>()) != null
                    && GuideItems(guide).Length > 0,
                () =>
                {
                    DeckIntroductionItem[] items = GuideItems(guide);
                    Console.WriteLine("game guide: " + PrefabBuilder.Get<UILabel>(guide, "_className").text + ", " + items.Length + " deck(s): "
                        + string.Join(", ", Array.ConvertAll(items, item => PrefabBuilder.Get<UILabel>(item, "_deckName").text + " by " + PrefabBuilder.Get<UILabel>(item, "_playerName").text)));
                    TapDialogButton(player, 1);
                });

            // the guide's series: the unlimited series picked, its decks shown in unlimited
            Add("the series' list: the unlimited series picked", () => OpenDialog() != null && OpenDialog().GetTitleLabelStr() == Data.SystemText.Get("OtherTop_0066"),
                () =>
                {
                    UIEventListener[] rows = OpenDialog().GetComponentsInChildren<UIEventListener>();
                    Console.WriteLine("series: " + string.Join(", ", Array.ConvertAll(rows, row => row.GetComponent<UILabel>().text)));
                    player.Tap(Array.Find(rows, row => row.GetComponent<UILabel>().text.Contains("unlimited")).transform);
                    TapDialogButton(player, 1);
                });
            Add("the series' decks", () => OpenDialog() != null && GuideItems(guide).Length > 0 && GuideDeckName(guide).Contains("unlimited"),
                () => { Console.WriteLine("series picked: " + GuideDeckName(guide) + " (" + PrefabBuilder.Get<UILabel>(guide, "_className").text + ")"); TapDialogButton(player, 3); });

            // the beginner's picks: a deck of the player's own cards
            Add("the beginner's picks", () => OpenDialog() != null && GuideItems(guide).Length > 0 && GuideDeckName(guide) == "Deck of your cards",
                () => { Console.WriteLine("beginner's pick: " + GuideDeckName(guide) + " (" + PrefabBuilder.Get<UILabel>(guide, "_className").text + ")"); TapDialogButton(player, 2); });

            // the graphics quality: the leader's animation turned off, then the quality again shows it off
            // (the battle effects' level stays where the restricted resources hold it)
            SettingBase quality = null;
            OtherButton(player, "_btnGameQuality", "Nt_Setting_001");
            Add("tap on the leader's animation", () => (quality = OpenDialog().GetComponentInChildren<SettingBase>()) != null,
                () => player.Tap(quality.FindItem(SettingBase.ID.LEADER_ANIMATION_DISPLAY), "_toggle"));
            Add("quality: OK", () => !PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION), () => TapDialogButton(player, 1));
            OtherButton(player, "_btnGameQuality", "Nt_Setting_001");
            Add("quality again: the leader's animation is kept off", () => (quality = OpenDialog().GetComponentInChildren<SettingBase>()) != null
                    && !((ItemToggle)quality.FindItem(SettingBase.ID.LEADER_ANIMATION_DISPLAY)).GetValue(),
                () =>
                {
                    Console.WriteLine("quality: battle effects at level " + PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT) + " ("
                        + ((ItemSlider)quality.FindItem(SettingBase.ID.BATTLE_EFFECT_DISPLAY)).m_NtSimpleEffectTips.text + "), leader's animation off");
                    TapDialogButton(player, 1);
                });

            // the push notifications: turned on (the game's notice of it), the server told, the button says so
            OtherButton(player, "_btnPush", null);
            Add("push: on", () => OpenDialog() != null && DialogText(OpenDialog()) == Data.SystemText.Get("Nt_Setting_021")
                    && PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.ENABLE_PUSH_NOTIFICATION) == 1,
                () => { Console.WriteLine("push: " + PushLabel().text); TapDialogButton(player, 1); });

            // the personalised recommendations: turned on, kept in the player's preferences, the button says so
            OtherButton(player, "_btnPersonalizedRecommendation", null);
            Add("recommendations: on", () => PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_PERSONALIZED_RECOMMENDATION_TOGGLE) == 1,
                () => Console.WriteLine("recommendations: " + PrefabBuilder.Get<UILabel>(OtherButtons(), "_personalizedReLabel").text));

            // the tickets held: the list, or what shows while none is held
            OtherButton(player, "_btnTicketCount", "OtherTop_0062");
            Add("tickets show", () => OpenDialog() != null && OpenDialog().GetComponentInChildren<UserTicketCountDialog>() != null,
                () =>
                {
                    UserTicketCountDialog tickets = OpenDialog().GetComponentInChildren<UserTicketCountDialog>();
                    Console.WriteLine("tickets: " + (PrefabBuilder.Get<GameObject>(tickets, "_noItemObject").activeSelf ? "none held"
                        : string.Join(", ", Array.ConvertAll(tickets.GetComponentsInChildren<UserTicketCountContents>(), row => PrefabBuilder.Get<UILabel>(row, "ItemNameLabel").text))));
                    TapDialogButton(player, 1);
                });

            // the notices: the menu of the terms' pages (each a web page), closed
            OtherButton(player, "_btnNotification", "OtherTop_0014");
            Add("the notices' menu, closed", () => OpenDialog() != null && OpenDialog().GetComponentInChildren<NotificationMenu>() != null, () => TapDialogButton(player, 1));

            // the hand-offs: the help and the live broadcasts (web pages), the user centre and the QR
            // code scanner (the sign-in SDK), the recording and live service, the portal and
            // official sites (web pages, after the game's notice), the video hosting (its notice that
            // the device has none); and the game's notices closed unanswered:
            // the account's link, the contact's menu and the return to the title (the restart it
            // ends in belongs to the title)
            foreach (string handOff in new[] { "_btnHelp", "_btnWatchLive", "_btnUserCenter", "_btnGameScan", "_btnRecordAndLive",
                "_btnPortalSite", "_btnOffcialSite", "_btnVideoHosting", "_btnAccountConnect", "_btnContact", "_btnReturnTitle" })
            {
                string name = handOff;
                OtherButton(player, name, null);
                Add(null, () => true, () =>
                {
                    DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
                    Console.WriteLine(name + ": " + (dialog != null ? "dialog \"" + dialog.GetTitleLabelStr() + "\"" : "handed off"));
                });
                Add(null, () => UIManager.GetInstance().NowOpenDialog == null || OpenDialog() != null, () => { if (OpenDialog() != null) { TapDialogButton(player, 2); } });
            }

            // the customer service page: its token asked of the server, then the page handed off
            OtherButton(player, "_btnGM", null);
            Add("the customer service page handed off", () => !string.IsNullOrEmpty(GMSDK.instance.TokenJson) && !Cute.Toolbox.NetworkManager.isConnect && OpenDialog() == null,
                () => Console.WriteLine("customer service: " + LitJson.JsonMapper.ToObject(GMSDK.instance.TokenJson)["refer"]));

            // the language: traditional Chinese chosen, the game asks to confirm the change; cancelled
            // (the restart it ends in belongs to the title), the language stays as it was
            OtherButton(player, "_btnSwitchLanguage", "Dia_Language_003_Title");
            DialogBase languages = null;
            Add("tap on the text language", () => (languages = OpenDialog()) != null,
                () => player.Tap(languages.GetComponentInChildren<SwitchLanguage>().transform.Find("BtnTextLanguage")));
            Add("choose a language", () => OpenDialog() != null && OpenDialog().GetTitleLabelStr() == Data.SystemText.Get("Dia_Language_001_Text_Title"),
                () =>
                {
                    UIEventListener[] rows = OpenDialog().GetComponentsInChildren<UIEventListener>();
                    player.Tap(Array.Find(rows, row => row.GetComponent<UILabel>().text == Global.GetDisplayLanguage("Cht")).transform);
                    TapDialogButton(player, 1);
                });
            Add("language chosen: OK", () => OpenDialog() == languages && languages.GetComponentInChildren<SwitchLanguage>().transform.Find("BtnTextLanguage").GetComponentInChildren<UILabel>().text == Global.GetDisplayLanguage("Cht"),
                () => TapDialogButton(player, 1));
            Add("the change to confirm, cancelled", () => OpenDialog() != null && OpenDialog().GetTitleLabelStr() == Data.SystemText.Get("System_0040"),
                () => { Console.WriteLine("language: " + DialogText(OpenDialog())); TapDialogButton(player, 2); });
            Add("the language is kept", () => OpenDialog() == null, () => Console.WriteLine("language kept: " + Cute.Toolbox.SavedataManager.GetString("LANG_SETTING", SystemDefine._languagePref)));
            Add("my page", () => OpenDialog() == null && IsAt(UIManager.ViewScene.MyPage));

            // the contest quizzes: today's quiz answered (a class chosen), the server takes the answer,
            // the candidate chosen marked
            AnswerContestQuiz(player);
            Add("the answer taken", () => OpenDialog() != null && OpenDialog().GetTitleLabelStr() == Data.SystemText.Get("Nt_ContestQuizzes_019"),
                () => { Console.WriteLine("answered: " + DialogText(OpenDialog())); TapDialogButton(player, 1); });
            Add("the answer marked", () => OpenDialog() == null && Array.Exists(QuizRows<ContestQuizzesVoteItem>(Quizzes()), row => PrefabBuilder.Get<UITexture>(row, "_votedSign").gameObject.activeSelf),
                () =>
                {
                    Console.WriteLine("the quiz's answer: " + ContestQuizzesManager.GetInstance().contestQuizzesCurrentItemList[0].getVotePlayerName());
                    Back(player, UIManager.GetInstance()._Footer);
                });
            // the quiz of staked vote items: a candidate's vote asks how many, of the items held
            Add("the item quiz: go", () => QuizRows<ContestQuizzesVoteItem>(Quizzes()).Length == 0 && QuizRows<ContestQuizzesCurrentItem>(Quizzes()).Length > 1 && !UIManager.GetInstance().IsLocked(),
                () =>
                {
                    Console.WriteLine("the item quiz: " + QuizText(QuizRows<ContestQuizzesCurrentItem>(Quizzes())[1], "_lableTitle"));
                    player.Tap(QuizRows<ContestQuizzesCurrentItem>(Quizzes())[1], "_btnGo");
                });
            Add("stake items on the first class", () => QuizRows<ContestQuizzesVoteItem>(Quizzes()).Length > 0 && OpenDialog() == null && !UIManager.GetInstance().IsLocked(),
                () => player.Tap(QuizRows<ContestQuizzesVoteItem>(Quizzes())[0], "_btnVote"));
            ContestQuizzesVoteByItem stake = null;
            Add("the items to stake: cancel", () => OpenDialog() != null && (stake = OpenDialog().GetComponentInChildren<ContestQuizzesVoteByItem>()) != null,
                () =>
                {
                    Console.WriteLine("stake on " + QuizText(stake, "_labelPlayerName") + ": " + QuizText(stake, "_labelTradeProgress") + " of " + QuizText(stake, "_labelTradeNumTotalProgress")
                        + ", vote items held " + ContestQuizzesManager.GetInstance().getVoteItemNum() + "; the vote " + (OpenDialog().transform.Find("ButtonBase/Button1").GetComponent<UIButton>().isEnabled ? "open" : "greyed"));
                    TapDialogButton(player, 2);
                });
            Add(null, () => OpenDialog() == null && QuizRows<ContestQuizzesVoteItem>(Quizzes()).Length > 0, () => Back(player, UIManager.GetInstance()._Footer));
            Add("back from the quizzes", () => QuizRows<ContestQuizzesVoteItem>(Quizzes()).Length == 0 && QuizRows<ContestQuizzesCurrentItem>(Quizzes()).Length > 0 && !UIManager.GetInstance().IsLocked(),
                () => Back(player, UIManager.GetInstance()._Footer));
            Add("my page", () => OpenDialog() == null && IsAt(UIManager.ViewScene.MyPage));
            Add(null, () => true,
                () => { Footer footer = UIManager.GetInstance()._Footer; if (footer.CurrentIndex != (int)Footer.Kind.Other) { player.TapFooter(footer, Footer.Kind.Other); } });
            Add("the push is kept on", () => OtherButtons() != null && OtherButtons().gameObject.activeInHierarchy && PushLabel().text.Contains(Data.SystemText.Get("Nt_Setting_019")), () => Console.WriteLine("push again: " + PushLabel().text));
        }

        /// <summary>
        /// The transfer code's issue: its notice, then the password typed twice and the terms
        /// accepted; a password of lower case letters alone refused by the game, then one of
        /// letters of both cases and digits sent; the code issued, its confirmation with the
        /// player's id shown and closed.
        /// </summary>
        private void TransferPassword(Player player)
        {
            DialogBase notice = null;
            Add("the transfer code's notice: go on", () => (notice = OpenDialog()) != null && notice.GetTitleLabelStr() == Data.SystemText.Get("Account_0101") && notice.GetComponentInChildren<AccountBase>() == null,
                () => { Console.WriteLine("transfer code: " + DialogText(notice)); TapDialogButton(player, 1); });
            SendTransferPassword(player, "abcdefgh");
            Add("the password refused: OK", () => OpenDialog() != null && OpenDialog().GetComponentInChildren<AccountBase>() == null,
                () => { Console.WriteLine("password refused: " + DialogText(OpenDialog())); TapDialogButton(player, 1); });
            SendTransferPassword(player, "Abcd1234");
            NguiObjs confirm = null;
            Add("the transfer code issued: its confirmation", () => OpenDialog() != null && (confirm = Array.Find(OpenDialog().GetComponentsInChildren<NguiObjs>(), o => o.name.StartsWith("PasswordConfirm"))) != null,
                () =>
                {
                    Console.WriteLine("transfer code issued: " + string.Join("; ", Array.ConvertAll(confirm.labels, label => label.text)));
                    TapDialogButton(player, 1);
                });
        }

        /// <summary>The transfer password typed twice, the terms accepted, and sent.</summary>
        private void SendTransferPassword(Player player, string password)
        {
            Wizard.Dialog.DataLink.PasswordSetting setting = null;
            Add("type the password " + password + " twice, accept the terms and send", () => OpenDialog() != null && (setting = OpenDialog().GetComponentInChildren<Wizard.Dialog.DataLink.PasswordSetting>()) != null,
                () =>
                {
                    Type(setting._firstInput, password);
                    Type(setting._secondInput, password);
                    if (!setting._acceptToggle.GetValue())
                    {
                        player.Tap(setting._acceptToggle, "_toggle");
                    }
                    TapDialogButton(player, 1);
                });
        }

        /// <summary>The contest quizzes from the other page: today's free quiz, its candidates, the first one answered and confirmed.</summary>
        private void AnswerContestQuiz(Player player)
        {
            OtherButton(player, "_btnContestQuizzes", null);
            Add("today's quiz: go", () => IsAt(UIManager.ViewScene.ContestQuizzes) && Quizzes() != null && QuizRows<ContestQuizzesCurrentItem>(Quizzes()).Length > 0,
                () =>
                {
                    Console.WriteLine("contest quizzes: " + QuizText(QuizRows<ContestQuizzesCurrentItem>(Quizzes())[0], "_lableTitle") + "; to come: "
                        + QuizText(QuizRows<ContestQuizzesNextItem>(Quizzes())[0], "_lableTitle"));
                    player.Tap(QuizRows<ContestQuizzesCurrentItem>(Quizzes())[0], "_btnGo");
                });
            Add("answer with the first class", () => QuizRows<ContestQuizzesVoteItem>(Quizzes()).Length > 0 && OpenDialog() == null && !UIManager.GetInstance().IsLocked(),
                () =>
                {
                    Console.WriteLine("candidates: " + string.Join(", ", Array.ConvertAll(QuizRows<ContestQuizzesVoteItem>(Quizzes()), row => QuizText(row, "_lblPlayerName"))));
                    player.Tap(QuizRows<ContestQuizzesVoteItem>(Quizzes())[0], "_btnVote");
                });
            Add("the candidate: answer", () => OpenDialog() != null && OpenDialog().GetTitleLabelStr() == Data.SystemText.Get("Nt_ContestQuizzes_028"), () => TapDialogButton(player, 1));
            Add("the answer: confirm", () => OpenDialog() != null && OpenDialog().GetTitleLabelStr() == Data.SystemText.Get("Nt_ContestQuizzes_018"), () => TapDialogButton(player, 1));
        }

        /// <summary>The contest quizzes' screen shown, or null.</summary>
        private static ContestQuizzesUI Quizzes()
        {
            return UnityEngine.Object.FindObjectOfType<ContestQuizzesUI>();
        }

        /// <summary>The contest quizzes' rows of that kind shown (none without the screen).</summary>
        private static T[] QuizRows<T>(ContestQuizzesUI quizzes) where T : Component
        {
            return quizzes == null ? new T[0] : Array.FindAll(quizzes.GetComponentsInChildren<T>(), row => row.gameObject.activeInHierarchy);
        }

        private static string QuizText(Component row, string label)
        {
            return PrefabBuilder.Get<UILabel>(row, label).text;
        }

        private static UILabel PushLabel()
        {
            return PrefabBuilder.Get<UILabel>(OtherButtons(), "_pushLabel");
        }

        /// <summary>The name of the guide's first deck shown.</summary>
        private static string GuideDeckName(DeckIntroduction guide)
        {
            return PrefabBuilder.Get<UILabel>(GuideItems(guide)[0], "_deckName").text;
        }

        /// <summary>The other page's button, its dialog shown with its title (when one is given).</summary>
        private void OtherButton(Player player, string name, string titleKey)
        {
            Add(null, () => IsAt(UIManager.ViewScene.MyPage) && OpenDialog() == null,
                () => { Footer footer = UIManager.GetInstance()._Footer; if (footer.CurrentIndex != (int)Footer.Kind.Other) { player.TapFooter(footer, Footer.Kind.Other); } });
            Add("tap on " + name, () => OtherButtons() != null && OtherButtons().gameObject.activeInHierarchy && PrefabBuilder.Get<Component>(OtherButtons(), name).gameObject.activeInHierarchy,
                () => player.Tap(OtherButtons(), name));
            if (titleKey == null)
            {
                return;
            }
            Add(titleKey + " shows", () => OpenDialog() != null && OpenDialog().GetTitleLabelStr() == Data.SystemText.Get(titleKey));
        }

        /// <summary>The deck introduction's rows shown.</summary>
        private static DeckIntroductionItem[] GuideItems(DeckIntroduction guide)
        {
            return Array.FindAll(PrefabBuilder.Get<UIGrid>(guide, "_deckListGrid").GetComponentsInChildren<DeckIntroductionItem>(), item => item.gameObject.activeInHierarchy);
        }

        /// <summary>The dialog on top, once it waits for input.</summary>
        private static DialogBase OpenDialog()
        {
            DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
            return dialog != null && dialog.GetNowScene() == DialogBase.DialogScene.WAIT ? dialog : null;
        }

        /// <summary>The dialog's button (1 is the first), or its close button where it shows no buttons.</summary>
        private static void TapDialogButton(Player player, int button)
        {
            Transform target = OpenDialog().transform.Find("ButtonBase/Button" + button);
            player.Tap(target.gameObject.activeInHierarchy ? target : OpenDialog().transform.Find("CloseButton"));
        }

        private static string DialogText(DialogBase dialog)
        {
            return dialog.transform.Find("ScrollView/DetailMsg").GetComponent<UILabel>().text;
        }
    }
}
