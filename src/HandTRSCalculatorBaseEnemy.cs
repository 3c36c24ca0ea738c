/*
 * Adds enemy-hand constants and the index-to-curve helpers, whose rate runs right to left;
 * IsOpenCard decides whether the enemy's cards are face up for the viewer.
 */
using UnityEngine;

public abstract class HandTRSCalculatorBaseEnemy : HandTRSCalculatorBase
{
	protected static readonly Vector3 HIDE_SCALE = new Vector3(0.7f, 0.7f, 0.7f);

	protected static readonly Vector3 ZOOM_SCALE = new Vector3(1.1f, 1.1f, 1.1f);

	protected static readonly Vector3 CARD_ROT = new Vector3(0f, 183f, 0f);

	protected float OPEN_ROT_Y = -3f;

	protected const float HIDE_POS_Y = -7.5f;

	protected const float HIDE_POS_Z = 0f;

	protected float OPEN_NORMAL_POS_Y = -47.5f;

	protected float OPEN_ZOOM_POS_OFFSET_Y = -130f;

	public HandTRSCalculatorBaseEnemy(Vector3 handPos)
		: base(handPos)
	{
	}

	/// <summary>
	/// Index 0 maps to 1 and the last index to 0; with 5 cards index 1 gives 0.75. A single card
	/// gives 0.
	/// </summary>
	protected float CalcHandIndexRate(int handMax, int handIndex)
	{
		if (handMax > 1)
		{
			return 1f - (float)handIndex / (float)(handMax - 1);
		}
		return 0f;
	}

	/// <summary>
	/// retT2 bends the rate with easeOutQuad below 0.5 and easeInQuad from 0.5 up; the first half's
	/// eased value is scaled by 0.5, the second's by 0.5 plus 0.5. retT3 is T2's distance from 0.5
	/// doubled, so a T2 of 0.25 gives 0.5.
	/// </summary>
	protected void CalcParam(int handMax, int handIndex, ref float retRateRtoL, ref float retT2, ref float retT3)
	{
		retRateRtoL = CalcHandIndexRate(handMax, handIndex);
		if (retRateRtoL < 0.5f)
		{
			retT2 = MotionUtils.GetEase(retRateRtoL * 2f, MotionUtils.EaseType.easeOutQuad) * 0.5f;
		}
		else
		{
			retT2 = MotionUtils.GetEase(retRateRtoL * 2f - 1f, MotionUtils.EaseType.easeInQuad) * 0.5f + 0.5f;
		}
		retT3 = Mathf.Abs(retT2 - 0.5f) * 2f;
	}

	/// <summary>
	/// False when watching a fast competition in self mode as a non-admin; otherwise true only
	/// during admin watch.
	/// </summary>
	protected bool IsOpenCard()
	{
		if (OCFastCompetitionManager.GetInstance().IsWatchBattle && OCFastCompetitionManager.GetInstance().OCFastWatchType == OCFastCompetitionManager.E_FAST_COMPETITION_TYPE_WATCH.SELF && !GameMgr.GetIns().IsAdmin)
		{
			return false;
		}
		if (GameMgr.GetIns().IsAdminWatch)
		{
			return true;
		}
		return false;
	}
}
