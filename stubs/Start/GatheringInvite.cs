// The start's way to a gathering's invites: two clients of one server become friends, the owner
// invites the friend from the gathering's invite category, the friend rejects the first invite
// and joins from the second; both see the member list, then the member drops out and the owner
// ends the gathering.
using System;
using UnityEngine;
using Wizard;
using Wizard.UIFriend;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// Two clients of one server. The owner (no GATHERING_ID) creates a gathering and prints
        /// its id, accepts the friend request that comes, goes back to its gathering and invites
        /// the friend from the invite category's friend list; it opens the category until the
        /// invites sent are none (rejected), invites again and waits for the member. The friend,
        /// given the id, searches the gathering to learn its owner (closing the confirmation),
        /// asks the owner to be friends, opens the entry view's invites until one shows (its
        /// mark told), rejects it, then joins from the next one. Both see the two of them in
        /// the member list; the member drops out, the owner ends the gathering; my page.
        /// </summary>
        private void GatheringInviteRun(Player player)
        {
            string gatheringId = Environment.GetEnvironmentVariable("GATHERING_ID");
            if (string.IsNullOrEmpty(gatheringId))
            {
                GatheringPanel(player, "_gatheringCreateButton");
                GatheringCreate(player);
                Add(null, () => JoinedGathering() != null && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
                Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null);
                AcceptFriendRequest(player);
                GatheringAgain(player);
                GatheringInviteFriend(player);
                GatheringSentInvites(player, count => count == 0, "the invite rejected");
                GatheringInviteFriend(player);
                GatheringMembers(player, count => count == 2, "both in the gathering");
                GatheringMembers(player, count => count == 1, "the member left");
                GatheringEnd(player);
            }
            else
            {
                string owner = null;
                GatheringPanel(player, "_gatheringEntryButton");
                GatheringOwnerOf(player, gatheringId, id => owner = id);
                AskFriendOf(player, () => owner);
                GatheringPanel(player, "_gatheringEntryButton");
                GatheringReceivedInvite(player, false);
                GatheringReceivedInvite(player, true);
                GatheringInfo info = null;
                Add("the gathering shows", () => (info = JoinedGathering()) != null,
                    () => Console.WriteLine("in the gathering " + info.Id + "; " + info.Role + ", " + info.State));
                GatheringMembers(player, count => count == 2, "both in the gathering");
                GatheringDropOut(player);
            }
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && GatheringScreen() == null,
                () => Console.WriteLine("my page; in a gathering: " + (Wizard.Data.MyPage.data.GatheringMyPageInfo.IsEntry ? "yes" : "no")));
        }

        /// <summary>The entry view: the id typed and searched; the gathering found tells its owner's id; its confirmation closed, back to my page.</summary>
        private void GatheringOwnerOf(Player player, string gatheringId, Action<string> owner)
        {
            GatheringIDInput input = null;
            Add("type the gathering id " + gatheringId, () => IsAt(UIManager.ViewScene.Gathering) && (input = UnityEngine.Object.FindObjectOfType<GatheringIDInput>()) != null
                && Shows(input) && UIManager.GetInstance().NowOpenDialog == null, () => Type(PrefabBuilder.Get<UIInputWizard>(input, "_idInput"), gatheringId));
            Add("tap on the search button", () => true, () => player.Tap(input, "_searchButton"));
            DialogBase dialog = null;
            GatheringEntryConfirm confirm = null;
            Add("the gathering found: its owner, and closed", () => (dialog = WaitingDialog()) != null && (confirm = dialog.GetComponentInChildren<GatheringEntryConfirm>()) != null, () =>
            {
                GatheringInfo found = PrefabBuilder.Get<GatheringInfo>(confirm, "_info");
                Console.WriteLine("the gathering found: " + found.Id + ", held by " + found.OwnerInfo.Name + " (" + found.OwnerInfo.ViewerId + ")");
                owner(found.OwnerInfo.ViewerId.ToString());
                CloseDialog(player, dialog);
            });
            Add(null, () => IsAt(UIManager.ViewScene.Gathering) && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null);
        }

        /// <summary>The friends' id search: the id (known once the way reaches it) typed and searched, the request sent; back.</summary>
        private void AskFriendOf(Player player, Func<string> viewerId)
        {
            OpenScreen(player, Footer.Kind.Other, OtherButtons, "_btnFriend", UIManager.ViewScene.Friend, false);
            Friend friend = null;
            Add("tap on the id search", () => (friend = UIManager.GetInstance().GetUiBaseOfCurrentScene() as Friend) != null,
                () => player.Tap(FriendCategory(friend, Friend.CATEGORY.SEARCH).transform));
            UIInput input = null;
            Add("type the owner's id", () => (input = PrefabBuilder.Get<UIInput>(friend, "UIInputObject")).gameObject.activeInHierarchy,
                () => Type(input, viewerId()));
            Add("tap on the search", () => PrefabBuilder.Get<UIButton>(friend, "PlayerSearchButton").isEnabled,
                () => player.Tap(friend, "PlayerSearchButton"));
            AnswerDialog(player, "OtherFriend_0031", 1);
            AnswerDialog(player, "Dia_Friend_011_Title", 1);
            Add(null, () => IsAt(UIManager.ViewScene.Friend) && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
        }

        /// <summary>From my page, the arena page's way to the gathering joined, tapped every few seconds until the gathering shows.</summary>
        private void GatheringAgain(Player player)
        {
            Add(null, () => IsAt(UIManager.ViewScene.MyPage) && MyPageMenu.Instance.IsSetupComplete && UIManager.GetInstance().NowOpenDialog == null,
                () => player.TapFooter(UIManager.GetInstance()._Footer, Footer.Kind.Arena));
            TapToGathering(player);
            GatheringInfo info = null;
            Add("the gathering again", () => (info = JoinedGathering()) != null && UIManager.GetInstance().NowOpenDialog == null,
                () => Console.WriteLine("the gathering " + info.Id + ": " + info.State));
        }

        /// <summary>
        /// The invite category, its friend invite button, the friend list's first plate offering
        /// the invite, the invite's confirmation and its notice closed; the invites sent told.
        /// </summary>
        private void GatheringInviteFriend(Player player)
        {
            Add("tap on the invites", () => JoinedGathering() != null && UIManager.GetInstance().NowOpenDialog == null && !Cute.Toolbox.NetworkManager.isConnect,
                () => player.Tap(GatheringPart<GatheringJoiningCategorySelect>(), "_inviteButton"));
            Add("tap on the friend invite", () => GatheringPart<GatheringInvite>() != null && GatheringPart<UserListView>() != null && !Cute.Toolbox.NetworkManager.isConnect,
                () => player.Tap(GatheringPart<GatheringInvite>(), "_friendInviteButton"));
            UserListViewPlate plate = null;
            Add("the friend list: invite", () => WaitingDialog() != null && WaitingDialog().GetComponentInChildren<UserListView>() != null
                && (plate = Array.Find(WaitingDialog().GetComponentsInChildren<UserListViewPlate>(), p => Shows(PrefabBuilder.Get<UIButton>(p, "_actionButton")))) != null, () =>
                {
                    Console.WriteLine("the friends to invite: " + string.Join(", ", Array.ConvertAll(WaitingDialog().GetComponentsInChildren<UserListViewPlate>(),
                        p => PrefabBuilder.Get<UILabel>(p, "_labelMemberName").text + (Shows(PrefabBuilder.Get<UIButton>(p, "_actionButton")) ? "" : " (invited or joined)"))));
                    player.Tap(plate, "_actionButton");
                });
            DialogBase confirm = null;
            Add("the invite's confirmation: invite", () => (confirm = WaitingDialog()) != null && confirm.GetComponentInChildren<UserDataDialog>() != null,
                () => player.Tap(confirm.transform.Find("ButtonBase/Button1")));
            AnswerGatheringDialog(player, "invited: close", "ButtonBase/Button1");
            GatheringSentInvites(player, count => count == 1, "the invite sent");
        }

        /// <summary>The invite category opened (anew every few seconds) until the invites sent it lists are as many as wanted; told.</summary>
        private void GatheringSentInvites(Player player, Func<int, bool> wanted, string what)
        {
            float lookedAt = -GATHERING_LOOK;
            int count = -1;
            Add(what, () =>
            {
                if (JoinedGathering() == null || UIManager.GetInstance().NowOpenDialog != null || Cute.Toolbox.NetworkManager.isConnect)
                {
                    return false;
                }
                GatheringInvite invite = GatheringPart<GatheringInvite>();
                GatheringInviteUserListTask sent = invite != null ? PrefabBuilder.Get<GatheringInviteUserListTask>(invite, "_inviteUserListTask") : null;
                if (sent != null && wanted(count = sent.InviteUserInfoList.Count))
                {
                    return true;
                }
                if (Time.time - lookedAt >= GATHERING_LOOK)
                {
                    lookedAt = Time.time;
                    player.Tap(GatheringPart<GatheringJoiningCategorySelect>(), "_inviteButton");
                }
                return false;
            }, () => Console.WriteLine("the invites sent: " + count));
        }

        /// <summary>
        /// The entry view's invites tab, opened (anew every few seconds) until an invite shows; its
        /// mark told; the invite's plate tapped, its gathering's dialog: joined, or rejected (its
        /// question answered, the notice closed).
        /// </summary>
        private void GatheringReceivedInvite(Player player, bool join)
        {
            float lookedAt = -GATHERING_LOOK;
            UserListViewPlate plate = null;
            Add("an invite received", () =>
            {
                GatheringEntry entry = GatheringPart<GatheringEntry>();
                if (entry == null || UIManager.GetInstance().NowOpenDialog != null || Cute.Toolbox.NetworkManager.isConnect)
                {
                    return false;
                }
                GatheringReceiveInviteList list = GatheringPart<GatheringReceiveInviteList>();
                // the plates the list copied from its original, once it shows them
                GameObject original = list != null ? PrefabBuilder.Get<GameObject>(PrefabBuilder.Get<SimpleScrollViewUI>(list, "_inviteListScrollView"), "_plateOriginal") : null;
                if (list != null && (plate = Array.Find(list.GetComponentsInChildren<UserListViewPlate>(), p => Shows(p) && p.gameObject != original)) != null)
                {
                    return true;
                }
                // the invites' tab opened, and opened anew while it shows none
                GatheringGetReceiveInviteTask received = list != null ? PrefabBuilder.Get<GatheringGetReceiveInviteTask>(list, "_receiveInviteTask") : null;
                if ((list == null || received != null && received.InviteList != null && received.InviteList.Count == 0) && Time.time - lookedAt >= GATHERING_LOOK)
                {
                    lookedAt = Time.time;
                    player.Tap(entry, "_changeViewInviteButton");
                }
                return false;
            }, () =>
            {
Console.WriteLine("an invite from " + PrefabBuilder.Get<UILabel>(plate, "_labelMemberName").text + "; the invites' mark "
                    + (Shows(PrefabBuilder.Get<GameObject>(GatheringPart<GatheringEntry>(), "_inviteBadge")) ? "shown" : "hidden"));
                player.Tap(plate, "_actionButton");
            });
            DialogBase dialog = null;
            GatheringReceiveInfoDialog info = null;
            Add(join ? "the invite's gathering: join" : "the invite's gathering: reject", () => (dialog = WaitingDialog()) != null && (info = dialog.GetComponentInChildren<GatheringReceiveInfoDialog>()) != null, () =>
            {
                Console.WriteLine("the invite's gathering: " + PrefabBuilder.Get<UILabel>(PrefabBuilder.Get<GatheringRuleView>(info, "_ruleView"), "_id").text);
                player.Tap(dialog.transform.Find(join ? "ButtonBase/Button1" : "ButtonBase/Button2"));
            });
            if (!join)
            {
                AnswerGatheringDialog(player, "reject the invite", "ButtonBase/Button1");
                AnswerGatheringDialog(player, "rejected: close", "ButtonBase/Button1");
            }
        }
    }
}
