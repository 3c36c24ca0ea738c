// The start's way to the offline fast tournament's rounds: several clients of one server, the first
// makes a public tournament, the others join it from the watch page's list; its rounds are played to
// the final, and a player out of it sees the running tournament listed on the watch page.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>Seconds a watch list without the tournament waits before it is asked again (past the page's own limit between two asks).</summary>
        private const float LIST_LOOK_AGAIN = 12f;

        /// <summary>
        /// The offline fast tournament of CLIENTS players (3 or 4), each client numbered by CLIENT
        /// (1, the server's client, makes it). The first taps the battle page's room match and its
        /// offline create button and creates the tournament (no one invited, no code); its room
        /// waits until all have come. Each other goes by the room match's offline watch button to
        /// the watch page, whose list is asked again until it has the tournament; its row's button
        /// opens the tournament's detail, whose join button enters it: its hall. The first starts
        /// it (with seats empty: yes); all see the draw's first round. Each table's battle is
        /// played; once the table is decided, its winner plays the next round's battle (the
        /// stand-in seats the winners in the next round's table) and sees the tournament's result
        /// with its bracket. A player out who is not the first leaves the draw, goes to the watch
        /// page and finds the tournament listed as running, opens its detail and closes it, and is
        /// back on my page; the first, out, watches the draw to the result. All leave by the
        /// draw's back button to my page, the first once the others are gone.
        /// </summary>
        private void OfflineTournamentRounds(Player player)
        {
            bool owner = TournamentGathered(player);
            TournamentDraw();
            TournamentRound(player, owner, 1);
        }

        /// <summary>
        /// The tournament of CLIENTS players made by the first (CLIENT 1) and joined by the others
        /// from the watch page's list, then started by the first. True for the first.
        /// </summary>
        private bool TournamentGathered(Player player)
        {
            int client = int.Parse(Environment.GetEnvironmentVariable("CLIENT") ?? "1");
            int clients = int.Parse(Environment.GetEnvironmentVariable("CLIENTS") ?? "4");
            bool owner = client == 1;
            if (owner)
            {
                TournamentButton(player, "_offlineCreateButton");
                OCFastCompetitionCreate create = null;
                Add("the tournament's creation", () => IsAt(UIManager.ViewScene.OCFastCompetitionCreate) && (create = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.OCFastCompetitionCreate) as OCFastCompetitionCreate) != null,
                    () => Console.WriteLine("the tournament's creation: " + create.txtNumDes.text + "; rule " + create.txtRule.text + "; watch " + create.txtWatchMode.text));
                Add("tap on the creation's next step", () => true, () => player.Tap(create.btnNextStep.transform));
                Add("tap on the create button", () => true, () => player.Tap(create.btnCreate.transform));
                TournamentRoomShows(UIManager.ViewScene.OCFastCompetitionRoom);
                OCFastCompetitionRoomUI room = null;
                Add("all in the room", () => OCFastCompetitionManager.GetInstance().OCFastCompetitorDic.Count >= clients,
                    () => Console.WriteLine("the room's players: " + TournamentPlayers()));
                Add("tap on the room's start button", () => IsAt(UIManager.ViewScene.OCFastCompetitionRoom) && UIManager.GetInstance().NowOpenDialog == null
                    && (room = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.OCFastCompetitionRoom) as OCFastCompetitionRoomUI) != null,
                    () => player.Tap(room.BtnStart.transform));
                Add("the tournament starts", () =>
                {
                    // with seats empty, its question: yes
                    DialogBase start = UIManager.GetInstance().NowOpenDialog;
                    if (start != null && start.GetNowScene() == DialogBase.DialogScene.WAIT && IsAt(UIManager.ViewScene.OCFastCompetitionRoom))
                    {
                        player.Tap(start.transform.Find("ButtonBase/Button1"));
                    }
                    return OCFastCompetitionManager.GetInstance().RoomState == (int)OCFastCompetitionManager.RoomStateType.ROOM_STATE_FIGHTING;
                });
            }
            else
            {
                TournamentFromList(player);
            }
            return owner;
        }

        /// <summary>
        /// A round's battle, then its table decided: the winner on to the next round (or, the
        /// tournament over, its result); the player out to the watch page, or (the first) to
        /// the result on the draw.
        /// </summary>
        private void TournamentRound(Player player, bool owner, int round)
        {
            TournamentBattle(player);
            OCFastCompetitionManager manager = null;
            OCFastCompetitionTable table = null;
            Add("round " + round + "'s table decided", () => IsAt(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus)
                && (table = (manager = OCFastCompetitionManager.GetInstance()).getTableInfoByViewId(Wizard.PlayerStaticData.UserViewerID)) != null && table.WinnerViewId != 0,
                () =>
                {
                    bool won = table.WinnerViewId == Wizard.PlayerStaticData.UserViewerID;
                    Console.WriteLine("round " + round + ": " + (won ? "won" : "out") + "; the tables: " + TournamentTables());
                    Then(() =>
                    {
                        if (won && manager.RoomState != (int)OCFastCompetitionManager.RoomStateType.ROOM_STATE_FINISH && manager.GetTotalTableNum() > 1)
                        {
                            TournamentNextRound(round + 1);
                            TournamentRound(player, owner, round + 1);
                        }
                        else if (won || owner || manager.GetTotalTableNum() <= 1)
                        {
                            Add("the final bracket", () => IsAt(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus) && manager.RoomState == (int)OCFastCompetitionManager.RoomStateType.ROOM_STATE_FINISH,
                                () => Console.WriteLine("the final bracket: " + TournamentBracket()));
                            TournamentResult(player, owner);
                        }
                        else
                        {
                            TournamentLeave(player, UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus);
                            TournamentWatchList(player);
                        }
                    });
                });
        }

        /// <summary>The next round begun: the draw shows its tables (the winners seated) and the bracket its players.</summary>
        private void TournamentNextRound(int round)
        {
            OCFastCompetitionManager manager = null;
            OCFastCompetitionTable table = null;
            Add("round " + round + "'s draw", () => IsAt(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus) && (manager = OCFastCompetitionManager.GetInstance()).RoomState == (int)OCFastCompetitionManager.RoomStateType.ROOM_STATE_FIGHTING
                && (table = manager.getTableInfoByViewId(Wizard.PlayerStaticData.UserViewerID)) != null && table.WinnerViewId == 0 && table.CompetitorLeft != null && table.CompetitorRight != null,
                () => Console.WriteLine("round " + round + "'s draw: " + TournamentTables() + "; the bracket: " + TournamentBracket()));
        }

        /// <summary>
        /// The room match's watch button, the watch page; its list (asked again until it has the
        /// tournament waiting for its players): the tournament's row, its detail, its join
        /// button; the hall shows its seats.
        /// </summary>
        private void TournamentFromList(Player player)
        {
            TournamentButton(player, "_offlineWatchButton");
            WatchRow(player, "the tournament in the watch list", r => r.ObjAdd.activeSelf);
            DialogBase detail = null;
            Add("tap on the detail's join button", () => (detail = UIManager.GetInstance().NowOpenDialog) != null && detail.GetNowScene() == DialogBase.DialogScene.WAIT
                && detail.GetComponentInChildren<OCFastCompetitionWatchPopup>() != null,
                () =>
                {
                    Console.WriteLine("the tournament's detail: " + WatchDetail(detail.GetComponentInChildren<OCFastCompetitionWatchPopup>()));
                    player.Tap(detail.transform.Find("ButtonBase/Button1"));
                });
            TournamentRoomShows(UIManager.ViewScene.OCFastCompetitionRoomHall);
            Add(null, () => true, () => Console.WriteLine("the room's players: " + TournamentPlayers()));
        }

        /// <summary>
        /// Out of the tournament, on my page: the room match's watch button; the watch page lists
        /// the tournament, running; its row's detail, closed; the page's back button, my page.
        /// </summary>
        private void TournamentWatchList(Player player)
        {
            Add(null, () => IsAt(UIManager.ViewScene.MyPage) && !UIManager.GetInstance().IsLocked(),
                () => player.TapFooter(UIManager.GetInstance()._Footer, Wizard.Footer.Kind.Battle));
            TournamentButton(player, "_offlineWatchButton");
            WatchRow(player, "the running tournament in the watch list", r => r.ObjWatch.activeSelf);
            DialogBase detail = null;
            Add("close the tournament's detail", () => (detail = UIManager.GetInstance().NowOpenDialog) != null && detail.GetNowScene() == DialogBase.DialogScene.WAIT
                && detail.GetComponentInChildren<OCFastCompetitionWatchPopup>() != null,
                () =>
                {
                    OCFastCompetitionRoomDetail room = OCFastCompetitionRoomDetail.CurRoomDetail;
                    Console.WriteLine("the tournament's detail: " + WatchDetail(detail.GetComponentInChildren<OCFastCompetitionWatchPopup>()) + "; state " + room.state
                        + "; its tables: " + string.Join("; ", room.current_encounter.Values.OrderBy(t => t.TableID).Select(t => "table " + t.TableID + ": " + t.CompetitorLeftViewId + " against " + t.CompetitorRightViewId + (t.WinnerViewId != 0 ? ", won by " + t.WinnerViewId : ""))));
                    player.Tap(detail.transform.Find("CloseButton"));
                });
            Add("tap on the watch page's back button", () => UIManager.GetInstance().NowOpenDialog == null && IsAt(UIManager.ViewScene.OCFastCompetitionWatch),
                () => player.TapBack(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.OCFastCompetitionWatch).GetComponentInChildren<TopBar>()));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage));
        }

        /// <summary>
        /// The watch page's list (its next button tapped now and then, the list asked again, until
        /// it has one): the row that is, its button.
        /// </summary>
        private void WatchRow(Player player, string name, Func<OCFastCompetitionWatchItem, bool> wanted)
        {
            OCFastCompetitionWatchUI watch = null;
            OCFastCompetitionWatchItem row = null;
            float askedAt = -1f;
            Add(name, () =>
            {
                if (!IsAt(UIManager.ViewScene.OCFastCompetitionWatch) || (watch = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.OCFastCompetitionWatch) as OCFastCompetitionWatchUI) == null
                    || UIManager.GetInstance().IsLocked())
                {
                    return false;
                }
                if (askedAt < 0f)
                {
                    askedAt = Time.time;
                }
                row = WatchRows(watch).FirstOrDefault(wanted);
                if (row == null && UIManager.GetInstance().NowOpenDialog == null && Time.time - askedAt > LIST_LOOK_AGAIN)
                {
                    player.Tap(watch.BtnNextRecommend.transform);
                    askedAt = Time.time;
                }
                return row != null;
            }, () =>
            {
                Console.WriteLine("the watch list: " + WatchList(watch));
                player.Tap(row.Btn.transform);
            });
        }

        /// <summary>The watch page's rows shown.</summary>
        private static List<OCFastCompetitionWatchItem> WatchRows(OCFastCompetitionWatchUI watch)
        {
            return watch.Grid.GetComponentsInChildren<OCFastCompetitionWatchItem>().Where(r => r.gameObject.activeInHierarchy).ToList();
        }

        private static string WatchList(OCFastCompetitionWatchUI watch)
        {
            return string.Join("; ", WatchRows(watch).Select(r => r.TxtName.text + " (" + r.TxtPeopleNum.text + " players, " + (r.ObjAdd.activeSelf ? "open" : "running") + ")"));
        }

        private static string WatchDetail(OCFastCompetitionWatchPopup popup)
        {
            return popup.TxtRoomDes.text + "; owner " + popup.TxtOwnerName.text + "; " + popup.TxtParticipantNum.text + " players; " + popup.TxtWinType.text + "; " + popup.TxtPassword.text;
        }

        /// <summary>The tables of the round as the client has them: each one's players' names and its winner.</summary>
        private static string TournamentTables()
        {
            OCFastCompetitionManager manager = OCFastCompetitionManager.GetInstance();
            return string.Join("; ", manager.OCFastCompetitonTableDic.Values.OrderBy(t => t.TableID)
                .Select(t => "table " + t.TableID + ": " + TournamentName(t.CompetitorLeftViewId) + " against " + TournamentName(t.CompetitorRightViewId)
                    + (t.WinnerViewId != 0 ? ", won by " + TournamentName(t.WinnerViewId) : "")));
        }

        private static string TournamentName(int viewerId)
        {
            OCFastCompetitor competitor = OCFastCompetitionManager.GetInstance().GetCompetitor(viewerId);
            return competitor != null ? competitor.UserName + " (" + viewerId + ")" : viewerId.ToString();
        }

        /// <summary>The draw's bracket as it shows: each slot shown with its players' names.</summary>
        private static string TournamentBracket()
        {
            UIBase draw = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus);
            OCFastTreeUI tree = draw != null ? PrefabBuilder.Get<OCFastTreeUI>(draw, "_treeView") : null;
            if (tree == null)
            {
                return "none";
            }
            return string.Join("; ", tree.itemList.Where(i => i.gameObject.activeSelf)
                .Select(i => (int)i.roundType + "/" + i.tableId + ": " + (i.player1.TxtName.text.Length > 0 ? i.player1.TxtName.text : "-") + " - " + (i.player2.TxtName.text.Length > 0 ? i.player2.TxtName.text : "-")));
        }

        /// <summary>Steps added by addSteps come next, before the steps still to come.</summary>
        private void Then(Action addSteps)
        {
            int count = m_Steps.Count;
            addSteps();
            List<Step> added = m_Steps.GetRange(count, m_Steps.Count - count);
            m_Steps.RemoveRange(count, added.Count);
            m_Steps.InsertRange(m_Next, added);
        }
    }
}
