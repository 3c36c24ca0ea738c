/*
 * Sends a replay-share request for one battle. SetParameter wraps the battle id in the task's
 * parameter object, and Parse passes the base result through unchanged.
 */
using System;

using Cute;
using LitJson;

using UnityEngine;
using UnityEngine.Networking;

namespace Wizard
{
    public class ReplayShareTask : BaseTask
    {
        public class ReplayShareTaskParam : BaseParam
        {
            public long battle_id;
        }

        public ReplayShareTask()
        {
            type = ApiType.Type.ReplayShare;
        }

        public void SetParameter(long battle_id)
        {
            ReplayShareTaskParam param = new ReplayShareTaskParam();
            param.battle_id = battle_id;
            Params = param;
        }

        /// <summary>
        /// Nothing from the response is stored, so callers see only the base result code.
        /// </summary>
        protected override int Parse()
        {
            int result = base.Parse();

            return result;
        }
    }
}
