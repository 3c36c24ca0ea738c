/*
 * Read-only data for one login bonus: background image, title, reward list with this time's index,
 * next-reward and next-lap flags, and start and end dates.
 */
using System;
using System.Collections.Generic;

using Reward = Wizard.Scripts.Network.Data.TaskData.Arena.Reward;

namespace Wizard.UI.LoginBonus
{
    public interface IBaseData
    {
        string BgImageName { get; }
        string Title { get; }
        List<Reward> RewardList { get; }
        int ThisTimeRewardIndex { get; }
        bool IsExistNextTimeReward { get; }
        bool IsExistNextLap { get; }
        DateTime StartDate { get; }
        DateTime EndDate { get; }
    }
}
