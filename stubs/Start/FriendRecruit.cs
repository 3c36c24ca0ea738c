// The start's ways to the friend recruit page: my page's banner opens it; the player's side (new
// or old), the rewards shown, the players to recruit and the relations made are told; closed. The
// pair's way: two clients become friends, the new player asks the old one to recruit it, the old
// one accepts, and both pages show the relation.
using System;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.UIFriend;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>From my page: the friend recruit's banner; its page and its lists; closed, back to my page.</summary>
        private void FriendRecruit(Player player)
        {
            Add(null, () => IsAt(UIManager.ViewScene.MyPage), () =>
            {
                Footer footer = UIManager.GetInstance()._Footer;
                if (footer.CurrentIndex != (int)Footer.Kind.Home)
                {
                    player.TapFooter(footer, Footer.Kind.Home);
                }
            });
            GameObject banner = null;
            Add("tap on the friend recruit's banner", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null
                && (banner = MyPageBannerOf("nt_friendrecruit_activity")) != null, () => player.Tap(banner.transform));
            NtFriendRecruitActivity page = null;
            Add("the friend recruit page shows: close", () => IsAt(UIManager.ViewScene.NtFriendRecruitActivity) && !Cute.Toolbox.NetworkManager.isConnect
                && (page = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.NtFriendRecruitActivity) as NtFriendRecruitActivity) != null
                && Wizard.Data.NtFriendRecruitActivityInfo.SelfType != -1, () =>
            {
                NtFriendRecruitActivityInfo info = Wizard.Data.NtFriendRecruitActivityInfo;
                Console.WriteLine("  " + Text(page, "_activityTimeLabel") + "; " + Text(page, "_popText") + "; the player's type " + info.SelfType
                    + ", recruited " + info.InviteNum + "/" + info.MaxInviteNum + "; rewards shown " + info.RewardPreviewList.Count
                    + ", missions " + info.MissionInfoList.Count + ", relations " + info.SurePlayerDataInfoListForActiver.Count + ", friends to recruit " + info.RecruitFriendList.Count
                    + "; the gift " + info.recruitGiftData.Cost + " crystals, bought " + info.recruitGiftData.PurchaseCount + "/" + info.recruitGiftData.PurchaseLimit);
                player.Tap(PrefabBuilder.Get<GameObject>(page, "_closeBt").transform);
            });
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null);
        }

        /// <summary>The recruiter's viewer id, as the first client of friend-recruit-pair prints it for the second.</summary>
        private const string RECRUITER_ID = "RECRUITER_ID";

        private const float RECRUIT_SERVE_SECONDS = 30f;

        /// <summary>
        /// Two clients of one server. The first (no RECRUITER_ID), counted an old player by the
        /// server stand-in's setting, prints its id; it accepts the friend request that comes,
        /// then opens its recruit page's requests until the new player's request shows and
        /// accepts it, sees it recruited and claims the mission done. The second, a new player given
        /// the id, asks the first to be friends, then enters the id on its recruit page's new
        /// player half (again while the other has not yet accepted the friend request), and opens
        /// the page until the first is shown as its recruiter. Both end on my page.
        /// </summary>
        private void FriendRecruitPair(Player player)
        {
            string recruiter = Environment.GetEnvironmentVariable(RECRUITER_ID);
            if (recruiter == null)
            {
                Add(null, () => IsAt(UIManager.ViewScene.MyPage), () =>
                {
                    GameServer.Apis.RecruitOldPlayer = PlayerStaticData.UserViewerID;
                    Console.WriteLine("recruiter id: " + PlayerStaticData.UserViewerID);
                });
                AcceptFriendRequest(player);
                AcceptRecruitRequest(player);
                // the server in this client is kept a while for the new player to see the relation
                float doneAt = 0f;
                Add(null, () => IsAt(UIManager.ViewScene.MyPage), () => doneAt = Time.time);
                Add("kept " + RECRUIT_SERVE_SECONDS + " s for the new player", () => Time.time - doneAt > RECRUIT_SERVE_SECONDS);
            }
            else
            {
                AskFriend(player, recruiter);
                AskRecruiter(player, recruiter);
            }
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null);
        }

        /// <summary>The friends' page, the requests received; a request's accept once it comes (else back to my page and again).</summary>
        private void AcceptFriendRequest(Player player)
        {
            int again = m_Steps.Count;
            OpenScreen(player, Footer.Kind.Other, OtherButtons, "_btnFriend", UIManager.ViewScene.Friend, false);
            Friend friend = null;
            float shownAt = 0f;
            Add("tap on the requests received", () => (friend = UIManager.GetInstance().GetUiBaseOfCurrentScene() as Friend) != null, () =>
            {
                shownAt = Time.time;
                player.Tap(FriendCategory(friend, Friend.CATEGORY.APPLY_RECEIVED).transform);
            });
            FriendData row = null;
            Add(null, () => (row = FriendRequestRow(friend)) != null || Time.time - shownAt > 3f, () =>
            {
                if (row == null)
                {
                    Console.WriteLine("no friend request yet: back to my page, and again");
                    Back(player, UIManager.GetInstance()._Footer);
                    m_Next = again;
                    return;
                }
                Console.WriteLine("the friend request of " + PrefabBuilder.Get<UILabel>(row, "FriendName").text + ": accept");
                player.Tap(PrefabBuilder.Get<UIButton>(row, "RightButton"));
            });
            AnswerDialog(player, "OtherFriend_0005", 1);
            AnswerDialog(player, "Dia_Friend_002_Title", 1);
            Add(null, () => IsAt(UIManager.ViewScene.Friend) && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
        }

        /// <summary>The first received request's row the friends' list shows, with its accept button.</summary>
        private static FriendData FriendRequestRow(Friend friend)
        {
            return friend.GetComponentsInChildren<FriendData>().FirstOrDefault(row => row.gameObject.activeInHierarchy
                && PrefabBuilder.Get<UILabel>(row, "FriendName").text != "" && PrefabBuilder.Get<UIButton>(row, "RightButton").gameObject.activeInHierarchy);
        }

        /// <summary>From my page's home: the friend recruit page, once it shows with its data.</summary>
        private void OpenRecruitPage(Player player, Action<NtFriendRecruitActivity> shown)
        {
            Add(null, () => IsAt(UIManager.ViewScene.MyPage), () =>
            {
                Footer footer = UIManager.GetInstance()._Footer;
                if (footer.CurrentIndex != (int)Footer.Kind.Home)
                {
                    player.TapFooter(footer, Footer.Kind.Home);
                }
            });
            GameObject banner = null;
            Add("tap on the friend recruit's banner", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null
                && (banner = MyPageBannerOf("nt_friendrecruit_activity")) != null, () =>
                {
                    // the gift's data comes last of the page's data: a page shown anew is known by it
                    Wizard.Data.NtFriendRecruitActivityInfo.recruitGiftData = null;
                    player.Tap(banner.transform);
                });
            NtFriendRecruitActivity page = null;
            Add(null, () => IsAt(UIManager.ViewScene.NtFriendRecruitActivity) && !Cute.Toolbox.NetworkManager.isConnect
                && (page = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.NtFriendRecruitActivity) as NtFriendRecruitActivity) != null
                && Wizard.Data.NtFriendRecruitActivityInfo.SelfType != -1 && Wizard.Data.NtFriendRecruitActivityInfo.recruitGiftData != null, () => shown(page));
        }

        /// <summary>The page's state told: the type, recruited count, relations and missions.</summary>
        private static void TellRecruitPage(NtFriendRecruitActivity page)
        {
            NtFriendRecruitActivityInfo info = Wizard.Data.NtFriendRecruitActivityInfo;
            Console.WriteLine("  " + Text(page, "_popText") + "; the player's type " + info.SelfType + ", recruited " + info.InviteNum + "/" + info.MaxInviteNum
                + "; relations: " + string.Join(", ", info.SurePlayerDataInfoListForActiver.Select(p => p.Name + " (" + p.ViewerId + (p.IsSure ? ", recruited)" : ", asking)")))
                + "; missions: " + string.Join(", ", info.MissionInfoList.Select(m => m.Name + " " + m.FinishProcess + "/" + m.NeedProcess + " status " + m.Status)));
        }

        /// <summary>
        /// The old player's recruit page, its requests' tab, again until the new player's request
        /// shows; accepted; the page shows it recruited and the mission to be claimed; closed.
        /// </summary>
        private void AcceptRecruitRequest(Player player)
        {
            Func<NtFriendRecruitActivity> shown = AnswerRecruitRequest(player, "AcceptBt", "accept");
            AnswerDialog(player, "Nt_FriendRecruit_0017", 1);
            Add(null, () => Wizard.Data.NtFriendRecruitActivityInfo.InviteNum == 1 && !Cute.Toolbox.NetworkManager.isConnect && UIManager.GetInstance().NowOpenDialog == null, () =>
            {
                TellRecruitPage(shown());
                Console.WriteLine("tap on the missions' tab");
                player.Tap(PrefabBuilder.Get<UIToggle>(PrefabBuilder.Get<NtFriendRecruitActivityContentUI>(shown(), "_activityContent"), "_missionTg").transform);
            });
            NtFriendRecruitMissionContentUI missions = null;
            Add("tap on claiming every mission done", () => (missions = PrefabBuilder.Get<NtFriendRecruitMissionContentUI>(shown(), "_missionContent")).gameObject.activeInHierarchy,
                () => player.Tap(PrefabBuilder.Get<GameObject>(missions, "_oneKeyBt").transform));
            // the rewards' dialog (Mail_0021) the player closes as it comes
            Add(null, () => Wizard.Data.NtFriendRecruitActivityInfo.MissionInfoList.First().Status == 2 && UIManager.GetInstance().NowOpenDialog == null && !Cute.Toolbox.NetworkManager.isConnect, () =>
            {
                Console.WriteLine("claimed; crystals " + PlayerStaticData.UserCrystalCount);
                TellRecruitPage(shown());
                player.Tap(PrefabBuilder.Get<GameObject>(shown(), "_closeBt").transform);
            });
        }

        /// <summary>
        /// The old player's recruit page, its requests' tab, again until a new player's request
        /// shows; the request's button (accept or refuse) tapped; the page as it is shown.
        /// </summary>
        private Func<NtFriendRecruitActivity> AnswerRecruitRequest(Player player, string button, string answer)
        {
            int again = m_Steps.Count;
            NtFriendRecruitActivity page = null;
            OpenRecruitPage(player, shown =>
            {
                page = shown;
                TellRecruitPage(page);
                Console.WriteLine("tap on the requests' tab");
                player.Tap(PrefabBuilder.Get<UIToggle>(PrefabBuilder.Get<NtFriendRecruitActivityContentUI>(page, "_activityContent"), "_sureTg").transform);
            });
            NtFriendRecruitPlayerItem row = null;
            Add(null, () => UIManager.GetInstance().NowOpenDialog == null, () =>
            {
                row = PrefabBuilder.Get<UITable>(PrefabBuilder.Get<NtFriendRecruitActivityContentUI>(page, "_activityContent"), "_sureWrapContent")
                    .GetComponentsInChildren<NtFriendRecruitPlayerItem>().FirstOrDefault(item => PrefabBuilder.Get<GameObject>(item, button).activeInHierarchy);
                if (row == null)
                {
                    Console.WriteLine("no recruit request yet: close, and again");
                    player.Tap(PrefabBuilder.Get<GameObject>(page, "_closeBt").transform);
                    m_Next = again;
                    return;
                }
                Console.WriteLine("the recruit request of " + Text(row, "FriendName") + ": " + answer);
                player.Tap(PrefabBuilder.Get<GameObject>(row, button).transform);
            });
            return () => page;
        }

        /// <summary>The friends' page: the recruiter found by its id and asked to be friends; back.</summary>
        private void AskFriend(Player player, string recruiter)
        {
            OpenScreen(player, Footer.Kind.Other, OtherButtons, "_btnFriend", UIManager.ViewScene.Friend, false);
            Friend friend = null;
            Add("tap on the id search", () => (friend = UIManager.GetInstance().GetUiBaseOfCurrentScene() as Friend) != null,
                () => player.Tap(FriendCategory(friend, Friend.CATEGORY.SEARCH).transform));
            UIInput input = null;
            Add("type the recruiter's id " + recruiter, () => (input = PrefabBuilder.Get<UIInput>(friend, "UIInputObject")).gameObject.activeInHierarchy,
                () => Type(input, recruiter));
            Add("tap on the search", () => PrefabBuilder.Get<UIButton>(friend, "PlayerSearchButton").isEnabled,
                () => player.Tap(friend, "PlayerSearchButton"));
            AnswerDialog(player, "OtherFriend_0031", 1);
            AnswerDialog(player, "Dia_Friend_011_Title", 1);
            Add(null, () => IsAt(UIManager.ViewScene.Friend) && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
        }

        /// <summary>
        /// The new player's recruit page: the recruiter's id typed on its half and submitted, the
        /// player found confirmed; refused while the two are not friends yet (closed, and again);
        /// then the page opened again until the recruiter has accepted; closed.
        /// </summary>
        private void AskRecruiter(Player player, string recruiter)
        {
            SendRecruitRequest(player, recruiter);
            int wait = m_Steps.Count;
            OpenRecruitPage(player, page =>
            {
                TellRecruitPage(page);
                NtFriendRecruitActivityInfo.FRPlayerInfo sure = Wizard.Data.NtFriendRecruitActivityInfo.SurePlayerDataForNewer;
                if (sure == null)
                {
                    Console.WriteLine("not recruited yet: close, and again");
                    m_Next = wait;
                }
                else
                {
                    Console.WriteLine("recruited by " + sure.Name + " (" + sure.ViewerId + "); its row shows " + Text(PrefabBuilder.Get<NtFriendRecruitPlayerItem>(PrefabBuilder.Get<NtFriendRecruitNewContentUI>(page, "_newContent"), "_surePlayerItem"), "FriendName"));
                    Console.WriteLine("tap on the gift");
                    player.Tap(PrefabBuilder.Get<GameObject>(PrefabBuilder.Get<NtFriendRecruitActivityContentUI>(page, "_activityContent"), "_giftBtn").transform);
                    return;
                }
                player.Tap(PrefabBuilder.Get<GameObject>(page, "_closeBt").transform);
            });
            // the gift's dialog: without the crystals its purchase is greyed and does nothing; closed
            DialogSelectBuyRecruitGift gift = null;
            Add(null, () => DialogTitled("Nt_recall_dec_002") != null && (gift = DialogTitled("Nt_recall_dec_002").GetComponentInChildren<DialogSelectBuyRecruitGift>()) != null, () =>
            {
                GameObject purchase = PrefabBuilder.Get<GameObject>(gift, "_purchaseBtn");
                Console.WriteLine("the gift's dialog: crystals " + Text(gift, "_haveNum") + ", its price " + Text(gift, "_costNum") + ", rewards "
                    + string.Join(", ", PrefabBuilder.Get<UIGrid>(gift, "_scrollView").GetComponentsInChildren<NguiObjs>().Select(row => row.labels[0].text + " " + row.labels[1].text))
                    + "; the purchase " + (UIEventListener.Get(purchase).onClick == null ? "refused (greyed)" : "offered") + ": tap on it, then close");
                player.Tap(purchase.transform);
                player.Tap(DialogTitled("Nt_recall_dec_002").transform.Find("CloseButton"));
            });
            Add(null, () => UIManager.GetInstance().NowOpenDialog == null && IsAt(UIManager.ViewScene.NtFriendRecruitActivity),
                () => player.Tap(PrefabBuilder.Get<GameObject>(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.NtFriendRecruitActivity), "_closeBt").transform));
        }

        /// <summary>
        /// The new player's recruit page: the recruiter's id typed on its half and submitted, the
        /// player found confirmed; refused while the two are not friends yet (closed, and again
        /// from my page) until the request is sent; closed.
        /// </summary>
        private void SendRecruitRequest(Player player, string recruiter)
        {
            int again = m_Steps.Count;
            NtFriendRecruitNewContentUI half = null;
            OpenRecruitPage(player, page =>
            {
                TellRecruitPage(page);
                half = PrefabBuilder.Get<NtFriendRecruitNewContentUI>(page, "_newContent");
                Console.WriteLine("type the recruiter's id " + recruiter);
                Type(PrefabBuilder.Get<UIInput>(half, "_submitCodeInput"), recruiter);
            });
            Add("tap on submit", () => half.gameObject.activeInHierarchy && PrefabBuilder.Get<GameObject>(half, "_submitContent").activeInHierarchy,
                () => player.Tap(PrefabBuilder.Get<GameObject>(half, "_submitBt").transform));
            DialogBase confirm = null;
            Add("dialog \"Nt_FriendRecruit_0009\": button 1", () => (confirm = DialogTitled("Nt_FriendRecruit_0009")) != null,
                () => player.Tap(confirm.transform.Find("ButtonBase/Button1")));
            DialogBase answer = null;
            bool sent = false;
            Add(null, () => (answer = UIManager.GetInstance().NowOpenDialog) != null && answer != confirm && answer.GetNowScene() == DialogBase.DialogScene.WAIT, () =>
            {
                sent = answer.GetTitleLabelStr() == "Nt_FriendRecruit_0012";
                Console.WriteLine("dialog \"" + answer.GetTitleLabelStr() + "\": " + (sent ? "the request is sent" : "refused (not friends yet): close, and again"));
                player.Tap(answer.transform.Find("ButtonBase/Button1"));
            });
            Add(null, () => UIManager.GetInstance().NowOpenDialog == null && IsAt(UIManager.ViewScene.NtFriendRecruitActivity),
                () => player.Tap(PrefabBuilder.Get<GameObject>(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.NtFriendRecruitActivity), "_closeBt").transform));
            Add(null, () => IsAt(UIManager.ViewScene.MyPage), () =>
            {
                if (!sent)
                {
                    m_Next = again;
                }
            });

        }
    }
}
