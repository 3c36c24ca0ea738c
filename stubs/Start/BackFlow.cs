// The start's way through the returning player's page: the new account is made as one last
// played long ago, so that its sign-in is a return; my page's back-flow button opens the page.
using System;
using System.Linq;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The days the player was away: past the server's BACK_FLOW_AWAY_DAYS, its sign-in is a return.</summary>
        private const int BACK_FLOW_DAYS_AWAY = 30;

        /// <summary>
        /// From my page: the back-flow button shown; the returning player's page, its days taken
        /// part, each day's missions, rewards and whether received; closed, back to my page; the
        /// first day's reward received in the present box.
        /// </summary>
        private void BackFlow(Player player)
        {
            GameServer.Apis.NewUserDaysAway = BACK_FLOW_DAYS_AWAY;
            GameObject button = null;
            Add("tap on the back-flow button", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null && MyPageMenu.Instance != null
                && (button = PrefabBuilder.Get<GameObject>(MyPageMenu.Instance.HomeMenu, "_backFlowButton")).activeInHierarchy, () => player.Tap(button.transform));
            NtBackFlowActivity page = null;
            Add("the returning player's page shows: close", () => IsAt(UIManager.ViewScene.NtBackFlowActivity)
                && (page = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.NtBackFlowActivity) as NtBackFlowActivity) != null && BackFlowDays(page).Length > 0, () =>
            {
                Console.WriteLine("  days taken part: " + Text(page, "_labelDays"));
                foreach (NtBackFlowDayItem day in BackFlowDays(page))
                {
                    Console.WriteLine("  day " + Text(day, "_labelDay") + (PrefabBuilder.Get<GameObject>(day, "_finishMark").activeSelf ? " (received)" : "") + ": "
                        + string.Join(", ", PrefabBuilder.Get<UIGrid>(day, "_missionGrid").GetComponentsInChildren<UILabel>().Select(l => l.text))
                        + "; " + string.Join(", ", day.GetComponentsInChildren<NtBackFlowRewardItem>().Select(r => Text(r, "_nameLabel")))
                        + "; " + Text(day, "_labelRewardDes"));
                }
                player.Tap(PrefabBuilder.Get<GameObject>(page, "_closeBt").transform);
            });
            PresentBox(player);
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null);
        }

        private static NtBackFlowDayItem[] BackFlowDays(NtBackFlowActivity page)
        {
            return PrefabBuilder.Get<UIGrid>(page, "_dayGrid").GetComponentsInChildren<NtBackFlowDayItem>();
        }
    }
}
