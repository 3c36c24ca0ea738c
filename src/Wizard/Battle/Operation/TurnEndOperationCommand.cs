namespace Wizard.Battle.Operation
{
    /// <summary>The side whose turn it is ends it; what starts the next turn is the caller's.</summary>
    public class TurnEndOperationCommand : IOperationCommand
    {
        public void Operation(BattleManagerBase battleMgr)
        {
            battleMgr.VfxMgr.RegisterSequentialVfx(battleMgr.OperateMgr.TurnEndOperation(battleMgr.TurnPlayer.IsPlayer));
        }
    }
}
