using UnityEngine.SocialPlatforms;

namespace Cute
{
    /// <summary>
    /// What becomes of the achievement requests of AchievementManager.
    /// </summary>
    public interface IAchievementCallback
    {
        void OnReleaseAchievement(bool success);
        void OnProceedAchievement(bool success);
        void OnLoadAchievements(IAchievement[] achievements);
        void OnLoadAchievementDescriptions(IAchievementDescription[] descriptions);
    }
}
