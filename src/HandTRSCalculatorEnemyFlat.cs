/*
 * Computes the position, rotation and scale of one opponent card in the flat layout. Unfocus
 * matches the fan layout's unfocused row. Focus spreads the cards over a width that grows with
 * hand size, shifted left, at a fixed height and depth.
 */
using UnityEngine;

public class HandTRSCalculatorEnemyFlat : HandTRSCalculatorBaseEnemy
{
    const float ZOOM_POS_X_COEFFICIENT = 0.05f;
    const float ZOOM_POS_X_ADD = -80f;
    const float ZOOM_POS_Y = -130f;
    const float ZOOM_POS_Z = -35f;

    public HandTRSCalculatorEnemyFlat(Vector3 handPos) : base(handPos) {}

    public override void CalcTRS(HandControl.HandState state, int handMax, int handIndex, ref Vector3 retPos, ref Vector3 retRot, ref Vector3 retScale)
    {
        float indexRate = 0f;
        float handAllWidth = CalHandAllWidth(handMax);

        switch (state)
        {
            case HandControl.HandState.Unfocus:
                indexRate = CalcHandIndexRate(handMax, handIndex);
                retPos = new Vector3(_handPos.x + (handAllWidth * HIDE_SCALE.x * indexRate) - (handAllWidth * HIDE_SCALE.x * 0.5f), HIDE_POS_Y, 0f);
                retRot = CARD_ROT;
                retScale = HIDE_SCALE;

                if (IsOpenCard())
                {
                    retPos.y = OPEN_NORMAL_POS_Y;
                    retRot.y = OPEN_ROT_Y;
                }
                break;

            case HandControl.HandState.Focus:
                indexRate = CalcHandIndexRate(handMax, handIndex);
                // The width is stretched by 1 + handMax * 0.05, for example 1.2 with four cards.
                // The row is then centred on -80, which is where a rate of 0.5 lands.
                retPos = new Vector3((handAllWidth * (1 + handMax * ZOOM_POS_X_COEFFICIENT) * indexRate) - (handAllWidth * (1 + handMax * ZOOM_POS_X_COEFFICIENT) * 0.5f) + ZOOM_POS_X_ADD , ZOOM_POS_Y, ZOOM_POS_Z);
                retRot = CARD_ROT;
                retScale = ZOOM_SCALE;

                if (IsOpenCard())
                {
                    // Focused open cards keep the fixed zoom height, and only the Y rotation
                    // changes.
                    retRot.y = OPEN_ROT_Y;
                }
                break;
        }
    }
}
