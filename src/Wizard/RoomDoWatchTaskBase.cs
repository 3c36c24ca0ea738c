/*
 * On a successful watch response, updates the global admin flags and sets the battle card master
 * id from the response. An admin gets both flags. For anyone else HasAuthAdmin is cleared, and
 * IsAdmin is true only when both is_open_hand flags are 1.
 */
using LitJson;

namespace Wizard
{
    public class RoomDoWatchTaskBase : BaseTask
    {
        protected override int Parse()
        {
            int ret = base.Parse();
            if (ret != (int)NetworkDefine.ResultCode.SUCCESS)
            {
                return ret;
            }

            // data is read without a key check, and so is card_master_id further down, for admins
            // and others alike.
            var data = ResponseData["data"];
            bool isAdmin = false;
            if (data.Keys.Contains("is_admin"))
            {
                isAdmin = data["is_admin"].ToBoolean();
            }

            // 管理者と自分の管理者権限を更新
            if (isAdmin)
            {
                GameMgr.GetIns().IsAdmin = true;
                GameMgr.GetIns().HasAuthAdmin = true;
            }
            else
            {
                GameMgr.GetIns().HasAuthAdmin = false;
                if (data.Keys.Contains("is_open_hand_owner") && data.Keys.Contains("is_open_hand_guest"))
                {
                    int is_open_hand_owner = data["is_open_hand_owner"].ToInt();
                    int is_open_hand_guest = data["is_open_hand_guest"].ToInt();

                    GameMgr.GetIns().IsAdmin = (is_open_hand_owner == 1 && is_open_hand_guest == 1) ? true : false;
                }
                else
                {
                    GameMgr.GetIns().IsAdmin = false;
                }
            }


            // カードマスター情報の読み込み
            CardMaster.SetBattleCardMasterId(data["card_master_id"].ToInt());

            return ret;
        }
    }
}
