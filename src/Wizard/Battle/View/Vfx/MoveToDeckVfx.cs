/*
 * Animates cards going to a deck holder. Each card turns to local rotation (0, 180, z) and waits,
 * moves to the card holder and waits, then has its tweens stopped and is hidden. All cards animate
 * in parallel, and only the first card also gets a trail effect that travels beside it. During
 * recovery the constructor registers nothing, and steps that run in recovery snap the transform
 * instead of tweening.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
  public class MoveToDeckVfx : SequentialVfxPlayer
  {
    private const float MAX_Z_POSITION_MULTIPLIER = 7;
    private const float CARD_ROT_Z_PLAYER = 280f;
    private const float CARD_ROT_Z_OPPONENT = -100f;

    protected const float CARD_TURN_TIME = 0.2f;
    protected const float CARD_MOVE_TIME = 0.2f;
    const float EFFECT_ROTATE_DIFF = 5f;
    /// <summary>
    /// Chooses the holder and rotation; it must be set before CreateCardMove runs, since both
    /// getters read it.
    /// </summary>
    private bool _isPlayer;

    private Vector3 GetCardHolderPos => _isPlayer ? BattleManagerBase.GetIns().CardHolder.transform.position : BattleManagerBase.GetIns().ECardHolder.transform.position;
    /// <summary>
    /// Final local z rotation: 280 for the player's holder, -100 for the opponent's.
    /// </summary>
    private float GetCardRotZ => _isPlayer ? CARD_ROT_Z_PLAYER : CARD_ROT_Z_OPPONENT;
    public MoveToDeckVfx(IEnumerable<BattleCardBase> addCards, bool isPlayer)
    {
      //リカバリー中ならば終了
      if (BattleManagerBase.GetIns().IsRecovery)
        return;

      _isPlayer = isPlayer;
      var cardMoveVfx = ParallelVfxPlayer.Create();
      foreach (BattleCardBase add in addCards)
        cardMoveVfx.Register(CreateCardMove(add, add == addCards.ToList()[0]));
      Register(cardMoveVfx);
    }

    /// <summary>
    /// Builds one card's sequence: turn, wait 0.2 seconds, optional trail, move, wait 0.2 seconds,
    /// then stop and hide, about 0.4 seconds in all.
    /// </summary>
    private VfxBase CreateCardMove(BattleCardBase card, bool makeCardEffect)
    {
      // The holder position is read once here, so holder movement after the sequence is built is
      // not followed.
      var cardHolderPos = GetCardHolderPos;
      SequentialVfxPlayer vfx = SequentialVfxPlayer.Create();
      var cardTransform = card.BattleCardView.GameObject.transform;
      vfx.Register(InstantVfx.Create(() =>
      {
        // Recovery is checked again at play time, since the state can change between building and
        // playing; in recovery the card jumps to its final pose.
        if (BattleManagerBase.GetIns().IsRecovery)
        {
          cardTransform.position = cardHolderPos;
          cardTransform.localRotation = Quaternion.Euler(0, 180, GetCardRotZ);
        }
        else
        {
          iTween.RotateTo(card.BattleCardView.GameObject,
            iTween.Hash(
              "x", 0f,
              "y", 180f,
              "z", GetCardRotZ,
              "time", CARD_TURN_TIME,
              "islocal", true,
              "easetype", iTween.EaseType.easeInOutCubic
            )
          );
        }
      }));

      // The wait equals the turn tween time, so the move starts after the turn ends.
      vfx.Register(WaitVfx.Create(CARD_TURN_TIME));

      //ドローエフェクト
      if (makeCardEffect)
      {
        vfx.Register(InstantVfx.Create(() =>
          {
            // When Start yields no instance, the trail is skipped. Otherwise the trail starts at
            // the card's pose, turned 5 degrees about y, and tweens to the holder in 0.2 seconds.
            // Because it is registered just before the card's move, both start together.
            GameObject effect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_CARD_MOVE_2).GetGameObjIns();
            if (effect != null)
            {
              Transform effectTransform = effect.transform;
              effectTransform.position = cardTransform.position;
              effectTransform.rotation = cardTransform.rotation;
              effectTransform.Rotate(0, EFFECT_ROTATE_DIFF, 0);
              iTween.MoveTo(effect, iTween.Hash(
                               "position", cardHolderPos,
                               "time", CARD_MOVE_TIME,
                               "easetype", iTween.EaseType.easeInOutCubic
                           ));
            }
          }));
      }

      vfx.Register(InstantVfx.Create(() =>
      {
        if (BattleManagerBase.GetIns().IsRecovery)
        {
          cardTransform.position = cardHolderPos;
          cardTransform.localRotation = Quaternion.Euler(0, 180, GetCardRotZ);
        }
        else
        {
          iTween.MoveTo(card.BattleCardView.GameObject, iTween.Hash(
                           "position", cardHolderPos,
                           "time", CARD_MOVE_TIME,
                           "easetype", iTween.EaseType.easeInOutCubic
                       ));
        }
      }));
      vfx.Register(WaitVfx.Create(CARD_MOVE_TIME));
      vfx.Register(InstantVfx.Create(() =>
        {
          var CardTemp = card.BattleCardView.GameObject;
          // Any iTween still on the card is stopped before the object is deactivated.
          iTween.Stop(CardTemp);
          CardTemp.SetActive(false);
        }));

      return vfx;
    }
  }
}
