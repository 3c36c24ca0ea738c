// The start's steps through an offline tournament's result: the other player's place tapped and its
// info shown (its id, name and the friend's mark or button), closed.
using System;
using System.Linq;
using UnityEngine;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The result's place of the other player tapped; its info shown, closed by its mask.</summary>
        private void CompetitorInfo(Player player, Func<OCFastCompetitionResult> result)
        {
            OCFastCompetitionResultItem other = null;
            Add("tap on the other player's place", () => (other = result().GetComponentsInChildren<OCFastCompetitionResultItem>()
                .FirstOrDefault(item => PrefabBuilder.Get<int>(item, "viewId") != 0 && PrefabBuilder.Get<int>(item, "viewId") != Wizard.PlayerStaticData.UserViewerID)) != null,
                () => player.Tap(other.ClickObj.transform));
            OfflineCompetition.OCMallCompetitionPopup info = null;
            Add("the player's info, closed", () => (info = result().GetComponentInChildren<OfflineCompetition.OCMallCompetitionPopup>()) != null, () =>
            {
                Console.WriteLine("the player's info: id " + info.TxtUserID.text + ", " + info.TxtName.text + (info.btnAddFriend.gameObject.activeSelf ? ", its friend request button" : "")
                    + (info.isFriendIcon.gameObject.activeSelf ? ", a friend" : ""));
                player.Tap(info.BtnCloseMask.transform);
            });
            Add(null, () => !info.gameObject.activeSelf);
        }
    }
}
