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
		float num = 0f;
		float num2 = CalHandAllWidth(handMax);
		switch (state)
		{
		case HandControl.HandState.Unfocus:
		{
			num = CalcHandIndexRate(handMax, handIndex);
			float num4;
			// Watch mode lowers the resting row from 40 to 23.
			if (GameMgr.GetIns().IsWatchBattle)
			{
				num4 = 23f;
			}
			else
			{
				num4 = 40f;
			}
			retPos = new Vector3(_handPos.x + (num2 * HIDE_SCALE.x * num - num2 * HIDE_SCALE.x * 0.5f), num4, 0f);
			retRot = CARD_ROT;
			retScale = HIDE_SCALE;
			break;
		}
		case HandControl.HandState.Focus:
		{
			num = CalcHandIndexRate(handMax, handIndex);
			float num3;
			if (GameMgr.GetIns().IsWatchBattle)
			{
				num3 = 64f;
			}
			else
			{
				num3 = 115f;
			}
			// The width grows 5% per card and is centred at x 65. For example, 4 cards span 720,
			// from -295 to 425.
			retPos = new Vector3(num2 * (1f + (float)handMax * 0.05f) * num - num2 * (1f + (float)handMax * 0.05f) * 0.5f + 65f, num3, -30f);
			retRot = CARD_ROT;
			// Watch mode zooms to 1.1 instead of 1.2.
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
