using System.Linq;
using Wizard;
using Wizard.BattleMgr;

/// <summary>
/// A puzzle quest: a battle against the computer from a set position, which can be tried again;
/// the quest's data and how many times it was tried go with its result.
/// </summary>
public class PuzzleBattleManager : SingleBattleMgr
{
    public PuzzleBattleManager(IBattleMgrContentsCreator contentsCreator, int retryCount = 0) : base(contentsCreator)
    {
        RetryCount = retryCount;
        PuzzleQuestData = Data.Master.PuzzleQuestDataList.FirstOrDefault(data => data.Id == GameMgr.GetIns().GetDataMgr().PuzzleQuestId);
    }

    public override bool IsPuzzleMgr { get { return true; } }

    /// <summary>The quest being played.</summary>
    public PuzzleQuestData PuzzleQuestData { get; private set; }

    /// <summary>How many times the quest was tried again before this try.</summary>
    public int RetryCount { get; private set; }
}
