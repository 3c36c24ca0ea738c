// The start's way to a replay: a free match against another client of the same server, then from
// the other page the player's replays, the battle just kept played back to its end, and back.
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
        /// result and goes back to my page, which shows the list again; the list closed.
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
            float dbg = 0f;
            Add("the replay played to its end", () => { if (Time.time - dbg > 3f) { dbg = Time.time; DebugReplay(); } return IsAt(UIManager.ViewScene.MyPage); },
                () => Console.WriteLine("back from the replay: " + UIManager.GetInstance().GetCurrentScene()));
            DialogBase list = null;
            Add("the replays again: close", () => ReplayRow() != null && (list = UIManager.GetInstance().NowOpenDialog) != null && list.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(PrefabBuilder.Get<UIButton>(list, "CloseButton")));
            Add(null, () => UIManager.GetInstance().NowOpenDialog == null);
        }

        private static void DebugReplay()
        {
            NetworkReplayBattleMgr m = BattleManagerBase.GetIns() as NetworkReplayBattleMgr;
            if (m == null) { Console.WriteLine("DBG no replay mgr " + UIManager.GetInstance().GetCurrentScene()); return; }
            var h = m.ReplayController != null ? m.ReplayController._replayDataHandler : null;
            Console.WriteLine("DBG global " + Global.IS_LOAD_ALLDONE + " ui " + (UnityEngine.Object.FindObjectOfType<BattleUI>() != null) + " sl " + (UnityEngine.Object.FindObjectOfType<SBattleLoad>() != null) + " sload " + (m.SBattleLoad != null) + " vfxs " + string.Join(",", m.VfxMgr.GetSequentialVfxPlayerNames()) + " phase " + (m.GetCurrentPhase() == null ? "null" : m.GetCurrentPhase().GetType().Name) + " turn " + m.BattlePlayer.Turn + "/" + m.BattleEnemy.Turn + " load " + (m.SBattleLoad != null && m.SBattleLoad.isLoadEnd) + " ctrl " + (m.ReplayController != null)
                + " handler " + (h != null ? h.GetCurrentSequenceNumber() + "/" + h.receivedMaxSequenceNum : "none") + " vfx " + m.VfxMgr.IsEnd + " end " + m.IsBattleEnd + " agent " + (ToolboxGame.RealTimeNetworkAgent != null ? ToolboxGame.RealTimeNetworkAgent.IsPlayReceiveDataOk(null).ToString() : "none"));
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
