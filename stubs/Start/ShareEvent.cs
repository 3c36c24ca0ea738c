// The start's way through the share event page: the channel's share buttons open (a server
// stand-in setting), my page's channel banner opens the page with its event; a reward the shares
// of all players have reached is claimed; the profile's share button and a contest quiz's answer
// hand a share to the share SDK as far as the game's own code goes; the page again.
using System;
using System.Linq;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The shares the server stand-in's event counts of players elsewhere: its first two levels reached.</summary>
        private const long SHARE_EVENT_SHARES = 25;

        /// <summary>
        /// From my page: the share event's banner; its page, with its period, what taking part
        /// asks, the shares made and each level's reward; the info button's dialog; the reward of
        /// the lowest level that may be claimed, its dialog's OK, the level taken; closed. The
        /// profile's share button, its channels' dialog, the first channel: the share's result
        /// told; back. A contest quiz answered and its answer shared so. The page again, the level
        /// still taken; closed, back to my page.
        /// </summary>
        private void ShareEventPage(Player player)
        {
            GameServer.Apis.ShareOpen = true;
            GameServer.Apis.ShareEventShares = SHARE_EVENT_SHARES;
            NtShareEventPage page = null;
            OpenShareEventPage(player, shown =>
            {
                page = shown;
                TellShareEventPage(page);
                Console.WriteLine("tap on the info button");
                player.Tap(page, "_infoButton");
            });
            DialogBase info = null;
            Add(null, () => (info = DialogTitled("NtShareEvent_007")) != null, () =>
            {
                Console.WriteLine("dialog \"NtShareEvent_007\": " + info.GetComponentsInChildren<UILabel>().First(l => l.name == "NtDetailMsg").text + "; close");
                player.Tap(info.transform.Find("ButtonBase/Button1"));
            });
            Transform claim = null;
            int level = 0;
            Add(null, () => UIManager.GetInstance().NowOpenDialog == null && (claim = ClaimableReward(page)) != null, () =>
            {
                NtShareEventReward reward = Wizard.Data.NtShareEventInfo.data.rewardList[int.Parse(claim.name)];
                level = reward.level_id;
                Console.WriteLine("tap on the reward of level " + level + " (" + reward.progress + " shares): " + RowText(claim, "txtShareTimes"));
                player.Tap(claim.Find("img"));
            });
            DialogBase confirm = null;
            Add(null, () => (confirm = DialogTitled("NtShareEvent_011")) != null, () =>
            {
                Console.WriteLine("dialog \"NtShareEvent_011\": " + string.Join(", ", confirm.GetComponentsInChildren<NguiObjs>().Where(row => row.gameObject.activeInHierarchy)
                    .Select(row => row.labels[0].text + " " + row.labels[1].text)) + "; OK");
                player.Tap(confirm.transform.Find("ButtonBase/Button1"));
            });
            Add(null, () => !Cute.Toolbox.NetworkManager.isConnect && UIManager.GetInstance().NowOpenDialog == null
                && Wizard.Data.NtShareEventInfo.data.rewardList.Any(r => r.level_id == level && r.has_got), () =>
            {
                NtShareEventReward taken = Wizard.Data.NtShareEventInfo.data.rewardList.First(r => r.level_id == level);
                Console.WriteLine("level " + level + " taken: " + (UserGoods.Type)taken.reward_type + " " + taken.RewardUserGoodsId + " owned " + Wizard.Data.Load.data._acquiredSleeveList.Contains((int)taken.RewardUserGoodsId));
                TellShareEventPage(page);
                player.Tap(page, "_closeButton");
            });
            ShareFromProfile(player);
            ShareContestQuiz(player);
            OpenShareEventPage(player, shown =>
            {
                TellShareEventPage(shown);
                player.Tap(shown, "_closeButton");
            });
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null);
        }

        /// <summary>From my page's home: the share event's channel banner, its page once its rewards are laid out.</summary>
        private void OpenShareEventPage(Player player, Action<NtShareEventPage> shown)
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
            Add("tap on the share event's banner", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null && (banner = ChannelBannerOf("ntshare_event")) != null,
                () => player.Tap(banner.transform));
            NtShareEventPage page = null;
            Add(null, () => IsAt(UIManager.ViewScene.NtShareEventPage) && (page = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.NtShareEventPage) as NtShareEventPage) != null
                && RewardRows(page).Length > 0, () => shown(page));
        }

        /// <summary>The page's event told: its period, condition, shares, whether the player takes part, each reward's row.</summary>
        private static void TellShareEventPage(NtShareEventPage page)
        {
            NtShareEventInfoDetail data = Wizard.Data.NtShareEventInfo.data;
            Console.WriteLine("  " + Text(page, "_infoText1") + "; " + Text(page, "_infoTextTime") + "; " + Text(page, "_infoTextCondition") + "; " + Text(page, "_infoTextShareTimes")
                + "; the player's shares " + data.my_share_time + ", " + PrefabBuilder.Get<UISprite>(page, "_infoSpriteFinish").spriteName
                + "; the character says " + Text(page, "_chatText"));
            foreach (Transform row in RewardRows(page))
            {
                NtShareEventReward reward = data.rewardList[int.Parse(row.name)];
                Console.WriteLine("    level " + reward.level_id + ": " + RowText(row, "txtShareTimes") + ", " + (UserGoods.Type)reward.reward_type + " " + reward.RewardUserGoodsId
                    + (row.Find("txtGet").gameObject.activeSelf ? " (taken)" : row.Find("selectEffect") != null ? " (to claim)" : ""));
            }
        }

        /// <summary>The reward rows the page shows.</summary>
        private static Transform[] RewardRows(NtShareEventPage page)
        {
            return page.GridReward.transform.Cast<Transform>().Where(row => row.gameObject.activeSelf).ToArray();
        }

        /// <summary>The row of the lowest level that may be claimed (marked by the claim effect), or null.</summary>
        private static Transform ClaimableReward(NtShareEventPage page)
        {
            return RewardRows(page).Where(row => row.Find("selectEffect") != null).OrderBy(row => Wizard.Data.NtShareEventInfo.data.rewardList[int.Parse(row.name)].progress).FirstOrDefault();
        }

        private static string RowText(Transform row, string label)
        {
            return row.Find(label).GetComponent<UILabel>().text;
        }

        /// <summary>
        /// The profile's share button (shown while the channel's sharing is open), the channels'
        /// dialog, its first channel: the game hands the share on, and tells its result; closed,
        /// back to my page.
        /// </summary>
        private void ShareFromProfile(Player player)
        {
            OpenScreen(player, Footer.Kind.Other, OtherButtons, "_btnProfile", UIManager.ViewScene.Profile, false);
            Wizard.UI.Profile.NtProfileUI profile = null;
            Add("tap on the profile's share button", () => IsAt(UIManager.ViewScene.Profile) && (profile = UnityEngine.Object.FindObjectOfType<Wizard.UI.Profile.NtProfileUI>()) != null
                && profile.BtnShare.activeInHierarchy, () => player.Tap(profile.BtnShare.transform));
            ShareOnFirstChannel(player);
            // the footer's home, so that my page opens on its home (its banners are laid out as it opens)
            Add(null, () => IsAt(UIManager.ViewScene.Profile) && UIManager.GetInstance().NowOpenDialog == null, () => player.TapFooter(UIManager.GetInstance()._Footer, Footer.Kind.Home));
        }

        /// <summary>The share's channels' dialog, its first channel: the game hands the share on, and tells its result; closed.</summary>
        private void ShareOnFirstChannel(Player player)
        {
            Zenvalor.NtRankingShareDialog channels = null;
            Add(null, () => DialogTitled("NtShare_001") != null && (channels = DialogTitled("NtShare_001").GetComponentInChildren<Zenvalor.NtRankingShareDialog>()) != null, () =>
            {
                UIButton first = channels.GetComponentsInChildren<UIButton>().First(b => b.gameObject.activeInHierarchy);
                Console.WriteLine("the share's channels: " + string.Join(", ", channels.GetComponentsInChildren<UIButton>().Where(b => b.gameObject.activeInHierarchy).Select(b => b.name))
                    + "; tap on " + first.name);
                player.Tap(first);
            });
            DialogBase result = null;
            Add(null, () => (result = DialogTitled("NtShare_203")) != null && !NgShareMgr.getInstance().isShareing, () =>
            {
                Console.WriteLine("the share's result: \"" + result.GetTitleLabelStr() + "\" " + result.transform.Find("ScrollView/DetailMsg").GetComponent<UILabel>().text + "; close");
                player.Tap(result.transform.Find("ButtonBase/Button1"));
            });
        }

        /// <summary>
        /// The contest quizzes from the other page: today's quiz answered, the answer's share button,
        /// its channels, the first one: the share's picture made (the quiz and the player's answer)
        /// and the share's result told; back to my page.
        /// </summary>
        private void ShareContestQuiz(Player player)
        {
            AnswerContestQuiz(player);
            Add("the answer taken: tap on its share", () => OpenDialog() != null && OpenDialog().GetTitleLabelStr() == Data.SystemText.Get("Nt_ContestQuizzes_019"),
                () => { Console.WriteLine("answered: " + DialogText(OpenDialog())); TapDialogButton(player, 1); });
            ShareOnFirstChannel(player);
            Add("the share's picture", () => OpenDialog() == null && SharePicture() != null, () =>
            {
                ContestQuizzesShareUI picture = SharePicture();
                Console.WriteLine("the share's picture: " + Text(picture, "_titleName") + ", " + Text(picture, "_playerName"));
            });
            Add(null, () => OpenDialog() == null && QuizRows<ContestQuizzesVoteItem>(Quizzes()).Length > 0 && !UIManager.GetInstance().IsLocked(), () => Back(player, UIManager.GetInstance()._Footer));
            Add("back from the quizzes", () => QuizRows<ContestQuizzesVoteItem>(Quizzes()).Length == 0 && QuizRows<ContestQuizzesCurrentItem>(Quizzes()).Length > 0 && !UIManager.GetInstance().IsLocked(),
                () => Back(player, UIManager.GetInstance()._Footer));
            Add("my page", () => OpenDialog() == null && IsAt(UIManager.ViewScene.MyPage));
        }

        /// <summary>The contest quiz's share picture (made off the screen, inactive), once its texts are set; null before.</summary>
        private static ContestQuizzesShareUI SharePicture()
        {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects().Select(root => root.GetComponent<ContestQuizzesShareUI>())
                .FirstOrDefault(picture => picture != null && Text(picture, "_titleName") != "");
        }
    }
}
