/*
 * Issues the room abort recovery call with no parameters and default response handling.
 */
using LitJson;
using System;

namespace Wizard
{
    public class RoomAbortRecoveryTask : BaseTask
    {
        public RoomAbortRecoveryTask() : base()
        {
            type = ApiType.Type.RoomAbortRecovery;
        }
    }
}
