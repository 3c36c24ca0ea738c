using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// What a leader's life is worth: every point counts more the lower the life gets.
	/// </summary>
	public static class AILeaderLifeEvaluationUtility
	{
		private const float LIFE_WEIGHT = 20f;

		public static float GetLifeValue(int life)
		{
			return life <= 0 ? 0f : LIFE_WEIGHT * Mathf.Log(1f + life);
		}

		/// <summary>
		/// What changing a leader's life from one value to another is worth to the owner's side: the
		/// gain for its own leader, the loss for the opposing one.
		/// </summary>
		public static float Evaluate(int newLife, int oldLife, bool isTargetAlly, bool isOwnerAlly)
		{
			float change = GetLifeValue(newLife) - GetLifeValue(oldLife);
			return isTargetAlly == isOwnerAlly ? change : -change;
		}
	}
}
