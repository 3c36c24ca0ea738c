using System.Collections.Generic;
using System.Linq;
using Wizard;
using Wizard.Battle.Phase;
using Wizard.Battle.View.Vfx;
using Wizard.BattleMgr;

/// <summary>
/// A puzzle quest: a battle against the computer from a set position, which can be tried again;
/// the quest's data and how many times it was tried go with its result. The board its start
/// brought is laid out (the leaders' life, the hands and fields, the decks in their order), the
/// player goes first with the board's play points and no mulligan, and the quest is cleared when
/// the enemy leader falls in that turn: ending the turn fails it.
/// </summary>
public class PuzzleBattleManager : SingleBattleMgr
{
    public PuzzleBattleManager(IBattleMgrContentsCreator contentsCreator, int retryCount = 0) : base(contentsCreator)
    {
        RetryCount = retryCount;
        PuzzleQuestData = Data.Master.PuzzleQuestDataList.FirstOrDefault(data => data.Id == GameMgr.GetIns().GetDataMgr().PuzzleQuestId);
        Board = GameMgr.GetIns().GetDataMgr().PuzzleQuestBoard;
    }

    public override bool IsPuzzleMgr { get { return true; } }

    /// <summary>The quest being played.</summary>
    public PuzzleQuestData PuzzleQuestData { get; private set; }

    /// <summary>How many times the quest was tried again before this try.</summary>
    public int RetryCount { get; private set; }

    /// <summary>The quest's set board.</summary>
    public PuzzleQuestBoard Board { get; private set; }

    protected override bool IsScriptedDeck { get { return true; } }

    /// <summary>The leaders and decks, then each side's life, hand and field as the board sets them.</summary>
    public override VfxBase SetupBattlePlayers()
    {
        var parallel = ParallelVfxPlayer.Create(base.SetupBattlePlayers());
        parallel.Register(SetupSide(BattlePlayer, Board.Player));
        parallel.Register(SetupSide(BattleEnemy, Board.Enemy));
        return parallel;
    }

    private VfxBase SetupSide(BattlePlayerBase side, PuzzleQuestBoard.Side board)
    {
        side.SetClassStartLife(board.Life);
        var parallel = ParallelVfxPlayer.Create();
        var hand = new List<BattleCardBase>();
        foreach (int id in board.Hand)
        {
            var created = CreateBattleCardWithGameObject(new CardCreateInfo(id, side.IsPlayer), new IndexInfo(-1));
            hand.Add(created.Value);
            parallel.Register(created.Vfx);
        }
        parallel.Register(side.MoveToHand(hand));
        foreach (int id in board.InPlay)
        {
            var created = CreateBattleCardWithGameObject(new CardCreateInfo(id, side.IsPlayer), new IndexInfo(-1));
            parallel.Register(created.Vfx);
            side.AddInPlay(created.Value, false);
        }
        return parallel;
    }

    /// <summary>The enemy plays no turn: the puzzle is the player's one turn.</summary>
    public override void SetupEnemyAI()
    {
    }

    /// <summary>The player goes first; the opening leads to the turn without a mulligan.</summary>
    public override void StartOpening(int FirstAttack)
    {
        DecideFirst(true);
        VfxMgr.RegisterSequentialVfx(ChangePhase(new OpeningPhase(this, PhaseCreator.CreateMainPhase)));
    }

    /// <summary>The player's turn starts with the board's play points.</summary>
    public override VfxBase StartBattle()
    {
        var sequence = SequentialVfxPlayer.Create(base.StartBattle());
        sequence.Register(BattlePlayer.SetPpTotal(Board.Player.Pp, true));
        return sequence;
    }

    /// <summary>The player's turn ended without the enemy leader falling: the quest is failed.</summary>
    public override VfxBase ControlTurnStartOpponent()
    {
        return DeadClass(true, FINISH_TYPE.SPECIAL_WIN);
    }
}
