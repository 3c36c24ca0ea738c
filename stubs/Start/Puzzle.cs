// The start's puzzle way: from the solo play page's quest button the quest page, its puzzle
// opponent's button and the dialog of its puzzle quests, the first one chosen: the server stand-in
// sends its board, and the puzzle battle starts from it (no mulligan, the player first). Its turn
// is played (the hand's card played, the attacks made) until the enemy leader falls; the puzzle's
// finish, the result's puzzle button with the quests again (the one played now cleared), closed;
// the result's button back to the quest page, whose puzzle button counts the clear; back to my
// page.
using System;
using System.Collections.Generic;
using System.Linq;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        private void Puzzle(Player player)
        {
            OpenScreen(player, Footer.Kind.Story, () => UnityEngine.Object.FindObjectOfType<MyPageItemSoroPlay>(), "_questButton", UIManager.ViewScene.QuestSelectionPage, false);
            List<QuestClassSelectionButton> puzzles = null;
            Add("tap on the puzzle opponent", () => IsAt(UIManager.ViewScene.QuestSelectionPage) && !Cute.Toolbox.NetworkManager.isConnect
                && (puzzles = PuzzleButtons()).Count > 0, () =>
                {
                    Console.WriteLine("the quest page's puzzle opponent: " + PuzzleButtonText(puzzles[0]));
                    player.Tap(PrefabBuilder.Get<UIButton>(puzzles[0], "_button"));
                });
            List<UIButton> quests = null;
            Add("tap on the first puzzle quest", () => (quests = PuzzleQuestButtons()).Count > 0, () =>
            {
                Console.WriteLine("the puzzle quests: " + string.Join("; ", quests.Select(q => q.GetComponentInChildren<UILabel>().text)));
                player.Tap(quests[0]);
            });
            Add("puzzle battle", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle && Battle is PuzzleBattleManager && IsIdle() && Battle.BattlePlayer.IsSelfTurn, () =>
            {
                PuzzleBattleManager puzzle = (PuzzleBattleManager)Battle;
                Console.WriteLine("the puzzle " + puzzle.PuzzleQuestData.Id + "'s board: " + Side(Battle.BattlePlayer) + " against " + Side(Battle.BattleEnemy) + "; the phase " + Battle.GetCurrentPhase().GetType().Name);
            });
            CardPanels(player);
            Add("the puzzle's turn played until the battle has a result", () =>
            {
                if (!Battle.IsBattleEnd && IsIdle() && Battle.BattlePlayer.IsSelfTurn && !Battle.TouchControl.HasTouchProcessor && !Battle.IsStopOperate)
                {
                    if (PlayCard() || Attack())
                    {
                        return false;
                    }
                    Console.WriteLine("turn " + Battle.BattlePlayer.Turn + ": end (leaders' life " + Battle.BattlePlayer.Class.Life + " : " + Battle.BattleEnemy.Class.Life + ")");
                    Battle.VfxMgr.RegisterSequentialVfx(Battle.OperateMgr.TurnEndOperation(true));
                }
                return Battle.IsBattleEnd;
            });
            Add("battle result", () => true, () => Console.WriteLine("the puzzle: " + (Battle.IsPlayerWin ? "cleared" : "failed") + " (the enemy leader's life " + Battle.BattleEnemy.Class.Life + ")"));
            UIButton again = null;
            Add("tap on the result's puzzle button", () => IsResultShown() && UIManager.GetInstance().NowOpenDialog == null
                && (again = Battle.BattleResultControl.RetryBtnObj.buttons[0]).gameObject.activeInHierarchy && again.onClick.Count > 0, () =>
                {
                    Console.WriteLine("the result's buttons: " + Battle.BattleResultControl.RetryBtnObj.labels[0].text + ", " + Battle.BattleResultControl.HomeBtnObj.labels[0].text
                        + " (missions button shown: " + Battle.BattleResultControl.MissionBtnObj.buttons[0].gameObject.activeSelf + ")");
                    player.Tap(again);
                });
            DialogBase dialog = null;
            Add("the puzzle quests again: close", () => PuzzleQuestButtons().Count > 0 && (dialog = UIManager.GetInstance().NowOpenDialog) != null, () =>
            {
                Console.WriteLine("the puzzle quests after the finish: " + string.Join("; ", PuzzleQuestButtons().Select(q => q.GetComponentInChildren<UILabel>().text)));
                player.Tap(dialog, "CloseButton");
            });
            UIButton home = null;
            Add("tap on the result's quest button", () => IsResultShown() && UIManager.GetInstance().NowOpenDialog == null
                && (home = Battle.BattleResultControl.HomeBtnObj.buttons[0]).gameObject.activeInHierarchy && home.onClick.Count > 0, () => player.Tap(home));
            Add("the quest page again", () => IsAt(UIManager.ViewScene.QuestSelectionPage) && !Cute.Toolbox.NetworkManager.isConnect && UIManager.GetInstance().NowOpenDialog == null
                && (puzzles = PuzzleButtons()).Count > 0, () =>
                {
                    Console.WriteLine("the quest page's puzzle opponent: " + PuzzleButtonText(puzzles[0]) + "; the puzzle quest id now " + GameMgr.GetIns().GetDataMgr().PuzzleQuestId);
                    Back(player, UIManager.GetInstance()._Footer);
                });
            Add("my page at last", () => IsAt(UIManager.ViewScene.MyPage));
        }

        /// <summary>The quest page's buttons of puzzle opponents.</summary>
        private static List<QuestClassSelectionButton> PuzzleButtons()
        {
            UIBase page = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.QuestSelectionPage);
            return page == null ? new List<QuestClassSelectionButton>() : PrefabBuilder.Get<List<QuestClassSelectionButton>>(page, "_puzzleButtons");
        }

        /// <summary>A puzzle opponent's button as it reads: the name, the difficulty and the count of quests cleared (or the clear).</summary>
        private static string PuzzleButtonText(QuestClassSelectionButton button)
        {
            UILabel count = PrefabBuilder.Get<UILabel>(button, "_puzzleQuestClearNumLabel");
            return PrefabBuilder.Get<UILabel>(button, "_charaNameLabel").text + ", " + PrefabBuilder.Get<UILabel>(button, "_difficultyLabel").text
                + (count.gameObject.activeSelf ? ", " + PrefabBuilder.Get<UILabel>(button, "_missionLabel").text + " " + count.text : "")
                + (PrefabBuilder.Get<UILabel>(button, "_clearLabel").gameObject.activeSelf ? ", cleared" : "");
        }

        /// <summary>The buttons of the open puzzle quests' dialog, once it waits for the player; none otherwise.</summary>
        private static List<UIButton> PuzzleQuestButtons()
        {
            DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
            PuzzleQuestSelectDialog content = dialog != null && dialog.GetNowScene() == DialogBase.DialogScene.WAIT ? dialog.GetComponentInChildren<PuzzleQuestSelectDialog>() : null;
            if (content == null)
            {
                return new List<UIButton>();
            }
            UIGrid grid = PrefabBuilder.Get<UIGrid>(content, "_grid");
            return grid.GetComponentsInChildren<UIButton>().Where(b => b.gameObject.activeInHierarchy).ToList();
        }

        private static string Side(BattlePlayerBase side)
        {
            return "life " + side.Class.Life + ", pp " + side.Pp + "/" + side.PpTotal + ", hand " + string.Join(",", side.HandCardList.Select(c => c.CardId))
                + ", field " + string.Join(",", side.InPlayCards.Select(c => c.CardId + " (" + c.Atk + "/" + c.Life + (c.SkillApplyInformation.IsGuard ? ", ward" : "") + ")"))
                + ", deck " + side.DeckCardList.Count;
        }
    }
}
