/*
 * Sends a free battle's finish and fills Wizard.Data.FreeMatchFinish.data from the reply. The
 * endpoint follows the current format, or the AI network variant when the game runs against the
 * AI.
 */
using Wizard;

using System;
using Wizard.Scripts.Network;

namespace Wizard
{
    public class FreeBattleFinishTask : FinishTaskBase
    {
        /// <summary>
        /// FreeMatchFinish API用のタスク
        /// </summary>
        public FreeBattleFinishTask()
        {

            switch ( Wizard.Data.CurrentFormat )
            {
                case Format.Rotation:
                    type = ApiType.Type.FreeMatchFinishRotation;
                    break;
                case Format.Unlimited:
                    type = ApiType.Type.FreeMatchFinishUnlimited;
                    break;
                case Format.PreRotation:
                    type = ApiType.Type.FreeMatchFinishPreRotation;
                    break;
            }

            // Clears the previous result before sending, so an error never leaves stale data
            // behind.
            Wizard.Data.FreeMatchFinish.data = null;

            // This runs after the switch and replaces its choice. Here PreRotation maps to the
            // unlimited AI endpoint, because only Rotation is checked.
            if (GameMgr.GetIns().IsAINetwork)
                type = Wizard.Data.CurrentFormat == Format.Rotation ? 
                ApiType.Type.NtAIRotationFreeBattleFinish : ApiType.Type.NtAIUnlimitedFreeBattleFinish;
        }

        /// <summary>
        /// リザルト情報を取得する
        /// </summary>
        protected override int Parse()
        {
            int eResult = base.Parse();

            if (IsEffectiveErrorCode(eResult))
            {
                return eResult;
            }

            // A fresh detail object is created even when the reply has no data, so readers find an
            // empty object rather than null.
            Wizard.Data.FreeMatchFinish.data = new FreeMatchFinishDetail();

            if (IsResponseDataExist(ResponseData))
            {
                new BattleFinishResponsProcessing().Processing(ResponseData , Wizard.Data.FreeMatchFinish.data);
            }

            return (eResult);
        }
    }
}
