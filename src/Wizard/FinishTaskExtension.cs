using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// What the tasks that report a battle's end do when the report fails.
    /// </summary>
    public static class FinishTaskExtension
    {
        /// <summary>
        /// When the battle has ended here (or is gone), its recovery file is deleted, so the next
        /// start does not resume a battle that is over.
        /// </summary>
        public static void DeleteRecoveryFileIfBattleAlreadyEnded(this BaseTask task, int result)
        {
            BattleManagerBase battle = BattleManagerBase.GetIns();
            if (battle == null || battle.IsBattleEnd)
            {
                Debug.LogWarning(task.type + " failed (" + result + "); the recovery file of the ended battle is deleted");
                Wizard.Battle.Recovery.RecoveryRecordManagerBase.DeleteRecoveryFile();
            }
        }
    }
}
