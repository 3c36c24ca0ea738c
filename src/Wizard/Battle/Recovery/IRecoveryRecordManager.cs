/*
 * Records battle data for recovery: setup with seed, battle type and background, skill targets,
 * and a mulligan start-time event.
 */
using System.Collections.Generic;

namespace Wizard.Battle.Recovery
{
    public interface IRecoveryRecordManager
    {
        /// <summary>
        /// bgmId defaults to "NONE" when omitted.
        /// </summary>
        void SetupRecording( BattleManagerBase battleMgr, DataMgr.BattleType battleType, int randomSeed, int backGroundId
            ,string bgmId = "NONE" );
        void RecordSkillTarget( IEnumerable<BattleCardBase> targetCards );
        void SetupMulliganStartTimeRecorderEvent( BattleManagerBase battleMgr );
    }
} // namespace Wizard.Battle.Recovery
