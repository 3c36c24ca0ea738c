using System.Collections;
using UnityEngine;
using Wizard;
using Wizard.BattleMgr;

/// <summary>
/// A battle against the computer (practice, story, quests): the turns pass from one side to the
/// other as each finishes its turn end, and a side that must draw from an empty deck loses.
/// </summary>
public class SingleBattleMgr : BattleManagerBase
{
    public SingleBattleMgr(IBattleMgrContentsCreator contentsCreator) : base(contentsCreator)
    {
        TouchControl = new TouchControl(this, _battleCamera, _backGround);
    }

    protected override void SetupEvent()
    {
        base.SetupEvent();
        BattlePlayer.OnShortageDeck += () => OnShortageDeck(BattlePlayer);
        BattleEnemy.OnShortageDeck += () => OnShortageDeck(BattleEnemy);
        BattlePlayer.OnTurnEndFinish += ControlTurnStartOpponent;
        BattleEnemy.OnTurnEndFinish += ControlTurnStartPlayer;
    }

    /// <summary>The battle is recorded from its opening on, so that it can be resumed (a resumed one to a temporary record).</summary>
    public override void StartOpening(int FirstAttack)
    {
        StartRecoveryRecording();
        base.StartOpening(FirstAttack);
    }

    /// <summary>The computer plays the enemy's side, with the deck, style and level set for the battle.</summary>
    public override void SetupEnemyAI()
    {
        var enemyAI = new EnemyAI();
        enemyAI.LoadBufferedBattleState();
        EnemyAI = enemyAI;
        EnemyAI.InitOnGame(BattleEnemy, BattlePlayer);
        BattleEnemy.EnableEnemyAI = true;
    }

    /// <summary>
    /// The computer stops, and the battle view shows the result screen of the battle's type (its
    /// prefab loaded with the view), which reports the result and leads on from the battle.
    /// </summary>
    public override void FinishBattle()
    {
        if (EnemyAI != null)
        {
            EnemyAI.StopEnemyAI();
        }
        string path = GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.Quest ? BattleResultUIController.QuestBattleResultObjectPass : BattleResultUIController.BattleResultObjectPass;
        if (!CreateBattleResultControl(path))
        {
            return;
        }
        UIManager.GetInstance().StartCoroutine(StartResultUI(IsPlayerWin));
    }

    /// <summary>The result screen starts once it has set itself up (its Start, the next frame).</summary>
    private IEnumerator StartResultUI(bool isWin)
    {
        yield return null;
        if (BattleResultControl != null)
        {
            BattleResultControl.StartUI(isWin, Camera);
        }
    }

    public override void DisposeBattleGameObj()
    {
        if (BattleResultControl != null)
        {
            Object.Destroy(BattleResultControl.gameObject);
        }
        base.DisposeBattleGameObj();
    }
}
