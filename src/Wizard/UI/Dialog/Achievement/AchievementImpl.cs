using System;
using Cute;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Wizard.UI.Dialog.Achievement
{
	/// <summary>
	/// The platform's achievements from the other menu: shows them, signing the player in to
	/// the platform first when needed, and keeps what the platform reports.
	/// </summary>
	public class AchievementImpl : IAchievementCallback
	{
		public static readonly AchievementImpl instance = new AchievementImpl();

		public IAchievement[] Achievements { get; private set; }
		public IAchievementDescription[] Descriptions { get; private set; }

		private AchievementImpl()
		{
			Achievements = new IAchievement[0];
			Descriptions = new IAchievementDescription[0];
		}

		/// <summary>
		/// Shows the achievements; onFinish gets whether the player is signed in to the
		/// platform, so the menu can show the sign-in state.
		/// </summary>
		public void ShowAchievements(Action<bool> onFinish)
		{
			AchievementManager.Initialize(this);
			SocialServiceUtility social = SocialServiceUtility.Instance;
			if (social != null && social.IsLoggedIn)
			{
				AchievementManager.LoadAchievements();
				AchievementManager.ShowAchievementsUI();
				onFinish.Call(true);
				return;
			}
			if (social == null)
			{
				onFinish.Call(false);
				return;
			}
			social.SignIn(success =>
			{
				if (success)
				{
					AchievementManager.LoadAchievements();
					AchievementManager.ShowAchievementsUI();
				}
				onFinish.Call(success);
			});
		}

		public void OnReleaseAchievement(bool success)
		{
			if (!success)
			{
				Debug.LogWarning("AchievementImpl: an achievement could not be released");
			}
		}

		public void OnProceedAchievement(bool success)
		{
			if (!success)
			{
				Debug.LogWarning("AchievementImpl: an achievement's progress could not be reported");
			}
		}

		public void OnLoadAchievements(IAchievement[] achievements)
		{
			Achievements = achievements ?? new IAchievement[0];
		}

		public void OnLoadAchievementDescriptions(IAchievementDescription[] descriptions)
		{
			Descriptions = descriptions ?? new IAchievementDescription[0];
		}
	}
}
