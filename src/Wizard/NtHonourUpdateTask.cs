/*
 * Sends one honour id to the honour update API and returns the base parse result without reading
 * the reply, so the caller acts on the result code alone.
 */
using UnityEngine;
using LitJson;
using Cute;

namespace Wizard
{
    public class NtHonourUpdateTask : BaseTask
    {
        public NtHonourUpdateTask()
        {
            type = ApiType.Type.NtHonourUpdate;
        }

        public void SetParameter(int honour_id)
        {
            NtHonourUpdateTaskParam param = new NtHonourUpdateTaskParam();
            param.honour_id = honour_id;
            Params = param;
        }

        protected override int Parse()
        {
            int result_code = base.Parse();
            return result_code;
        }

        public class NtHonourUpdateTaskParam : BaseParam
        {
            public int honour_id;
        }
    }
}
