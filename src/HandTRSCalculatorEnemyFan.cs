/*
 * Computes the position, rotation and scale of one opponent card in the fan layout. Unfocus lines
 * the cards up around the hand's x at a fixed height and at the hidden scale. Focus spreads them
 * around x 0, lifts them by the rotation rate and tilts each one by an angle that grows with hand
 * size. Open cards get the open rotation and a different height.
 */
using UnityEngine;

public class HandTRSCalculatorEnemyFan : HandTRSCalculatorBaseEnemy
{
    const float ZOOM_POS_X_COEFFICIENT = 0.04f;
    const float ZOOM_POS_X_ADD = 130f;
    const float ZOOM_POS_Y_COEFFICIENT = 40f;
    const float ZOOM_POS_Y_ADD = -20f;
    const float ZOOM_POS_Z = -35f;

    public HandTRSCalculatorEnemyFan(Vector3 handPos) : base(handPos) {}

    public override void CalcTRS(HandControl.HandState state, int handMax, int handIndex, ref Vector3 retPos, ref Vector3 retRot, ref Vector3 retScale)
    {
        float handIndexRate = 0f;
        float zoomHandIndexRate = 0f;
        float rotationRate = 0f;
        float handAllWidth = CalHandAllWidth(handMax);
        // The fan spans 1.5 degrees per card, so a 6-card hand spans 9 degrees.
        float zoomHandAngle = handMax * 1.5f;

        switch (state)
        {
            case HandControl.HandState.Unfocus:
                CalcParam(handMax, handIndex, ref handIndexRate, ref zoomHandIndexRate, ref rotationRate);
                // This works out to _handPos.x + width * HIDE_SCALE.x * (rate - 0.5), so a rate of
                // 0.5 sits on _handPos.x.
                retPos = new Vector3(_handPos.x + (handAllWidth * HIDE_SCALE.x * handIndexRate) - (handAllWidth * HIDE_SCALE.x * 0.5f), HIDE_POS_Y, 0f);
                retRot = CARD_ROT;
                retScale = HIDE_SCALE;

                if (IsOpenCard())
                {
                    retPos.y = OPEN_NORMAL_POS_Y;
                    retRot.y = OPEN_ROT_Y;
                }
                break;

            case HandControl.HandState.Focus:
                CalcParam(handMax, handIndex, ref handIndexRate, ref zoomHandIndexRate, ref rotationRate);
                retPos = new Vector3((handAllWidth * handIndexRate) - (handAllWidth * 0.5f), (rotationRate * ZOOM_POS_Y_COEFFICIENT) + ZOOM_POS_Y_ADD, ZOOM_POS_Z);
                // The z angle simplifies to rate * A - A / 2. With A = 9, a rate of 0 gives -4.5,
                // 0.5 gives 0 and 1 gives 4.5.
                retRot = new Vector3(CARD_ROT.x, CARD_ROT.y, -((handIndexRate * (-zoomHandAngle)) + (zoomHandAngle * 0.5f)));
                retScale = ZOOM_SCALE;

                if (IsOpenCard())
                {
                    // Focus adds an offset to the computed height, while Unfocus replaces the
                    // height outright.
                    retPos.y += OPEN_ZOOM_POS_OFFSET_Y;
                    retRot.y = OPEN_ROT_Y;
                }
                break;
        }
    }
}
