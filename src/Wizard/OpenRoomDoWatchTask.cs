/*
 * Sends a do-watch request with a room id and an optional watched viewer id, which defaults to 0.
 * After a successful base parse it updates GameMgr. An is_admin response sets both IsAdmin and
 * HasAuthAdmin. Otherwise HasAuthAdmin is cleared, and IsAdmin follows the two open-hand flags
 * when both are present and becomes false when they are not.
 */
using System;

namespace Wizard
{
    public class OpenRoomDoWatchTask : RoomDoWatchTaskBase
    {
        #region classes
        public class OpenRoomDoWatchTaskParam : BaseParam
        {
            public string room_id;
            public int oc_watch_viewer_id;
        }
        #endregion

        #region methods
        public OpenRoomDoWatchTask()
        {
            type = ApiType.Type.OpenRoomDoWatch;
        }

        public void SetParameter(string roomId, int oc_watch_viewer_id = 0)
        {
            var param = new OpenRoomDoWatchTaskParam();
            param.room_id = roomId;
            param.oc_watch_viewer_id = oc_watch_viewer_id;
            Params = param;
        }

        protected override int Parse()
        {
            int result = base.Parse();
            if (result != (int)Result.OK)
                return result;

            var data = ResponseData["data"];
            // Defaults to false when is_admin is absent.
            bool is_admin = false;
            if (data.Keys.Contains("is_admin"))
            {
                is_admin = data["is_admin"].ToBoolean();
            }

            if (is_admin)
            {
                GameMgr.GetIns().IsAdmin = true;
                GameMgr.GetIns().HasAuthAdmin = true;   // フルアウターの権限を持つパターン
            }
            else
            {
                GameMgr.GetIns().HasAuthAdmin = false;  // フルアウターの権限を持たないパターン

                if (data.Keys.Contains("is_open_hand_owner") && data.Keys.Contains("is_open_hand_guest"))  // 公開手札フラグが含まれていればここで統合し即時で入れる
                {
                    int is_owner_open = data["is_open_hand_owner"].ToInt();
                    int is_guest_open = data["is_open_hand_guest"].ToInt();

                    // Example: owner 1 and guest 1 give true, while owner 1 and guest 0 give
                    // false.
                    GameMgr.GetIns().IsAdmin = is_owner_open == 1 && is_guest_open == 1;
                }
                else
                {
                    GameMgr.GetIns().IsAdmin = false;
                }
            }
            return result;
        }
        #endregion
    }
}
