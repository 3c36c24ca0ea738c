/*
 * Lays out the player's hand as a flat row with fixed rotation and no tilt, using its own heights
 * and zoom scale while a battle is being watched.
 */
using UnityEngine;

public class HandTRSCalculatorPlayerFlat : HandTRSCalculatorBasePlayer
{
	private const float ZOOM_POS_X_COEFFICIENT = 0.05f;

	private const float ZOOM_POS_X_ADD = 65f;

	private const float ZOOM_POS_Y = 115f;

	private const float ZOOM_POS_Y_WATCH = 64f;

	public HandTRSCalculatorPlayerFlat(Vector3 handPos)
		: base(handPos)
	{
	}

	public override void CalcTRS(HandControl.HandState state, int handMax, int handIndex, ref Vector3 retPos, ref Vector3 retRot, ref Vector3 retScale)
	{
		float indexRate = 0f;
		float handWidth = CalHandAllWidth(handMax);
		switch (state)
		{
		case HandControl.HandState.Unfocus:
		{
			indexRate = CalcHandIndexRate(handMax, handIndex);
			float posY;
			if (GameMgr.GetIns().IsWatchBattle)
			{
				posY = HIDE_POS_Y_WATCH;
			}
			else
			{
				posY = HIDE_POS_Y;
			}
			// The same compact row as the fan layout, at height 23 while watching and 40
			// otherwise.
			retPos = new Vector3(_handPos.x + (handWidth * HIDE_SCALE.x * indexRate - handWidth * HIDE_SCALE.x * 0.5f), posY, HIDE_POS_Z);
			retRot = CARD_ROT;
			retScale = HIDE_SCALE;
			break;
		}
		case HandControl.HandState.Focus:
		{
			indexRate = CalcHandIndexRate(handMax, handIndex);
			float posY;
			if (GameMgr.GetIns().IsWatchBattle)
			{
				posY = ZOOM_POS_Y_WATCH;
			}
			else
			{
				posY = ZOOM_POS_Y;
			}
			// Width grows 5% per card and the row shifts right by 65: 4 cards give 600 times 1.2,
			// or 720, so x runs from -295 to 425. Height is a fixed 115, or 64 while watching, and
			// scale is 1.2 or 1.1 to match.
			retPos = new Vector3(handWidth * (1f + (float)handMax * ZOOM_POS_X_COEFFICIENT) * indexRate - handWidth * (1f + (float)handMax * ZOOM_POS_X_COEFFICIENT) * 0.5f + ZOOM_POS_X_ADD, posY, ZOOM_POS_Z);
			retRot = CARD_ROT;
			if (GameMgr.GetIns().IsWatchBattle)
			{
				retScale = ZOOM_SCALE_WATCH;
			}
			else
			{
				retScale = ZOOM_SCALE;
			}
			break;
		}
		}
	}
}
