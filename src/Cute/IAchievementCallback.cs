using UnityEngine.SocialPlatforms;

namespace Cute
{
	/// <summary>
	/// What AchievementManager reports back: the outcome of each report and the achievements
	/// and their descriptions loaded.
	/// </summary>
	public interface IAchievementCallback
	{
		void OnReleaseAchievement(bool success);

		void OnProceedAchievement(bool success);

		void OnLoadAchievements(IAchievement[] achievements);

		void OnLoadAchievementDescriptions(IAchievementDescription[] descriptions);
	}
}
