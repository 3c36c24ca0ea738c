// The start's way to a replay: a free match against another client of the same server, then from
// the other page the player's replays, the battle just kept played back to its end on the
// replay's own buttons (pause, forward, skip), and back; then the list's replay code input.
using System;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// A free match played to its end; then the other page's replay button, the list of the
        /// player's replays, the play button of the battle just kept; the replay plays to its
        /// result, paused, stepped forward, resumed and skipped to its end on its own buttons on the
        /// way, and goes back to my page, which shows the list again; there a replay code typed into the
        /// list's code input and decided (the answer: not open yet), and the list closed.
        /// </summary>
        private void Replay(Player player)
        {
            FreeMatch(player);
            Add(null, () => IsAt(UIManager.ViewScene.MyPage), () => player.TapFooter(UIManager.GetInstance()._Footer, Footer.Kind.Other));
            Add("tap on the replays", () => OtherButtons() != null && OtherButtons().gameObject.activeInHierarchy && IsAt(UIManager.ViewScene.MyPage),
                () => player.Tap(OtherButtons(), "_btnReplay"));
            ReplayDialogContent row = null;
            Add("tap on the kept battle's replay", () => (row = ReplayRow()) != null, () =>
            {
                ReplayInfoItem item = Data.ReplayInfo.Items[0];
                Console.WriteLine("replays listed: " + Data.ReplayInfo.Items.Count + "; the latest: battle " + item.battle_id + " against " + item.opponent_name
                    + " (class " + item.opponent_class_id + "), " + (item.is_win ? "won" : "lost"));
                player.Tap(row.transform.Find("ButtonGrid/ReplayButton"));
            });
            Add("replay", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle && BattleManagerBase.GetIns() is NetworkReplayBattleMgr);
            ReplayControls(player);
            Add("the replay's result", () => BattleManagerBase.GetIns() is NetworkReplayBattleMgr && BattleManagerBase.GetIns().IsBattleEnd, () =>
            {
                BattleManagerBase replay = BattleManagerBase.GetIns();
                Console.WriteLine("the replay ended at turn " + replay.BattlePlayer.Turn + " : " + replay.BattleEnemy.Turn + ", " + (Data.ReplayBattleInfo.is_win ? "won" : "lost"));
            });
            Add("the replay played to its end", () => IsAt(UIManager.ViewScene.MyPage),
                () => Console.WriteLine("back from the replay: " + UIManager.GetInstance().GetCurrentScene()));
            DialogBase list = null;
            Add("the replays again: tap on the replay code's input", () => ReplayRow() != null && (list = UIManager.GetInstance().NowOpenDialog) != null && list.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(list.GetComponentInChildren<ReplayDialog>(), "m_ReplayCodeInputBtn"));
            IDInput input = null;
            DialogBase inputDialog = null;
            const string code = "123456";
            Add("type a replay code", () => (input = UnityEngine.Object.FindObjectOfType<IDInput>()) != null && (inputDialog = UIManager.GetInstance().NowOpenDialog) != null
                && inputDialog != list && inputDialog.GetNowScene() == DialogBase.DialogScene.WAIT, () =>
                {
                    foreach (char digit in code)
                    {
                        player.Tap(Array.Find(PrefabBuilder.Get<UIButton[]>(input, "m_InputBtns"), b => b.name == digit.ToString()));
                    }
                });
            Add("tap on the code's decide button", () => input.InputID == code, () => player.Tap(inputDialog.transform.Find("ButtonBase/Button1")));
            DialogBase answer = null;
            Add("the code's answer: close", () => (answer = UIManager.GetInstance().NowOpenDialog) != null && answer != list && answer != inputDialog && answer.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(answer.transform.Find("ButtonBase/Button1")));
            Add("the replays again: close", () => ReplayRow() != null && (list = UIManager.GetInstance().NowOpenDialog) != null && list.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(PrefabBuilder.Get<UIButton>(list, "CloseButton")));
            Add(null, () => UIManager.GetInstance().NowOpenDialog == null);
        }

        /// <summary>
        /// The replay's buttons while it plays: pause once its second turn is played (the feed holds
        /// for two seconds), forward (one battle message further, still paused), pause again to go
        /// on, skip (the pace five times over to the turn's end), and skip again at each turn's end
        /// until the replay's result.
        /// </summary>
        private void ReplayControls(Player player)
        {
            NetworkReplayBattleMgr replay = null;
            int heldAt = 0;
            float pausedAt = 0f;
            float skippedAt = 0f;
            Add("tap on the replay's pause", () => (replay = BattleManagerBase.GetIns() as NetworkReplayBattleMgr) != null && replay.ReplayController != null
                && replay.ReplayController._replayDataHandler != null && replay.StopReplayBtn.gameObject.activeInHierarchy && replay.BattlePlayer.Turn + replay.BattleEnemy.Turn >= 2 && !replay.IsBattleEnd, () =>
            {
                player.Tap(replay.StopReplayBtn);
                heldAt = FedMessages(replay);
                pausedAt = Time.time;
            });
            Add("the replay held: tap on forward", () => replay.isStopReplay && Time.time - pausedAt >= 2f, () =>
            {
                Console.WriteLine("the replay paused at turn " + replay.BattlePlayer.Turn + " : " + replay.BattleEnemy.Turn + ", message " + heldAt
                    + "; two seconds later still at message " + FedMessages(replay));
                player.Tap(replay.ReplayForwardBtn);
            });
            Add("forward: tap on the pause again", () => !replay.isForwardReplay && FedMessages(replay) > heldAt, () =>
            {
                Console.WriteLine("forward went on to message " + FedMessages(replay) + ", paused there: " + replay.isStopReplay);
                player.Tap(replay.StopReplayBtn);
            });
            Add("the replay goes on: tap on skip", () => !replay.isStopReplay, () =>
            {
                player.Tap(replay.ReplaySkipBtn);
                skippedAt = Time.time;
                Console.WriteLine("skip: the pace " + Time.timeScale + " times over");
            });
            // at each turn's end the skip stops (the pace back to 1); skip is tapped again, a second
            // after the last tap at the earliest, until the replay's result
            int skips = 1;
            Add("skipped to the replay's end", () =>
            {
                if (replay.IsBattleEnd)
                {
                    return true;
                }
                if (!replay.isSkipReplay && Time.time - skippedAt >= 1f)
                {
                    player.Tap(replay.ReplaySkipBtn);
                    skippedAt = Time.time;
                    skips++;
                }
                return false;
            }, () => Console.WriteLine("skip tapped " + skips + " times; the replay ended at turn " + replay.BattlePlayer.Turn + " : " + replay.BattleEnemy.Turn
                + ", the pace back to " + Time.timeScale));
        }

        /// <summary>How many of the kept battle's messages the replay has fed to the battle.</summary>
        private static int FedMessages(NetworkReplayBattleMgr replay)
        {
            return replay.ReplayController._replayDataHandler.stockReceiveMessageMgr.SequenceAlreadyNumber;
        }

        /// <summary>The first row of the replay list shown, once its dialog waits.</summary>
        private static ReplayDialogContent ReplayRow()
        {
            DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
            if (dialog == null || dialog.GetNowScene() != DialogBase.DialogScene.WAIT || dialog.GetComponentInChildren<ReplayDialog>() == null)
            {
                return null;
            }
            return dialog.GetComponentInChildren<ReplayDialogContent>();
        }
    }
}
