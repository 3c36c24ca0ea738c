// The start's way to the offline fast tournaments' schedule: two clients of one server hold a
// tournament as offline-tournament does; then the first opens the watch page's schedule, its type
// buttons, the held tournament's row and its result.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// The offline fast tournament of offline-tournament, held to its result by two clients of
        /// one server (the second, JOIN set, ends there). The first, back on my page: the battle
        /// page's room match, its watch button; on the watch page, the schedule's toggle; the
        /// schedule lists its tournaments by day; each type button in turn, the rows it shows; the
        /// held tournament's row's result button; the result dialog lists its players, closed; the
        /// page's back button, my page.
        /// </summary>
        private void OfflineTournamentSchedule(Player player)
        {
            OfflineTournament(player);
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("JOIN")))
            {
                return;
            }
            Add(null, () => IsAt(UIManager.ViewScene.MyPage) && !UIManager.GetInstance().IsLocked(),
                () => player.TapFooter(UIManager.GetInstance()._Footer, Wizard.Footer.Kind.Battle));
            TournamentButton(player, "_offlineWatchButton");
            OCFastCompetitionWatchUI watch = null;
            Add("tap on the watch page's schedule toggle", () => IsAt(UIManager.ViewScene.OCFastCompetitionWatch) && !UIManager.GetInstance().IsLocked()
                && (watch = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.OCFastCompetitionWatch) as OCFastCompetitionWatchUI) != null
                && watch.BtnSchedule.activeInHierarchy && Data.OCFastCompetitionSchedule.allList.Count > 0,
                () => player.Tap(watch.BtnSchedule.transform));
            Add("the schedule", () => watch.schedule.activeInHierarchy && ScheduleRows(watch).Count > 0,
                () => Console.WriteLine("the schedule: " + ScheduleShown(watch)));
            List<GameObject> types = null;
            Add(null, () => true, () =>
            {
                types = ScheduleTypeButtons(watch);
                Console.WriteLine("the schedule's types: " + string.Join(", ", types.Select(b => b.name)));
                Then(() =>
                {
                    foreach (GameObject type in types)
                    {
                        Add("tap on the schedule's type " + type.name, () => UIManager.GetInstance().NowOpenDialog == null, () => player.Tap(type.transform));
                        Add(null, () => ScheduleRows(watch).Count > 0 && type.transform.Find("Mask").gameObject.activeSelf,
                            () => Console.WriteLine("type " + type.name + ": " + ScheduleShown(watch)));
                    }
                });
            });
            OCFastCompetitionScheduleInfoItem held = null;
            Add("tap on the held tournament's result", () => (held = ScheduleRows(watch).FirstOrDefault(r => r._btn.GetComponent<UIButton>().enabled
                && r._btn.GetComponentInChildren<UILabel>().text == Data.SystemText.Get("Nt_Offline_304"))) != null,
                () => player.Tap(held._btn.transform));
            DialogBase result = null;
            Add("close the tournament's result", () => (result = UIManager.GetInstance().NowOpenDialog) != null && result.GetNowScene() == DialogBase.DialogScene.WAIT
                && result.GetComponentInChildren<OCFastCompetitionResultTitle>(true) != null,
                () =>
                {
                    OCFastCompetitionResultTitle title = result.GetComponentInChildren<OCFastCompetitionResultTitle>(true);
                    Console.WriteLine("the result: " + title.time.text + " " + title.competiton_name.text + ": " + string.Join(", ", Data.OCFastCompetitionSchedule.resultList
                        .Select(r => r.ranking + ". " + r.name + " (" + r.viewID + ")")) + (Data.OCFastCompetitionSchedule.is_join ? "; played in it" : ""));
                    player.Tap(result.transform.Find("ButtonBase/Button1"));
                });
            Add("tap on the watch page's back button", () => UIManager.GetInstance().NowOpenDialog == null && IsAt(UIManager.ViewScene.OCFastCompetitionWatch),
                () => player.TapBack(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.OCFastCompetitionWatch).GetComponentInChildren<TopBar>()));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage));
        }

        /// <summary>The schedule's rows shown.</summary>
        private static List<OCFastCompetitionScheduleInfoItem> ScheduleRows(OCFastCompetitionWatchUI watch)
        {
            return watch.view.GetComponentsInChildren<OCFastCompetitionScheduleInfoItem>().Where(r => r.gameObject.activeInHierarchy).ToList();
        }

        /// <summary>The schedule's type buttons shown: the all-types one (with several types) first, then each type's.</summary>
        private static List<GameObject> ScheduleTypeButtons(OCFastCompetitionWatchUI watch)
        {
            List<GameObject> buttons = new List<GameObject>();
            if (watch.BtnAll.activeInHierarchy)
            {
                buttons.Add(watch.BtnAll);
            }
            foreach (Transform button in watch.buttons.transform)
            {
                if (button.gameObject.activeInHierarchy)
                {
                    buttons.Add(button.gameObject);
                }
            }
            return buttons;
        }

        /// <summary>The schedule's days as shown: each day's rows (name, time, places left, button).</summary>
        private static string ScheduleShown(OCFastCompetitionWatchUI watch)
        {
            return string.Join("; ", watch.view.GetComponentsInChildren<OCFastCompetitionDateItem>().Where(d => d.gameObject.activeInHierarchy)
                .Select(d => d._time.text + " (" + d._number.text + "): " + string.Join(", ", d.GetComponentsInChildren<OCFastCompetitionScheduleInfoItem>()
                    .Select(r => r._name.text + " at " + r._time.text + (string.IsNullOrEmpty(r._leftNumber.text) ? "" : ", " + r._leftNumber.text)
                        + ", [" + r._btn.GetComponentInChildren<UILabel>().text + "]"))));
        }
    }
}
