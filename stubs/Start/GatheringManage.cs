// The start's way to a gathering's owner keeping it: two clients of one server, the owner writing
// the gathering's description (which the member sees) and removing the member from its plate.
using System;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        private const string GATHERING_DESCRIPTION = "Round two starts at nine";
        private const string GATHERING_DESCRIPTION_TOLD = "The board is changed";
        private const string GATHERING_DESCRIPTION_SEEN = "Seen the board";

        /// <summary>
        /// A gathering kept by its owner, between two clients of one server (GATHERING_ID as in
        /// the gathering way): the owner creates it, the member enters it by its id; both see the
        /// two of them in the member list. The owner writes the gathering's description from the
        /// information's edit button and tells so in the chat; the member opens the information
        /// until it shows the new description and says so in the chat. The owner, that read,
        /// removes the member from its plate in the member list (for good), the list down to
        /// itself, and ends the gathering. The member, looking at its member list, is told by its
        /// next gathering call that it was removed (its dialog closed) and goes back to my page, in
        /// no gathering.
        /// </summary>
        private void GatheringManageRun(Player player)
        {
            string gatheringId = Environment.GetEnvironmentVariable("GATHERING_ID");
            bool owner = string.IsNullOrEmpty(gatheringId);
            GatheringPanel(player, owner ? "_gatheringCreateButton" : "_gatheringEntryButton");
            if (owner)
            {
                GatheringCreate(player);
            }
            else
            {
                GatheringEnter(player, gatheringId);
            }
            GatheringMembers(player, count => count == 2, "both in the gathering");
            if (owner)
            {
                GatheringDescriptionWrite(player);
                GatheringChatMessage(player, GATHERING_DESCRIPTION_TOLD, GATHERING_DESCRIPTION_SEEN);
                GatheringKick(player);
                GatheringMembers(player, count => count == 1, "the member removed");
                GatheringEnd(player);
            }
            else
            {
                GatheringDescriptionSeen(player);
                // the member's own message shown is enough: the owner may remove it at once
                GatheringChatMessage(player, GATHERING_DESCRIPTION_SEEN, GATHERING_DESCRIPTION_SEEN);
                GatheringRemovedTold(player);
                Add(null, () => GatheringScreen() != null && UIManager.GetInstance().NowOpenDialog == null && !Cute.Toolbox.NetworkManager.isConnect,
                    () => Back(player, UIManager.GetInstance()._Footer));
            }
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && GatheringScreen() == null,
                () => Console.WriteLine("my page; in a gathering: " + (Wizard.Data.MyPage.data.GatheringMyPageInfo.IsEntry ? "yes" : "no")));
        }

        /// <summary>The information's category shown, its board's text read (once it shows).</summary>
        private static string GatheringBoard()
        {
            GatheringJoiningInfo info = GatheringPart<GatheringJoiningInfo>();
            return info != null && Shows(PrefabBuilder.Get<GameObject>(info, "_root")) && !Cute.Toolbox.NetworkManager.isConnect
                ? PrefabBuilder.Get<UILabel>(info, "_boardText").text : null;
        }

        /// <summary>
        /// The owner: the information's category, its board's edit button, the description typed
        /// into its dialog and decided, the notice closed; the information shows it again.
        /// </summary>
        private void GatheringDescriptionWrite(Player player)
        {
            Add("tap on the information", () => JoinedGathering() != null && UIManager.GetInstance().NowOpenDialog == null,
                () => player.Tap(GatheringPart<GatheringJoiningCategorySelect>(), "_infoButton"));
            Add("tap on the board's edit button", () => GatheringBoard() != null && Shows(PrefabBuilder.Get<UIButton>(GatheringPart<GatheringJoiningInfo>(), "_editBoardButton")),
                () => player.Tap(GatheringPart<GatheringJoiningInfo>(), "_editBoardButton"));
            DialogBase dialog = null;
            GuildInputDescriptionDialog input = null;
            Add("type the description \"" + GATHERING_DESCRIPTION + "\" and decide", () => (dialog = WaitingDialog()) != null && (input = dialog.GetComponentInChildren<GuildInputDescriptionDialog>()) != null, () =>
            {
                m_GatheringAnswered.Add(dialog);
                Type(PrefabBuilder.Get<UIInput>(input, "_inputText"), GATHERING_DESCRIPTION);
                player.Tap(dialog.transform.Find("ButtonBase/Button1"));
            });
            AnswerGatheringDialog(player, "the description changed: close", "ButtonBase/Button1");
            Add("the board", () => GatheringBoard() == GATHERING_DESCRIPTION && UIManager.GetInstance().NowOpenDialog == null,
                () => Console.WriteLine("the gathering's board: " + GatheringBoard()));
        }

        /// <summary>The member: the information's category opened anew every few seconds until its board shows the owner's description.</summary>
        private void GatheringDescriptionSeen(Player player)
        {
            float lookedAt = -GATHERING_LOOK;
            Add("the owner's description", () =>
            {
                if (JoinedGathering() == null || UIManager.GetInstance().NowOpenDialog != null)
                {
                    return false;
                }
                if (GatheringBoard() == GATHERING_DESCRIPTION)
                {
                    return true;
                }
                if (Time.time - lookedAt >= GATHERING_LOOK && !Cute.Toolbox.NetworkManager.isConnect)
                {
                    lookedAt = Time.time;
                    player.Tap(GatheringPart<GatheringJoiningCategorySelect>(), "_infoButton");
                }
                return false;
            }, () => Console.WriteLine("the gathering's board: " + GatheringBoard()));
        }

        /// <summary>
        /// The owner: the member list, the remove button of the other's plate, its confirmation
        /// asked to keep the member out for good and decided, the notice closed.
        /// </summary>
        private void GatheringKick(Player player)
        {
            GatheringMembers(player, count => count == 2, "the member list again");
            GatheringMemberPlate plate = null;
            Add("tap on the member's remove button", () => (plate = Array.Find(GatheringPart<GatheringMemberList>().GetComponentsInChildren<GatheringMemberPlate>(),
                p => Shows(PrefabBuilder.Get<UIButton>(p, "_kickButton")))) != null,
                () => player.Tap(plate, "_kickButton"));
            DialogBase dialog = null;
            GatheringKickConfirm confirm = null;
            Add("remove for good", () => (dialog = WaitingDialog()) != null && (confirm = dialog.GetComponentInChildren<GatheringKickConfirm>()) != null, () =>
            {
                m_GatheringAnswered.Add(dialog);
                UIToggle eternal = PrefabBuilder.Get<UIToggle>(confirm, "_toggleEternal");
                player.Tap(eternal.transform);
                Console.WriteLine("dialog \"" + dialog.GetTitleLabelStr() + "\": " + PrefabBuilder.Get<UILabel>(plate, "_labelMemberName").text + ", for good: " + (eternal.value ? "yes" : "no"));
                player.Tap(dialog.transform.Find("ButtonBase/Button1"));
            });
            AnswerGatheringDialog(player, "the member removed: close", "ButtonBase/Button1");
        }

        /// <summary>The removed member: its member list opened anew every few seconds until a gathering call tells it was removed; that dialog closed.</summary>
        private void GatheringRemovedTold(Player player)
        {
            float lookedAt = -GATHERING_LOOK;
            Add(null, () =>
            {
                DialogBase waiting = WaitingDialog();
                if (waiting != null && !m_GatheringAnswered.Contains(waiting))
                {
                    return true;
                }
                if (JoinedGathering() != null && UIManager.GetInstance().NowOpenDialog == null && !Cute.Toolbox.NetworkManager.isConnect && Time.time - lookedAt >= GATHERING_LOOK)
                {
                    lookedAt = Time.time;
                    player.Tap(GatheringPart<GatheringJoiningCategorySelect>(), "_memberListButton");
                }
                return false;
            });
            AnswerGatheringDialog(player, "removed from the gathering: close", "ButtonBase/Button1");
        }
    }
}
