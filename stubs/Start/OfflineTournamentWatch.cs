// The start's way to an offline fast tournament's battle watched: several clients of one server play
// its rounds as offline-tournament-rounds does; a player out of it stays on the draw, watches the
// next running battle from its table's watch button to its end, comments on it, and is back on the draw.
using System;
using System.Linq;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>Seconds a table's players stay in its battle room before they are ready, for the players out to come and watch.</summary>
        private const float TOURNAMENT_WATCH_READY_AFTER = 15f;
        /// <summary>The least seconds between two turns a table's player ends, so that its watchers, shown each turn as it is played, keep up.</summary>
        private const float TOURNAMENT_WATCH_TURN_PACE = 1f;
        /// <summary>The comment a watcher writes in the battle it watches (its client's number after it).</summary>
        private const string TOURNAMENT_COMMENT = "good game";

        /// <summary>
        /// The offline fast tournament of CLIENTS players (3 or 4; CLIENT 1 makes it), gathered
        /// and started as offline-tournament-rounds does. Each table's battle is played, its
        /// players a while in its room before they are ready. A winner goes on to the next round,
        /// or (the tournament over) to its result. A player out stays on the draw: once a table of
        /// the round being played has its battle room, the draw's table is tapped, its popup's
        /// watch button and the question's watch from now; the battle's room shows as watched,
        /// with its comment box; the watcher writes its comment, and sees the comments relayed
        /// (its own, and with four players the other watcher's); the watched battle is followed,
        /// each turn as the node relays it, to its result, and the watcher is back on the draw,
        /// where the tournament's result shows. All leave by the draw's back button to my page,
        /// the first once the others are gone.
        /// </summary>
        private void OfflineTournamentWatch(Player player)
        {
            bool owner = TournamentGathered(player);
            TournamentDraw();
            TournamentWatchRound(player, owner, 1);
        }

        /// <summary>A round's battle (its players a while in its room), then its table decided: the winner on, the player out to watch.</summary>
        private void TournamentWatchRound(Player player, bool owner, int round)
        {
            TournamentBattle(player, TOURNAMENT_WATCH_READY_AFTER, TOURNAMENT_WATCH_TURN_PACE);
            OCFastCompetitionManager manager = null;
            OCFastCompetitionTable table = null;
            Add("round " + round + "'s table decided", () => IsAt(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus)
                && (table = (manager = OCFastCompetitionManager.GetInstance()).getTableInfoByViewId(PlayerStaticData.UserViewerID)) != null && table.WinnerViewId != 0,
                () =>
                {
                    bool won = table.WinnerViewId == PlayerStaticData.UserViewerID;
                    Console.WriteLine("round " + round + ": " + (won ? "won" : "out") + "; the tables: " + TournamentTables());
                    Then(() =>
                    {
                        if (won && manager.RoomState != (int)OCFastCompetitionManager.RoomStateType.ROOM_STATE_FINISH && manager.GetTotalTableNum() > 1)
                        {
                            TournamentNextRound(round + 1);
                            TournamentWatchRound(player, owner, round + 1);
                        }
                        else if (won || manager.GetTotalTableNum() <= 1)
                        {
                            Add("the final bracket", () => IsAt(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus) && manager.RoomState == (int)OCFastCompetitionManager.RoomStateType.ROOM_STATE_FINISH,
                                () => Console.WriteLine("the final bracket: " + TournamentBracket()));
                            TournamentResult(player, owner);
                        }
                        else
                        {
                            TournamentWatchBattle(player);
                            TournamentResult(player, owner);
                        }
                    });
                });
        }

        /// <summary>
        /// Out of the tournament, on the draw: a table of the round being played with its battle
        /// room (told once its left player made it) tapped; its popup's left player's watch
        /// button; the question: watch from now. The room watched, its comment box; the watched
        /// battle to its result (TournamentWatched); back on the draw.
        /// </summary>
        private void TournamentWatchBattle(Player player)
        {
            OCFastCompetitionManager manager = null;
            OCFastCompetitionTable watched = null;
            OCFastCompetitionMatchTableItem item = null;
            Add("a table's battle room on the draw", () => IsAt(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus) && UIManager.GetInstance().NowOpenDialog == null && !UIManager.GetInstance().IsLocked()
                && (manager = OCFastCompetitionManager.GetInstance()).RoomState == (int)OCFastCompetitionManager.RoomStateType.ROOM_STATE_FIGHTING && manager.IsWatchBattle
                && (watched = manager.OCFastCompetitonTableDic.Values.FirstOrDefault(t => t.CompetitorLeft != null && t.CompetitorRight != null && t.WinnerViewId == 0 && t.BattleRoomId != 0)) != null
                && (item = DrawTableItem(watched.TableID)) != null,
                () =>
                {
                    Console.WriteLine("watching from the draw: table " + watched.TableID + ", " + TournamentName(watched.CompetitorLeftViewId) + " against " + TournamentName(watched.CompetitorRightViewId)
                        + ", its battle room " + watched.BattleRoomId + "; the comment box shown: " + (OCFastCompetitionDanmakuUI.Instance != null && OCFastCompetitionDanmakuUI.Instance.activeInHierarchy));
                    player.Tap(PrefabBuilder.Get<GameObject>(item, "BtnClickTable").transform);
                });
            DialogBase popup = null;
            UIButton watch = null;
            Add("tap on the table's watch button", () => (popup = UIManager.GetInstance().NowOpenDialog) != null && popup.gameObject.activeInHierarchy && popup.GetNowScene() == DialogBase.DialogScene.WAIT
                && popup.GetComponentInChildren<OCFastCompetitionMatchTableInfoPopup>() != null
                && (watch = PrefabBuilder.Get<NguiObjs>(popup.GetComponentInChildren<OCFastCompetitionMatchTableInfoPopup>(), "mCompetitorLeft").buttons[1]).enabled,
                () =>
                {
                    Console.WriteLine("the table's popup: " + PrefabBuilder.Get<UILabel>(popup.GetComponentInChildren<OCFastCompetitionMatchTableInfoPopup>(), "mLabelTableStatus").text);
                    player.Tap(watch);
                });
            DialogBase question = null;
            Add("watch from now", () => (question = UIManager.GetInstance().NowOpenDialog) != null && question != popup && question.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(question.transform.Find("ButtonBase/Button1")));
            // the table's popup stays open over the room watched: closed
            float closedAt = 0f;
            Add("close the table's popup", () =>
            {
                if (UIManager.GetInstance().NowOpenDialog != popup || !popup.gameObject.activeInHierarchy)
                {
                    return true;
                }
                if (popup.GetNowScene() == DialogBase.DialogScene.WAIT && Time.time - closedAt > PACE && !UIManager.GetInstance().IsLocked())
                {
                    closedAt = Time.time;
                    player.Tap(popup.transform.Find("CloseButton"));
                }
                return false;
            });
            TournamentWatched(player);
        }

        /// <summary>
        /// A table's battle as the room's battle is played (RoomBattlePlay), each turn ended no
        /// sooner than pace seconds after the last one, to its result.
        /// </summary>
        private void TournamentPacedBattlePlay(float pace)
        {
            Add("mulligan: keep the hand", () => IsIdle() && Battle.GetCurrentPhase() is Wizard.Battle.Phase.NetworkMulliganPhase,
                () => Battle.MulliganSubmit());
            float endedAt = 0f;
            Add("turns played until the battle has a result", () =>
            {
                if (!Battle.IsBattleEnd && IsIdle() && Battle.BattlePlayer.IsSelfTurn && !Battle.TouchControl.HasTouchProcessor && !Battle.IsStopOperate && Time.time - endedAt > pace)
                {
                    endedAt = Time.time;
                    Console.WriteLine("turn " + Battle.BattlePlayer.Turn + ": end (leaders' life " + Battle.BattlePlayer.Class.Life + " : " + Battle.BattleEnemy.Class.Life + ")");
                    Battle.VfxMgr.RegisterSequentialVfx(Battle.OperateMgr.TurnEndOperation(true));
                }
                return Battle.IsBattleEnd;
            });
            Add("battle result", () => true, () => Console.WriteLine("battle over: " + (Battle.IsPlayerWin ? "won" : "lost")));
            BattleResultUIController result = null;
            Add("the room's result shows", () => Battle != null && (result = Battle.BattleResultControl) != null && result.MainPanel.alpha == 1f
                && (result.TitleWin.gameObject.activeInHierarchy || result.TitleLose.gameObject.activeInHierarchy || result.TitleDraw.gameObject.activeInHierarchy),
                () => Console.WriteLine("the result: " + (result.TitleWin.gameObject.activeInHierarchy ? "win" : result.TitleLose.gameObject.activeInHierarchy ? "lose" : "draw")));
        }

        /// <summary>The draw's table of that number, shown.</summary>
        private static OCFastCompetitionMatchTableItem DrawTableItem(int tableId)
        {
            UIBase draw = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus);
            return draw == null ? null : draw.GetComponentsInChildren<OCFastCompetitionMatchTableItem>()
                .FirstOrDefault(i => i.gameObject.activeInHierarchy && PrefabBuilder.Get<int>(i, "TableId") == tableId);
        }

        /// <summary>
        /// The table's battle room watched (its players as the watch tells them, the comment room
        /// joined); its comment box: the input shown, the comment typed and sent; the comments
        /// relayed shown; the watched battle, each turn as it is relayed, to its result; back on
        /// the draw.
        /// </summary>
        private void TournamentWatched(Player player)
        {
            Wizard.RoomMatch.RoomBase room = null;
            Add("the battle room watched", () => IsAt(UIManager.ViewScene.Room) && (room = Wizard.RoomMatch.RoomBase.GetInstance()) != null && room.IsInitializeDone
                && Wizard.RoomMatch.RoomBase.ConnectController != null && Wizard.RoomMatch.RoomBase.ConnectController.IsWatch,
                () => Console.WriteLine("watching the battle room " + room.m_labelRoomID.text + ": " + Wizard.RoomMatch.RoomBase.ConnectController.OwnCtrl.Target.Name + " (" + Wizard.RoomMatch.RoomBase.ConnectController.OwnCtrl.Target.ViewerId + ") against "
                    + Wizard.RoomMatch.RoomBase.ConnectController.OppoCtrl.Target.Name + " (" + Wizard.RoomMatch.RoomBase.ConnectController.OppoCtrl.Target.ViewerId + "); the comment room "
                    + OCBattleDanmakuSocketManager.GetInstance().danmakuRoomID + (OCBattleDanmakuSocketManager.GetInstance().IsInOCDanmakuSocket() ? ", joined" : "")));
            OCFastCompetitionDanmakuUI box = null;
            string comment = TOURNAMENT_COMMENT + " " + (Environment.GetEnvironmentVariable("CLIENT") ?? "1");
            Add("tap on the comment box's input button", () => OCFastCompetitionDanmakuUI.Instance != null && OCFastCompetitionDanmakuUI.Instance.activeInHierarchy
                && (box = OCFastCompetitionDanmakuUI.Instance.GetComponent<OCFastCompetitionDanmakuUI>()) != null && UIManager.GetInstance().NowOpenDialog == null,
                () => player.Tap(box.BtnShowInput.transform));
            float tappedAt = 0f;
            Add("type the comment and send it", () =>
            {
                if (!box.ObjInputArea.activeSelf && Time.time - tappedAt > PACE)
                {
                    // the box takes taps once it started
                    tappedAt = Time.time;
                    player.Tap(box.BtnShowInput.transform);
                }
                return box.ObjInputArea.activeSelf;
            },
                () =>
                {
                    box.InputField.value = comment;
                    Console.WriteLine("the comment sent: " + comment);
                    player.Tap(box.BtnSend.transform);
                });
            string seen = "";
            Add("the comments shown", () =>
            {
                string now = TournamentComments(box);
                if (now != seen)
                {
                    Console.WriteLine("the comments shown: " + now);
                    seen = now;
                }
                return now.Contains(comment);
            });
            Add("the watched battle", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle && Battle is NetworkWatchBattleMgr
                && Battle.SBattleLoad != null && Battle.SBattleLoad.isLoadEnd && Battle.BattlePlayer != null && Battle.BattlePlayer.Class != null,
                () => Console.WriteLine("the watched battle: leaders' life " + Battle.BattlePlayer.Class.Life + " : " + Battle.BattleEnemy.Class.Life));
            string shown = null;
            Add("the watched turns until the battle has a result", () =>
            {
                string comments = TournamentComments(box);
                if (comments != seen)
                {
                    Console.WriteLine("the comments shown: " + comments);
                    seen = comments;
                }
                if (Battle is NetworkWatchBattleMgr && Battle.BattlePlayer != null && Battle.BattleEnemy != null && Battle.BattlePlayer.Class != null && Battle.BattleEnemy.Class != null)
                {
                    string now = "turn " + Battle.BattlePlayer.Turn + " : " + Battle.BattleEnemy.Turn + " (leaders' life " + Battle.BattlePlayer.Class.Life + " : " + Battle.BattleEnemy.Class.Life + ")";
                    if (now != shown)
                    {
                        Console.WriteLine("watched " + now);
                        shown = now;
                    }
                }
                return Battle is NetworkWatchBattleMgr && Battle.IsBattleEnd;
            }, () => Console.WriteLine("the watched battle is over: " + (Battle.IsPlayerWin ? Wizard.RoomMatch.RoomBase.ConnectController.OwnCtrl.Target.Name : "the other") + " won"));
            Add("back on the draw", () => IsAt(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus) && !Wizard.RoomMatch.RoomBase.IsConnectControllerActive(),
                () => Console.WriteLine("back on the draw: " + TournamentTables()));
        }

        /// <summary>The comments the comment box has, waiting to run or running across it.</summary>
        private static string TournamentComments(OCFastCompetitionDanmakuUI box)
        {
            if (box == null || box.DanmakuPanel == null)
            {
                return "";
            }
            System.Collections.Generic.List<DanmakuItemData> waiting = PrefabBuilder.Get<System.Collections.Generic.List<DanmakuItemData>>(box.DanmakuPanel, "DanmakuDataList");
            return string.Join(", ", (waiting ?? new System.Collections.Generic.List<DanmakuItemData>()).Select(d => d.content)
                .Concat(box.DanmakuPanel.GetComponentsInChildren<UILabel>().Where(l => l.gameObject.activeInHierarchy && l.text.StartsWith(TOURNAMENT_COMMENT)).Select(l => l.text)).Distinct());
        }
    }
}
