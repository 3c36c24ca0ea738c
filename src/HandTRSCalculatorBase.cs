/*
 * Base for calculators that return a hand card's position, rotation and scale through ref
 * parameters from the hand state, card count and index; subclasses share the hand origin and the
 * capped hand width.
 */
using UnityEngine;

public abstract class HandTRSCalculatorBase
{
	protected const float HAND_ALL_WIDTH = 700f;

	protected const float CARD_WIDTH = 200f;

	protected readonly Vector3 _handPos = Vector3.zero;

	public abstract void CalcTRS(HandControl.HandState state, int handMax, int handIndex, ref Vector3 retPos, ref Vector3 retRot, ref Vector3 retScale);

	public HandTRSCalculatorBase(Vector3 handPos)
	{
		_handPos = handPos;
	}

	/// <summary>
	/// One card width per gap, capped at 700: 3 cards give 400, 5 cards give 700.
	/// </summary>
	protected float CalHandAllWidth(int handMax)
	{
		return Mathf.Min(200f * (float)(handMax - 1), 700f);
	}
}
