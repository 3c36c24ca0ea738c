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
            Add("the replay's result", () => BattleManagerBase.GetIns() is NetworkReplayBattleMgr && BattleManagerBase.GetIns().IsBattleEnd, () =>
            {
                BattleManagerBase replay = BattleManagerBase.GetIns();
                Console.WriteLine("the replay ended at turn " + replay.BattlePlayer.Turn + " : " + replay.BattleEnemy.Turn + ", " + (Data.ReplayBattleInfo.is_win ? "won" : "lost"));
            });
            Add("the replay played to its end", () => IsAt(UIManager.ViewScene.MyPage),
                () => Console.WriteLine("back from the replay: " + UIManager.GetInstance().GetCurrentScene()));
            DialogBase list = null;
            Add("the replays again: close", () => ReplayRow() != null && (list = UIManager.GetInstance().NowOpenDialog) != null && list.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(PrefabBuilder.Get<UIButton>(list, "CloseButton")));
            Add(null, () => UIManager.GetInstance().NowOpenDialog == null);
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
