/*
 * Parses a mission answer holding two missions and checks what each UserMission keeps.
 */
using LitJson;
using Wizard;
using Xunit;

namespace Wizard.Tests.Data
{
    /// <summary>
    /// The mission answer: each mission keeps its progress and the first of its rewards.
    /// </summary>
    public sealed class MissionInfoDetailTests
    {
        [Fact]
        public void MissionsKeepProgressAndTheirFirstReward()
        {
            JsonData data = JsonMapper.ToObject(
                "{\"user_mission_list\":[" +
                "{\"mission_name\":\"Win 3\",\"require_number\":3,\"total_count\":\"2\"," +
                "\"reward_list\":[{\"reward_type\":5,\"reward_detail_id\":900001,\"reward_number\":100},{\"reward_type\":1,\"reward_detail_id\":1,\"reward_number\":1}]}," +
                "{\"mission_name\":\"Play\",\"require_number\":1,\"total_count\":1,\"reward_list\":[]}]}");

            var detail = new MissionInfoDetail(data);

            Assert.Equal(2, detail.user_mission_list.Count);
            UserMission first = detail.user_mission_list[0];
            Assert.Equal("Win 3", first.mission_name);
            // total_count arrives as the string "2" and is read as the int 2.
            Assert.Equal(2, first.total_count);
            // Only the first entry of reward_list fills reward_type, the goods id taken from
            // reward_detail_id and reward_number. The second reward is dropped.
            Assert.Equal(5, first.reward_type);
            Assert.Equal(900001L, first.RewardUserGoodsId);
            Assert.Equal(100, first.reward_number);
            // An empty reward list leaves reward_type at 0.
            Assert.Equal(0, detail.user_mission_list[1].reward_type);
        }
    }
}
