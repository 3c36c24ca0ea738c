// The start's two-client way of friend recruit's other answers: the old player refuses the new
// player's request to be recruited, then invites it from its list of friends to recruit; the new
// player sees its request gone and nobody recruiting it.
using System;
using System.Linq;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// Two clients of one server. The first (no RECRUITER_ID), counted an old player by the
        /// server stand-in's setting, prints its id; it accepts the friend request that comes,
        /// opens its recruit page's requests until the new player's request shows and refuses
        /// it (recruited still 0); then its invite tab, whose list offers the new player, a
        /// friend still a beginner: invited, the row marked sent. The second, a new player given
        /// the id, asks the first to be friends and to recruit it, then opens its page until the
        /// request is gone, not recruited. Both end on my page.
        /// </summary>
        private void FriendRecruitRefuse(Player player)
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
                RefuseRecruitRequest(player);
                InviteFromList(player);
                float doneAt = 0f;
                Add(null, () => IsAt(UIManager.ViewScene.MyPage), () => doneAt = Time.time);
                Add("kept " + RECRUIT_SERVE_SECONDS + " s for the new player", () => Time.time - doneAt > RECRUIT_SERVE_SECONDS);
            }
            else
            {
                AskFriend(player, recruiter);
                SendRecruitRequest(player, recruiter);
                int wait = m_Steps.Count;
                OpenRecruitPage(player, page =>
                {
                    TellRecruitPage(page);
                    NtFriendRecruitActivityInfo info = Wizard.Data.NtFriendRecruitActivityInfo;
                    if (info.SurePlayerDataInfoListForActiver.Any(p => p.ViewerId.ToString() == recruiter))
                    {
                        Console.WriteLine("the request still waits: close, and again");
                        m_Next = wait;
                    }
                    else
                    {
                        Console.WriteLine("the request is gone: " + (info.SurePlayerDataForNewer == null ? "not recruited" : "recruited by " + info.SurePlayerDataForNewer.ViewerId) + "; close");
                    }
                    player.Tap(PrefabBuilder.Get<GameObject>(page, "_closeBt").transform);
                });
            }
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null);
        }

        /// <summary>
        /// The old player's recruit page, its requests' tab, again until the new player's request
        /// shows; refused through its confirmation; the page shows the request gone, nobody
        /// recruited.
        /// </summary>
        private void RefuseRecruitRequest(Player player)
        {
            Func<NtFriendRecruitActivity> shown = AnswerRecruitRequest(player, "RefuseBt", "refuse");
            AnswerDialog(player, "Nt_FriendRecruit_0022", 1);
            Add(null, () => !Cute.Toolbox.NetworkManager.isConnect && UIManager.GetInstance().NowOpenDialog == null
                && Wizard.Data.NtFriendRecruitActivityInfo.SurePlayerDataInfoListForActiver.Count == 0, () =>
            {
                Console.WriteLine("refused; the requests' rows shown: " + PrefabBuilder.Get<UITable>(PrefabBuilder.Get<NtFriendRecruitActivityContentUI>(shown(), "_activityContent"), "_sureWrapContent")
                    .GetComponentsInChildren<NtFriendRecruitPlayerItem>().Count(item => item.gameObject.activeInHierarchy));
                TellRecruitPage(shown());
                player.Tap(PrefabBuilder.Get<GameObject>(shown(), "_closeBt").transform);
            });
        }

        /// <summary>
        /// The old player's recruit page, its invite tab's friends to recruit: the first one's
        /// invite button, confirmed; the invitation told sent and the row marked; closed.
        /// </summary>
        private void InviteFromList(Player player)
        {
            NtFriendRecruitActivityContentUI content = null;
            OpenRecruitPage(player, page =>
            {
                TellRecruitPage(page);
                content = PrefabBuilder.Get<NtFriendRecruitActivityContentUI>(page, "_activityContent");
            });
            NtFriendRecruitItem row = null;
            Add(null, () => (row = InviteRows(content).FirstOrDefault(item => PrefabBuilder.Get<GameObject>(item, "recruitBtn").activeInHierarchy)) != null, () =>
            {
                Console.WriteLine("the friends to recruit: " + string.Join(", ", InviteRows(content).Select(item => Text(item, "friendName"))) + "; tap on " + Text(row, "friendName") + "'s invite");
                player.Tap(PrefabBuilder.Get<GameObject>(row, "recruitBtn").transform);
            });
            ConfirmAndAnswer(player, "Nt_FriendRecruit_0009", "Nt_FriendRecruit_0012");
            Add(null, () => !Cute.Toolbox.NetworkManager.isConnect && UIManager.GetInstance().NowOpenDialog == null
                && (row = InviteRows(content).FirstOrDefault()) != null && PrefabBuilder.Get<UILabel>(row, "SendText").gameObject.activeInHierarchy, () =>
            {
                Console.WriteLine("invited: " + Text(row, "friendName") + " marked sent, its invite button " + (PrefabBuilder.Get<GameObject>(row, "recruitBtn").activeSelf ? "shown" : "hidden") + "; close");
                player.Tap(PrefabBuilder.Get<GameObject>(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.NtFriendRecruitActivity), "_closeBt").transform);
            });
        }

        /// <summary>The rows of the invite tab's friends to recruit that show.</summary>
        private static NtFriendRecruitItem[] InviteRows(NtFriendRecruitActivityContentUI content)
        {
            return PrefabBuilder.Get<UIGrid>(content, "_inviteGrid").GetComponentsInChildren<NtFriendRecruitItem>().Where(item => item.gameObject.activeInHierarchy).ToArray();
        }

        /// <summary>The confirmation (first) and then the answer (second, its text told) of a request, each by its button 1.</summary>
        private void ConfirmAndAnswer(Player player, string confirmation, string answer)
        {
            AnswerDialog(player, confirmation, 1);
            Add(null, () => DialogTitled(answer) != null, () =>
            {
                Console.WriteLine("dialog \"" + answer + "\": " + DialogTitled(answer).transform.Find("ScrollView/DetailMsg").GetComponent<UILabel>().text + "; button 1");
                player.Tap(DialogTitled(answer).transform.Find("ButtonBase/Button1"));
            });
        }
    }
}
