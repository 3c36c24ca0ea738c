/*
 * Adds player-hand constants, with separate values for watch mode, and index-to-curve helpers
 * whose rate runs left to right.
 */
using UnityEngine;

public abstract class HandTRSCalculatorBasePlayer : HandTRSCalculatorBase
{
	protected static readonly Vector3 CARD_ROT = new Vector3(0f, -5f, 0f);

	protected const float HIDE_POS_Z = 0f;

	protected const float HIDE_POS_Y = 40f;

	protected const float HIDE_POS_Y_WATCH = 23f;

	protected static readonly Vector3 HIDE_SCALE = new Vector3(0.7f, 0.7f, 0.7f);

	protected const float ZOOM_POS_Z = -30f;

	protected static readonly Vector3 ZOOM_SCALE = new Vector3(1.2f, 1.2f, 1.2f);

	protected static readonly Vector3 ZOOM_SCALE_WATCH = new Vector3(1.1f, 1.1f, 1.1f);

	public HandTRSCalculatorBasePlayer(Vector3 handPos)
		: base(handPos)
	{
	}

	/// <summary>
	/// Index 0 gives 0 and the last index gives 1; with 5 cards index 1 gives 0.25. A single card
	/// gives 0.
	/// </summary>
	protected float CalcHandIndexRate(int handMax, int handIndex)
	{
		if (handMax > 1)
		{
			return (float)handIndex / (float)(handMax - 1);
		}
		return 0f;
	}

	/// <summary>
	/// Both halves use easeOutQuad here. retT3 is 1 minus T2's doubled distance from 0.5, so it is
	/// 1 when T2 is 0.5 and falls toward the ends: a T2 of 0.25 gives 0.5.
	/// </summary>
	protected void CalcParam(int handMax, int handIndex, ref float retRateLtoR, ref float retT2, ref float retT3)
	{
		retRateLtoR = CalcHandIndexRate(handMax, handIndex);
		if (retRateLtoR < 0.5f)
		{
			retT2 = MotionUtils.GetEase(retRateLtoR * 2f, MotionUtils.EaseType.easeOutQuad) * 0.5f;
		}
		else
		{
			retT2 = MotionUtils.GetEase(retRateLtoR * 2f - 1f, MotionUtils.EaseType.easeOutQuad) * 0.5f + 0.5f;
		}
		retT3 = 1f - Mathf.Abs(retT2 - 0.5f) * 2f;
	}
}
