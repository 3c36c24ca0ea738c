/*
 * Lays out the opponent's hand cards. The layout calculator is the flat one in watch mode and
 * otherwise flat or fan as asked. RearrangeHand drops cards that have entered the play queue or
 * are hidden from the hand view. It then calls RecalculateTRS with the remaining count before
 * reading _cardPos, _cardRot and _cardScale at each card's index, so the slots follow list order.
 * Each card is tweened, or snapped when time is not positive. HideHand does nothing for this side.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Wizard.Battle.View;

public class HandControlEnemy : HandControl
{
    private static readonly Vector3 HAND_POS_ENEMY = new Vector3(-500f, 530f, 2f);

    public override Vector3 BaseHandPos { get { return HAND_POS_ENEMY; } }

    public HandControlEnemy(GameObject gameObject, BattleCamera battleCamera) : base(gameObject, battleCamera) { }

    protected override HandTRSCalculatorBase CreateHandCardTRSCalculator(ArrangeType type)
    {
        // In watch mode the requested type is ignored and the flat layout is always used.
        if (GameMgr.GetIns().IsWatchBattle)
        {
            type = ArrangeType.Flat;
        }

        if (type == ArrangeType.Flat)
        {
            return new HandTRSCalculatorEnemyFlat(this.BaseHandPos);
        }
        else
        {
            return new HandTRSCalculatorEnemyFan(this.BaseHandPos);
        }
    }

    public override void RearrangeHand(float time, List<IBattleCardView> battleCardViewList)
    {
        var targetList = battleCardViewList.Where(c => c._hasCardEnteredPlayQueue == false).ToList();
		targetList = targetList.FindAll( cardView => cardView.isHiddenFromHandView == false );

        int index = 0;// ターゲットカードのインデックス情報
        GameObject go;

        // Must run before the loop, because the loop indexes the slot arrays by position in the
        // filtered list.
        RecalculateTRS(targetList.Count());

        foreach (IBattleCardView cardView in targetList)
        {
            go = cardView.GameObject;

            // Stopping and destroying every iTween component first keeps a tween still running
            // from an earlier call from pulling the card toward an old slot.
            iTween.Stop(go);
            iTween[] itweens = go.GetComponents<iTween>();
            foreach (iTween itw in itweens)
            {
                GameObject.DestroyImmediate(itw);
            }

            // A time of zero or less takes the else branch and places the card at once with no
            // tween.
            if (time > 0f)
            {
                iTween.MoveTo(go,
                    iTween.Hash("position", this._cardPos[index],
                                "time", time,
                                "islocal", true,
                                "easetype", iTween.EaseType.easeInOutQuad));
                iTween.RotateTo(go,
                    iTween.Hash("rotation", this._cardRot[index],
                                "time", time,
                                "islocal", true,
                                "easetype", iTween.EaseType.easeInOutQuad));
                // Scale eases with easeInExpo while position and rotation use easeInOutQuad, so
                // size changes late in the move.
                iTween.ScaleTo(go,
                    iTween.Hash("scale", this._cardScale[index],
                                "time", time,
                                "islocal", true,
                                "easetype", iTween.EaseType.easeInExpo));
            }
            else
            {
                go.transform.localPosition = this._cardPos[index];
                // The slot rotation is kept as Euler angles and converted here for the snap path.
                go.transform.localRotation = Quaternion.Euler(this._cardRot[index]);
                go.transform.localScale = this._cardScale[index];
            }

            ++index;
        }
    }

    public override void HideHand(float time, List<IBattleCardView> battleCardViewList)
    {
    }
}
