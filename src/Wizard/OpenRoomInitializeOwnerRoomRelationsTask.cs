/*
 * Selects the OpenRoomInitializeOwnerRoomRelations endpoint, and sets no parameters and no custom
 * parsing.
 */
using System;

namespace Wizard
{
    public class OpenRoomInitializeOwnerRoomRelationsTask : BaseTask
    {
        #region methods
        public OpenRoomInitializeOwnerRoomRelationsTask()
        {
            type = ApiType.Type.OpenRoomInitializeOwnerRoomRelations;
        }
        #endregion
    }
}
