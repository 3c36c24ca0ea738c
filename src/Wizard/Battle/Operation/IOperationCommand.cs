using Wizard.Battle.Recovery;

namespace Wizard.Battle.Operation
{
    /// <summary>操作コマンドインターフェース</summary>
    public interface IOperationCommand
    {
        /// <summary>操作をする。</summary>
        void Operation( BattleManagerBase battleMgr );
    }
}
