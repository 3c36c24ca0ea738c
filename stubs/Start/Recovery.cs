// The start's ways to what the program's end cut off: a battle or a room left by a run that ends in
// it (the data folder kept, KEEP_DATA), and the next run's answer to the title's question: resumed
// and played on, or retired.
using System;
using System.Linq;
using Wizard;
using Wizard.RoomMatch;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The turn of the player's at which a cut-off way's run ends.</summary>
        private const int CUT_AT_TURN = 3;

        /// <summary>
        /// The way's battle played until the player's third turn begins; the run ends there, the
        /// battle cut off (the steps after it dropped).
        /// </summary>
        private void CutOff()
        {
            int at = m_Steps.FindIndex(s => s.Name == "turns played until the battle has a result");
            Func<bool> play = m_Steps[at].Ready;
            m_Steps.RemoveRange(at, m_Steps.Count - at);
            Add("the player's turn " + CUT_AT_TURN + ": the run ends, its battle cut off",
                () => Battle.BattlePlayer.Turn >= CUT_AT_TURN && Battle.BattlePlayer.IsSelfTurn && IsIdle() || play());
        }

        /// <summary>
        /// From the title: its question of the battle cut off answered, resumed (its first button)
        /// or retired (its second); a resumed battle's turn told, the battle played on to its result
        /// and my page; a retired one leaves the game to start again, to my page.
        /// </summary>
        private void BattleRecovery(Player player, bool resume)
        {
            FromTitle = true;
            DialogBase question = null;
            Add("the title asks of the battle cut off: " + (resume ? "resume" : "retire"), () => Cute.Toolbox.TitleUI != null
                && Cute.Toolbox.TitleUI.m_gameSetup != null && Cute.Toolbox.TitleUI.m_gameSetup.CurrentProc is Wizard.Title.BattleRecovery
                && (question = UIManager.GetInstance().NowOpenDialog) != null && question.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(question.transform.Find("ButtonBase/Button" + (resume ? 1 : 2))));
            if (!resume)
            {
                Add("my page", () => IsAt(UIManager.ViewScene.MyPage));
                return;
            }
            Add("battle", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle && Battle != null && !Battle.IsRecovery && IsIdle() && Battle.BattlePlayer.Turn > 0,
                () => Console.WriteLine("resumed at turn " + Battle.BattlePlayer.Turn + (Battle.BattlePlayer.IsSelfTurn ? ", the player's" : ", the opponent's")
                    + " (leaders' life " + Battle.BattlePlayer.Class.Life + " : " + Battle.BattleEnemy.Class.Life + ", followers " + Battle.BattlePlayer.InPlayCards.Count(c => c.IsUnit) + " : " + Battle.BattleEnemy.InPlayCards.Count(c => c.IsUnit)
                    + ", hand " + string.Join(",", Battle.BattlePlayer.HandCardList.Select(c => c.Cost)) + ")"));
            int mulligan = m_Steps.Count;
            PlayBattle(player);
            // a resumed battle is past its mulligan
            m_Steps.RemoveAt(mulligan);
        }

        /// <summary>
        /// From the title: its question of the room the program's end left answered, back to it (its
        /// first button: the room shown with its id, then left by its header's back button, to my page)
        /// or given up (its second: the game starts again, to my page).
        /// </summary>
        private void RoomRecovery(Player player, bool back)
        {
            FromTitle = true;
            DialogBase question = null;
            Add("the title asks of the room left: " + (back ? "back to it" : "give it up"), () => Cute.Toolbox.TitleUI != null
                && Cute.Toolbox.TitleUI.m_gameSetup != null && Cute.Toolbox.TitleUI.m_gameSetup.CurrentProc is Wizard.Title.RoomRecovery
                && (question = UIManager.GetInstance().NowOpenDialog) != null && question.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(question.transform.Find("ButtonBase/Button" + (back ? 1 : 2))));
            if (!back)
            {
                Add("my page", () => IsAt(UIManager.ViewScene.MyPage));
                return;
            }
            RoomBase room = null;
            Add("the room shows again", () => IsAt(UIManager.ViewScene.Room) && (room = RoomBase.GetInstance()) != null && room.IsInitializeDone && UIManager.GetInstance().NowOpenDialog == null,
                () => Console.WriteLine("back in room id: " + room.m_labelRoomID.text + "; " + RoomSide(room, "_roomSingleDeckDisplayPlayer")));
            RoomLeave(player);
        }
    }
}
