/*
 * Sends the player's chosen mission receive type as its integer enum value. SetParameter builds
 * the only parameter, and since Parse is not overridden, responses get only base class handling.
 */
namespace Wizard
{
    using LitJson;

    /// <summary>
    /// ミッション受取り状態セット
    /// </summary>
    public class MissionChangeReceiveSettingTask : BaseTask
    {
        public MissionChangeReceiveSettingTask()
        {
            type = ApiType.Type.MissionChangeReceiveSetting;
        }

        public class MissionChangeReceiveSettingTaskParam : BaseParam
        {
            public int mission_receive_type;
        }

        public void SetParameter(MissionInfoDetail.eMissionReceiveType missionReceiveType)
        {
            var param = new MissionChangeReceiveSettingTaskParam();
            param.mission_receive_type = (int)missionReceiveType;

            Params = param;
        }
    }
}
