/*
 * Receives SDK event messages as JSON text and dispatches them by their "event" field. An info
 * event runs the manager's current info handler, and a kick event tells the SDK about the kick and
 * then logs out.
 */
using UnityEngine;
using LitJson;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace NtAas
{
    public class NtAasCallbackMessage : MonoBehaviour
    {
        public void OnAasMsgCallback(string jsonstr)
        {
            log("CallbackMessage - OnAasMsgCallback message: jsonstr=" + jsonstr);
            JsonData json = JsonMapper.ToObject(jsonstr);
            // These explicit JsonData casts expect "event" to hold a string and "code" an int; a
            // value of another type makes the cast throw.
            string eventType = (string)json["event"];
            int eventCode = (int)json["code"];
            JsonData eventData = json["data"];
            if (eventType == NtAasConstant.EventType_AASInfo)
            {
                // EventCode=200表示成功，其他为错误
                NtAasManager.GetInstance().OnInfoMsgCallback();
            }
            else if (eventType == NtAasConstant.EventType_AASKick_Role)
            {
                // 审核SDK要求将玩家账号退出当前登录
                NtAasManager.GetInstance().SendKickRoleMsg();
                NtAasManager.GetInstance().Logout();
            }
        }

        private void log(string msg)
        {
        }
    }
}
