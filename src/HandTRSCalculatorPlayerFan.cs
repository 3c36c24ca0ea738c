/*
 * Lays out the player's hand as a fan: unfocused cards sit small in a row, while focused cards
 * spread wider, rise toward the middle and tilt outward, with the x rotation taken from the battle
 * camera.
 */
using UnityEngine;

public class HandTRSCalculatorPlayerFan : HandTRSCalculatorBasePlayer
{
	private const float ZOOM_POS_X_COEFFICIENT = 0.04f;

	private const float ZOOM_POS_X_ADD = 130f;

	private const float ZOOM_POS_Y_COEFFICIENT = 40f;

	private const float ZOOM_POS_Y_ADD = 40f;

	private const float ZOOM_ROT_Y = -5f;

	private readonly BattleCamera _battleCamera;

	public HandTRSCalculatorPlayerFan(Vector3 handPos, BattleCamera battleCamera)
		: base(handPos)
	{
		_battleCamera = battleCamera;
	}

	public override void CalcTRS(HandControl.HandState state, int handMax, int handIndex, ref Vector3 retPos, ref Vector3 retRot, ref Vector3 retScale)
	{
		float retRateLtoR = 0f;
		float retT = 0f;
		float retT2 = 0f;
		float handWidth = CalHandAllWidth(handMax);
		float tiltSpread = (float)handMax * 1.5f;
		switch (state)
		{
		case HandControl.HandState.Unfocus:
			CalcParam(handMax, handIndex, ref retRateLtoR, ref retT, ref retT2);
			// With 3 cards the width is 400, scaled to 280, so rates 0, 0.5 and 1 give offsets of
			// -140, 0 and 140 from the hand origin.
			retPos = new Vector3(_handPos.x + (handWidth * HIDE_SCALE.x * retRateLtoR - handWidth * HIDE_SCALE.x * 0.5f), HIDE_POS_Y, HIDE_POS_Z);
			retRot = CARD_ROT;
			retScale = HIDE_SCALE;
			break;
		case HandControl.HandState.Focus:
			CalcParam(handMax, handIndex, ref retRateLtoR, ref retT, ref retT2);
			// Width grows 4% per card and the row shifts right by 130: 5 cards give 840, so x runs
			// from -290 to 550. retT2 holds CalcParam's third value, lifting middle cards toward
			// 80 and end cards toward 40.
			retPos = new Vector3(handWidth * (1f + (float)handMax * ZOOM_POS_X_COEFFICIENT) * retRateLtoR - handWidth * (1f + (float)handMax * ZOOM_POS_X_COEFFICIENT) * 0.5f + ZOOM_POS_X_ADD, retT2 * ZOOM_POS_Y_COEFFICIENT + ZOOM_POS_Y_ADD, ZOOM_POS_Z);
			// Z tilt runs from plus half the spread at the left to minus half at the right: 4
			// cards give a spread of 6, so 3 down to -3.
			retRot = new Vector3(_battleCamera.BattleCameraRot.x, ZOOM_ROT_Y, retRateLtoR * (0f - tiltSpread) + tiltSpread * 0.5f);
			retScale = ZOOM_SCALE;
			break;
		}
	}
}
