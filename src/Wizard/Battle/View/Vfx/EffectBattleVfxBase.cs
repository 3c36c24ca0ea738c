/*
 * Builds the step parts shared by battle effects: a positioning step chosen by move type, a play
 * step that restarts the effect object with its sound and animation, and an after step. The attack
 * and skill subclasses register these parts in their own order. Every part acts on _effectObject,
 * which the constructor takes once from the effect. Positions are read through the stored target
 * function only inside step lambdas, so they are taken when a step runs.
 */
using System;
using UnityEngine;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
    public class EffectBattleVfxBase : SequentialVfxPlayer
    {
        /// <summary>
        /// The effect component passed in. The play step reads its engineType and its sound cue
        /// from it.
        /// </summary>
        protected readonly EffectBattle _effect;
        protected readonly IBattleCardView _cardView;
        /// <summary>
        /// The object that every step moves, rotates and activates. It is cached from
        /// effect.gameObject.
        /// </summary>
        protected readonly GameObject _effectObject;
        protected readonly IBattleResourceMgr _resourceMgr;
        /// <summary>
        /// This is called each time a step needs the target, so the point is where the target is
        /// when the step runs, not where it was when this object was built.
        /// </summary>
        protected readonly Func<Vector3> _getTargetPositionFunc;
        /// <summary>
        /// The play step fills this on the first SOLID play and reuses it after that. For other
        /// engine types it stays null.
        /// </summary>
        protected Animation _animationObj;

        protected EffectBattleVfxBase(EffectBattle effect, IBattleCardView cardView, IBattleResourceMgr resourceMgr, Func<Vector3> getTargetPositionFunc)
        {
            // With a null effect every field keeps its default value. The subclasses return early
            // in the same case and build no steps.
            if (effect == null) return;

            _effect = effect;
            _cardView = cardView;
            _effectObject = effect.gameObject;
            _resourceMgr = resourceMgr;
            _getTargetPositionFunc = getTargetPositionFunc;
        }

        /// <summary>
        /// Returns one instant step for the move type. The position, rotation and any iTween tween
        /// are all set inside the lambda, so startPosition and _getTargetPositionFunc are read when
        /// the step runs, and may be read several times in one run. Timed moves only start an
        /// iTween tween and return at once. The attack and skill subclasses follow this step with a
        /// wait of animationTime, which covers the tween's duration.
        /// </summary>
        protected VfxBase CreateStartTweenVfx(
            EffectMgr.MoveType moveType, 
            EffectMgr.TargetType targetType, 
            Func<Vector3> startPosition, 
            float animationTime, 
            bool isPlayer, 
            IBattleCardView targetCardView = null)
        {
            switch (moveType)
            {
                // Puts the effect at the start point with no tween. Its rotation is left
                // unchanged.
                case EffectMgr.MoveType.NONE:
                    return InstantVfx.Create(() =>
                    {
                        // 開始位置から移動を行わない
                        _effectObject.transform.position = startPosition();
                    });
                // Like NONE, but it also sets the rotation by side: identity for the player, 180
                // degrees about z for the enemy, so one asset serves both sides.
                case EffectMgr.MoveType.NONE_REF:
                    return InstantVfx.Create(() =>
                    {
                        // 開始位置から移動を行わない
                        _effectObject.transform.position = startPosition();
                        // プレイヤー演出と敵演出で左右反転を行う
                        if (isPlayer)
                        {
                            _effectObject.transform.rotation = Quaternion.identity;
                        }
                        else
                        {
                            // Euler(forward * 180) is (0, 0, 180). This half turn about z mirrors
                            // the effect both left to right and top to bottom.
                            _effectObject.transform.rotation = Quaternion.Euler(Vector3.forward * 180);
                        }
                    });
                // Snaps to the start, then tweens straight to the target over animationTime.
                // easeInQuad starts slow and speeds up, so the effect arrives at its fastest.
                case EffectMgr.MoveType.LINEAR:
                    return InstantVfx.Create(() =>
                    {
                        // The target position is read once, when the tween is built. Any later
                        // movement of the target is not followed.
                        _effectObject.transform.position = startPosition();
                        // 開始位置から相手座標まで線形移動する
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", _getTargetPositionFunc(),
                            "time", animationTime,
                            "easetype", iTween.EaseType.easeInQuad
                        ));
                    });
                // The same flight as LINEAR, with the side-dependent rotation set first.
                case EffectMgr.MoveType.LINEAR_REF:
                    return InstantVfx.Create(() =>
                    {
                        // プレイヤー演出と敵演出で左右反転を行う
                        if (isPlayer)
                        {
                            _effectObject.transform.rotation = Quaternion.identity;
                        }
                        else
                        {
                            _effectObject.transform.rotation = Quaternion.Euler(Vector3.forward * 180);
                        }

                        _effectObject.transform.position = startPosition();
                        // 開始位置から相手座標まで線形移動する
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", _getTargetPositionFunc(),
                            "time", animationTime,
                            "easetype", iTween.EaseType.easeInQuad
                        ));
                    });
                // Before flying, the effect is given the z rotation that MotionUtils.GetAim
                // returns for start and target. That rotation is then held for the whole flight.
                case EffectMgr.MoveType.LINEAR_LOOK:
                    return InstantVfx.Create(() =>
                    {
                        float angle = MotionUtils.GetAim(startPosition(), _getTargetPositionFunc());
                        _effectObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
                        _effectObject.transform.position = startPosition();
                        // 開始位置から相手座標まで線形移動する
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", _getTargetPositionFunc(),
                            "time", animationTime,
                            "easetype", iTween.EaseType.easeInQuad
                        ));
                    });
                // With animationTime 1.0 the effect waits at the start for 0.75 and covers the
                // distance in the last 0.25, so it lands just as the step's total time ends.
                case EffectMgr.MoveType.LINEAR_WAIT_75:
                    return InstantVfx.Create(() =>
                    {
                        // 開始位置から移動開始するのは全体時間の75%地点からで、再生を終えるようにする
                        _effectObject.transform.position = startPosition();
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", _getTargetPositionFunc(),
                            "time", animationTime * 0.25f,
                            "delay", animationTime * 0.75f,
                            "easetype", iTween.EaseType.easeInQuad
                        ));
                    });
                // Ignores startPosition and launches from the acting side's deck holder, shifted
                // 0.1 along negative x. That holder is CardHolder for the player and ECardHolder
                // for the enemy.
                case EffectMgr.MoveType.LINEAR_FROM_DECK:
                    return InstantVfx.Create(() =>
                    {
                        // デッキ座標から線形移動する
                        GameObject deckObj;
                        if (isPlayer)
                            deckObj = BattleManagerBase.GetIns().CardHolder;
                        else
                            deckObj = BattleManagerBase.GetIns().ECardHolder;
                        _effectObject.transform.position = deckObj.transform.position + Vector3.left * 0.1f;
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", _getTargetPositionFunc(),
                            "time", animationTime,
                            "easetype", iTween.EaseType.easeInQuad
                        ));
                    });
                // LINEAR in reverse: the effect appears at the target and flies back to the start
                // point.
                case EffectMgr.MoveType.REVERSE:
                    return InstantVfx.Create(() =>
                    {
                        // 相手座標から開始位置まで線形移動する
                        _effectObject.transform.position = _getTargetPositionFunc();
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", startPosition(),
                            "time", animationTime,
                            "easetype", iTween.EaseType.easeInQuad
                        ));
                    });
                // Flies from the target to the leader's Class card view for the side given by
                // isPlayer, rather than to the start point passed in.
                case EffectMgr.MoveType.REVERSE_CLASS:
                    return InstantVfx.Create(() =>
                    {
                        // 相手座標から開始位置まで線形移動する
                        _effectObject.transform.position = _getTargetPositionFunc();
                        // Reassigning the captured parameter replaces the start function inside
                        // this closure. The tween's destination becomes the leader's current
                        // position, and the caller's function is not used for it.
                        startPosition = () =>
                        {
                            return BattleManagerBase.GetIns().GetBattlePlayer(isPlayer).Class.BattleCardView.GameObject.transform.position;
                        };
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", startPosition(),
                            "time", animationTime,
                            "easetype", iTween.EaseType.easeInQuad
                        ));
                    });
                // Waits at the start for animationTime, then jumps to the target. An iTween move
                // with time 0 and a delay acts as an instant jump once the delay has passed.
                case EffectMgr.MoveType.SKIP:
                    return InstantVfx.Create(() =>
                    {
                        _effectObject.transform.position = startPosition();
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", _getTargetPositionFunc(),
                            "time", 0f,
                            "delay", animationTime,
                            "easetype", iTween.EaseType.linear
                        ));
                    });
                // Jumps to the world origin, not to the target, at half of animationTime. With
                // animationTime 1.2 the jump happens at 0.6.
                case EffectMgr.MoveType.SKIP_CENTER_50:
                    return InstantVfx.Create(() =>
                    {
                        _effectObject.transform.position = startPosition();
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", Vector3.zero,
                            "time", 0f,
                            "delay", animationTime * 0.5f,
                            "easetype", iTween.EaseType.linear
                        ));
                    });
                // SKIP with the effect turned toward the target from the start. The rotation is
                // kept after the jump.
                case EffectMgr.MoveType.SKIP_LOOK:
                    return InstantVfx.Create(() =>
                    {
                        _effectObject.transform.position = startPosition();
                        float angle = MotionUtils.GetAim(startPosition(), _getTargetPositionFunc());
                        _effectObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", _getTargetPositionFunc(),
                            "time", 0f,
                            "delay", animationTime,
                            "easetype", iTween.EaseType.linear
                        ));
                    });
                // The same as SKIP_LOOK here. The difference is in CreateAnimationAfterVfx, which
                // resets this rotation to identity when the after step runs.
                case EffectMgr.MoveType.SKIP_LOOK_ZERO:
                    return InstantVfx.Create(() =>
                    {
                        _effectObject.transform.position = startPosition();
                        float angle = MotionUtils.GetAim(startPosition(), _getTargetPositionFunc());
                        _effectObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", _getTargetPositionFunc(),
                            "time", 0f,
                            "delay", animationTime,
                            "easetype", iTween.EaseType.linear
                        ));
                    });
                // Jumps to the target at 75% of animationTime. For example, in a 0.8 step the jump
                // comes at 0.6.
                case EffectMgr.MoveType.SKIP_WAIT_75:
                    return InstantVfx.Create(() =>
                    {
                        // 開始位置から移動開始するのは全体時間の75%地点からで、再生を終えるようにする
                        _effectObject.transform.position = startPosition();
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", _getTargetPositionFunc(),
                            "time", 0f,
                            "delay", animationTime * 0.75f,
                            "easetype", iTween.EaseType.linear
                        ));
                    });
                // Combines the deck start of LINEAR_FROM_DECK with the 75% jump of SKIP_WAIT_75.
                case EffectMgr.MoveType.SKIP_WAIT_75_FROM_DECK:
                    return InstantVfx.Create(() =>
                    {
                        // デッキ座標から移動開始するのは全体時間の75%地点からで、再生を終えるようにする
                        GameObject deckObj;
                        if (isPlayer)
                            deckObj = BattleManagerBase.GetIns().CardHolder;
                        else
                            deckObj = BattleManagerBase.GetIns().ECardHolder;
                        _effectObject.transform.position = deckObj.transform.position + Vector3.left * 0.1f;
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", _getTargetPositionFunc(),
                            "time", 0f,
                            "delay", animationTime * 0.75f,
                            "easetype", iTween.EaseType.linear
                        ));
                    });
                // The reverse of the deck start: begins at startPosition and, after animationTime,
                // jumps to a point 0.1 left of the acting side's deck holder.
                // _getTargetPositionFunc is not read.
                case EffectMgr.MoveType.SKIP_TO_DECK:
                    return InstantVfx.Create(() =>
                    {
                        GameObject deckObj;
                        if (isPlayer)
                            deckObj = BattleManagerBase.GetIns().CardHolder;
                        else
                            deckObj = BattleManagerBase.GetIns().ECardHolder;
                        _effectObject.transform.position = startPosition();
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", deckObj.transform.position + Vector3.left * 0.1f,
                            "time", 0f,
                            "delay", animationTime,
                            "easetype", iTween.EaseType.linear
                        ));
                    });
                // Appears at the target with no tween and no change of rotation.
                case EffectMgr.MoveType.DIRECT:
                    return InstantVfx.Create(() =>
                    {
                        // 相手座標を直接指定
                        _effectObject.transform.position = _getTargetPositionFunc();
                    });
                // DIRECT plus the per-side rotation.
                case EffectMgr.MoveType.DIRECT_REF:
                    return InstantVfx.Create(() =>
                    {
                        // 相手座標を直接指定
                        _effectObject.transform.position = _getTargetPositionFunc();
                        // プレイヤー演出と敵演出で左右反転を行う
                        if (isPlayer)
                        {
                            _effectObject.transform.rotation = Quaternion.identity;
                        }
                        else
                        {
                            _effectObject.transform.rotation = Quaternion.Euler(Vector3.forward * 180);
                        }
                    });
                // Sits at the target, rotated by the aim angle from start to target, so it looks
                // as if it came from the start.
                case EffectMgr.MoveType.DIRECT_LOOK:
                    return InstantVfx.Create(() =>
                    {
                        _effectObject.transform.position = _getTargetPositionFunc();
                        float angle = MotionUtils.GetAim(startPosition(), _getTargetPositionFunc());
                        _effectObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
                    });
                // Sits at the target and replaces the start with the acting side's leader, as
                // REVERSE_CLASS does. The aim is taken from target to leader, which is the reverse
                // argument order of DIRECT_LOOK.
                case EffectMgr.MoveType.DIRECT_LOOK_SELF_LEADER:
                    return InstantVfx.Create(() =>
                    {
                        _effectObject.transform.position = _getTargetPositionFunc();
                        startPosition = () =>
                        {
                            return BattleManagerBase.GetIns().GetBattlePlayer(isPlayer).Class.BattleCardView.GameObject.transform.position;
                        };
                        float angle = MotionUtils.GetAim(_getTargetPositionFunc(), startPosition());
                        _effectObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
                    });
                // Placed by hand position, not by the points passed in. The player's effect goes
                // to the enemy HandDeck offset by (-0.97, 0, 0); the enemy's effect goes to the
                // player HandDeck offset by (0.97, 0.08, 0). The local named transform holds a
                // Vector3 position.
                case EffectMgr.MoveType.DIRECT_HAND:
                    return InstantVfx.Create(() =>
                    {
                        Vector3 transform;
                        if (isPlayer)
                        {
                            transform = BattleManagerBase.GetIns().BattleEnemy.BattleView.HandDeck.transform.position + new Vector3(-0.97f, 0f, 0f);
                        }
                        else
                        {
                            transform = BattleManagerBase.GetIns().BattlePlayer.BattleView.HandDeck.transform.position + new Vector3(0.97f, 0.08f, 0f);
                        }
                        _effectObject.transform.position = transform;
                    });
                // The mirror of DIRECT_HAND: it uses the acting side's own hand. Each hand keeps
                // the same offset in both cases, so the player hand always gets (0.97, 0.08, 0)
                // and the enemy hand always gets (-0.97, 0, 0).
                case EffectMgr.MoveType.DIRECT_SELF_HAND:
                    return InstantVfx.Create(() =>
                    {
                        Vector3 transform;
                        if (isPlayer)
                        {
                            transform = BattleManagerBase.GetIns().BattlePlayer.BattleView.HandDeck.transform.position + new Vector3(0.97f, 0.08f, 0f);
                        }
                        else
                        {
                            transform = BattleManagerBase.GetIns().BattleEnemy.BattleView.HandDeck.transform.position + new Vector3(-0.97f, 0f, 0f);
                        }
                        _effectObject.transform.position = transform;
                    });
                // Picks a deck holder from both the side and targetType. AREA_OPPONENT selects the
                // other side's holder; any other target type selects the own holder. For example,
                // isPlayer true with AREA_OPPONENT gives ECardHolder, and isPlayer false with NONE
                // also gives ECardHolder. Both holders get the same 0.1 shift along negative x.
                case EffectMgr.MoveType.DIRECT_DECK:
                    return InstantVfx.Create(() =>
                    {
                        Vector3 transform;
                        if (isPlayer)
                        {
                            if (targetType == EffectMgr.TargetType.AREA_OPPONENT)
                            {
                                transform = BattleManagerBase.GetIns().ECardHolder.transform.position + Vector3.left * 0.1f;
                            }
                            else
                            {
                                transform = BattleManagerBase.GetIns().CardHolder.transform.position + Vector3.left * 0.1f;
                            }
                        }
                        else
                        {
                            if (targetType == EffectMgr.TargetType.AREA_OPPONENT)
                            {
                                transform = BattleManagerBase.GetIns().CardHolder.transform.position + Vector3.left * 0.1f;
                            }
                            else
                            {
                                transform = BattleManagerBase.GetIns().ECardHolder.transform.position + Vector3.left * 0.1f;
                            }
                        }
                        _effectObject.transform.position = transform;
                    });
                // Appears at the target. When a target card view is given, the rotation follows
                // that card's owner, not isPlayer: 30 degrees about x for a player card, identity
                // otherwise. With a null card view the rotation is left as it was.
                case EffectMgr.MoveType.DIRECT_LEADER:
                    return InstantVfx.Create(() =>
                    {
                        // 相手座標を直接指定
                        _effectObject.transform.position = _getTargetPositionFunc();
                        if (targetCardView != null)
                        {
                            // EPアイコンの旗を指定しているように見える為、角度を直接修正
                            if (targetCardView.CardInfo.IsPlayer)
                            {
                                _effectObject.transform.rotation = Quaternion.Euler(new Vector3(30, 0, 0));
                            }
                            else
                            {
                                _effectObject.transform.rotation = Quaternion.identity;
                            }
                        }
                    });
                // A still version of LINEAR_LOOK: placed at the start and turned toward the
                // target, with no movement.
                case EffectMgr.MoveType.LOOK:
                    return InstantVfx.Create(() =>
                    {
                        // 開始位置を直接指定
                        _effectObject.transform.position = startPosition();
                        float angle = MotionUtils.GetAim(startPosition(), _getTargetPositionFunc());
                        _effectObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
                    });
                // Flies along a quadratic Bezier curve. Its control point is the midpoint of start
                // and target, pushed 2 units along negative z; for example, start (0,0,0) and
                // target (4,2,0) give control (2,1,-2). The path comes from
                // MotionUtils.GetBezierQuad with 10 as its count argument, and iTween follows it
                // over animationTime.
                case EffectMgr.MoveType.PARABOLA:
                    return InstantVfx.Create(() =>
                    {
                        var bezierTopPosition = startPosition() + (_getTargetPositionFunc() - startPosition()) * 0.5f + Vector3.back * 2f;
                        Vector3[] paths = MotionUtils.GetBezierQuad(startPosition(), bezierTopPosition, _getTargetPositionFunc(), 10);
                        _effectObject.transform.position = startPosition();
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "path", paths,
                            "time", animationTime,
                            "easetype", iTween.EaseType.easeInQuad
                        ));
                    });
                // A curved flight with a random bend. The control point is the offset
                // MotionUtils.GetPositionByAngle returns for a random angle from 0 to 360, added
                // to the start and moved 1 unit along negative z, so each play curves differently.
                case EffectMgr.MoveType.HOMING:
                    return InstantVfx.Create(() =>
                    {
                        var bezierTopPosition = (Vector3) MotionUtils.GetPositionByAngle(UnityEngine.Random.value * 360) + startPosition() + Vector3.back * 1f;
                        Vector3[] paths = MotionUtils.GetBezierQuad(startPosition(), bezierTopPosition, _getTargetPositionFunc(), 10);
                        _effectObject.transform.position = startPosition();
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "path", paths,
                            "time", animationTime,
                            "easetype", iTween.EaseType.easeInQuad
                        ));
                    });
                // HOMING that waits for half of animationTime and flies in the other half. With
                // 1.0 it leaves at 0.5 and arrives at 1.0.
                case EffectMgr.MoveType.HOMING_WAIT:
                    return InstantVfx.Create(() =>
                    {
                        var bezierTopPosition = (Vector3) MotionUtils.GetPositionByAngle(UnityEngine.Random.value * 360) + startPosition() + Vector3.back * 1f;
                        Vector3[] paths = MotionUtils.GetBezierQuad(startPosition(), bezierTopPosition, _getTargetPositionFunc(), 10);
                        _effectObject.transform.position = startPosition();
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "path", paths,
                            "time", animationTime * 0.5f,
                            "delay", animationTime * 0.5f,
                            "easetype", iTween.EaseType.easeInQuad
                        ));
                    });
                // The control point is the midpoint plus the offset GetPositionByAngle returns for
                // the aim angle from start to target. The bend therefore depends on the flight's
                // direction, not on chance.
                case EffectMgr.MoveType.ARC:
                    return InstantVfx.Create(() =>
                    {
                        // カーブ状に移動する
                        var bezierTopPosition = (Vector3) MotionUtils.GetPositionByAngle(MotionUtils.GetAim(startPosition(), _getTargetPositionFunc())) + startPosition() + (_getTargetPositionFunc() - startPosition()) * 0.5f;
                        Vector3[] paths = MotionUtils.GetBezierQuad(startPosition(), bezierTopPosition, _getTargetPositionFunc(), 10);
                        _effectObject.transform.position = startPosition();
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "path", paths,
                            "time", animationTime,
                            "easetype", iTween.EaseType.easeInQuad
                        ));
                    });
                // ARC plus rotation. The effect starts facing the control point, and RotateTo
                // turns z toward the angle from the control point to the target over the same time
                // and easing, so the heading moves from one end of the curve to the other.
                case EffectMgr.MoveType.ARC_LOOK:
                    return InstantVfx.Create(() =>
                    {
                        // カーブ状に移動する
                        var bezierTopPosition = (Vector3) MotionUtils.GetPositionByAngle(MotionUtils.GetAim(startPosition(), _getTargetPositionFunc())) + startPosition() + (_getTargetPositionFunc() - startPosition()) * 0.5f;
                        Vector3[] paths = MotionUtils.GetBezierQuad(startPosition(), bezierTopPosition, _getTargetPositionFunc(), 10);
                        _effectObject.transform.position = startPosition();
                        _effectObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, MotionUtils.GetAim(startPosition(), bezierTopPosition)));
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "path", paths,
                            "time", animationTime,
                            "easetype", iTween.EaseType.easeInQuad
                        ));
                        iTween.RotateTo(_effectObject, iTween.Hash(
                            "z", MotionUtils.GetAim(bezierTopPosition, _getTargetPositionFunc()),
                            "time", animationTime,
                            "easetype", iTween.EaseType.easeInQuad
                        ));
                    });
                // The control point is the GetPositionByAngle(90) value itself, not offset from
                // start or target. The curve bends toward that same point whatever the two ends
                // are.
                case EffectMgr.MoveType.ARC_UPWARDS:
                    return InstantVfx.Create(() =>
                    {
                        // カーブ状に移動する
                        var bezierTopPosition = (Vector3) MotionUtils.GetPositionByAngle(90);
                        Vector3[] paths = MotionUtils.GetBezierQuad(startPosition(), bezierTopPosition, _getTargetPositionFunc(), 10);
                        _effectObject.transform.position = startPosition();
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "path", paths,
                            "time", animationTime,
                            "easetype", iTween.EaseType.easeInQuad
                        ));
                    });
                // Placed at the world origin. Neither point function is read.
                case EffectMgr.MoveType.CENTER:
                    return InstantVfx.Create(() =>
                    {
                        // 原点座標から始まる演出
                        _effectObject.transform.position = Vector3.zero;
                    });
                // Keeps only the start's y and zeroes x and z. For example, start (1.5, -2, 0.3)
                // gives (0, -2, 0).
                case EffectMgr.MoveType.CENTER_SELF:
                    return InstantVfx.Create(() =>
                    {
                        // 自分（崖上：Foreground）の位置を指定して出す演出
                        _effectObject.transform.position = new Vector3(0f, startPosition().y, 0f);
                    });
                // CENTER_SELF plus the per-side rotation.
                case EffectMgr.MoveType.CENTER_SELF_REF:
                    return InstantVfx.Create(() =>
                    {
                        // 自分（崖上：Foreground）の位置
                        _effectObject.transform.position = new Vector3(0f, startPosition().y, 0f);
                        // プレイヤー演出と敵演出で左右反転を行う
                        if (isPlayer)
                        {
                            _effectObject.transform.rotation = Quaternion.identity;
                        }
                        else
                        {
                            _effectObject.transform.rotation = Quaternion.Euler(Vector3.forward * 180);
                        }
                    });
                // Like CENTER_SELF, but it takes y from the target instead of the start.
                case EffectMgr.MoveType.CENTER_TARGET:
                    return InstantVfx.Create(() =>
                    {
                        // 座標から始まる演出
                        _effectObject.transform.position = new Vector3(0f, _getTargetPositionFunc().y, 0f);
                    });
                case EffectMgr.MoveType.CENTER_TARGET_REF:
                    return InstantVfx.Create(() =>
                    {
                        // 座標から始まる演出
                        _effectObject.transform.position = new Vector3(0f, _getTargetPositionFunc().y, 0f);
                        // プレイヤー演出と敵演出で左右反転を行う
                        if (isPlayer)
                        {
                            _effectObject.transform.rotation = Quaternion.identity;
                        }
                        else
                        {
                            _effectObject.transform.rotation = Quaternion.Euler(Vector3.forward * 180);
                        }
                    });
                // Fixed board-wide points, with no point function read: (0, -0.5, 0) for the
                // player and (0, 0.5, 0) for the enemy.
                case EffectMgr.MoveType.CENTER_SELF_ALL:
                    return InstantVfx.Create(() =>
                    {
                        // 自分（崖上：Foreground）の位置（全盤面用）
                        if (isPlayer) 
                            _effectObject.transform.position = Vector3.down * 0.5f;
                        else
                            _effectObject.transform.position = Vector3.up * 0.5f;
                    });
                // CENTER_SELF_ALL with the per-side rotation set together with the position.
                case EffectMgr.MoveType.CENTER_SELF_ALL_REF:
                    return InstantVfx.Create(() =>
                    {
                        // 自分（崖上：Foreground）の位置（全盤面用）
                        if (isPlayer)
                        {
                            _effectObject.transform.position = Vector3.down * 0.5f;
                            _effectObject.transform.rotation = Quaternion.identity;
                        }
                        else
                        {
                            _effectObject.transform.position = Vector3.up * 0.5f;
                            _effectObject.transform.rotation = Quaternion.Euler(Vector3.forward * 180);
                        }
                    });
                // The opposite of CENTER_SELF_ALL: the player's effect goes to (0, 0.5, 0) and the
                // enemy's to (0, -0.5, 0).
                case EffectMgr.MoveType.CENTER_TARGET_ALL:
                    return InstantVfx.Create(() =>
                    {
                        // 相手（崖上：Foreground）の位置（全盤面用）
                        if (isPlayer)
                            _effectObject.transform.position = Vector3.up * 0.5f;
                        else
                            _effectObject.transform.position = Vector3.down * 0.5f;
                    });
                case EffectMgr.MoveType.CENTER_TARGET_ALL_REF:
                    return InstantVfx.Create(() =>
                    {
                        // 相手（崖上：Foreground）の位置（全盤面用）
                        if (isPlayer)
                        {
                            _effectObject.transform.position = Vector3.up * 0.5f;
                            _effectObject.transform.rotation = Quaternion.identity;
                        }
                        else
                        {
                            _effectObject.transform.position = Vector3.down * 0.5f;
                            _effectObject.transform.rotation = Quaternion.Euler(Vector3.forward * 180);
                        }
                    });
                // Starts at the origin and jumps to the target after animationTime.
                case EffectMgr.MoveType.CENTER_SKIP:
                    return InstantVfx.Create(() =>
                    {
                        _effectObject.transform.position = Vector3.zero;
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", _getTargetPositionFunc(),
                            "time", 0f,
                            "delay", animationTime,
                            "easetype", iTween.EaseType.linear
                        ));
                    });
                // CENTER_SKIP with the jump at half of animationTime.
                case EffectMgr.MoveType.CENTER_SKIP_50:
                    return InstantVfx.Create(() =>
                    {
                        _effectObject.transform.position = Vector3.zero;
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", _getTargetPositionFunc(),
                            "time", 0f,
                            "delay", animationTime * 0.5f,
                            "easetype", iTween.EaseType.linear
                        ));
                    });
                // Placed on the EP icon of the acting side's status panel. The icon's position is
                // read when the step runs.
                case EffectMgr.MoveType.DIRECT_EPPANEL_SELF:
                    return InstantVfx.Create(() =>
                    {
                        // EPパネル（自分）のアイコンの位置を指定してエフェクトを移動する演出
                        _effectObject.transform.position = BattleManagerBase.GetIns().GetBattlePlayer(isPlayer).StatusPanelControl.GetEPIcon().transform.position;
                    });
                // Starts at the target, then starts two tweens with time 0: one to the origin with
                // no delay, and one back to the target with a delay of animationTime.
                case EffectMgr.MoveType.DIRECT_CENTER_DIRECT:
                    return InstantVfx.Create(() =>
                    {
                        // ダイレクトガード演出の初期移動
                        _effectObject.transform.position = _getTargetPositionFunc();
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", Vector3.zero,
                            "time", 0f,
                            "easetype", iTween.EaseType.linear
                        ));
                        iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", _getTargetPositionFunc(),
                            "time", 0f,
                            "delay", animationTime,
                            "easetype", iTween.EaseType.linear
                        ));
                    });
                // Starts at the start point and is sent by a zero-time tween to the opponent's
                // board-wide point: (0, 0.5, 0) for the player and (0, -0.5, 0) for the enemy.
                case EffectMgr.MoveType.NONE_CENTER_TARGET_ALL:
                    return InstantVfx.Create(() =>
                    {
                        if (isPlayer)
                        {
                            _effectObject.transform.position = startPosition();
                            iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", Vector3.up * 0.5f,
                            "time", 0f,
                                "easetype", iTween.EaseType.linear
                            ));
                        }
                        else
                        {
                            _effectObject.transform.position = startPosition();
                            iTween.MoveTo(_effectObject, iTween.Hash(
                            "position", Vector3.down * 0.5f,
                            "time", 0f,
                                "easetype", iTween.EaseType.linear
                            ));
                        }
                    });
                // A move type without a case gets the NullVfx instance. No position or rotation is
                // set by this step.
                default:
                    return NullVfx.GetInstance();
            }
        }

        /// <summary>
        /// Wraps the start of playback in an EffectVfx together with the effect and the resource
        /// manager. Both subclasses put this step in one ParallelVfxPlayer beside the positioning
        /// step.
        /// </summary>
        protected VfxBase CreatePlayVfx()
        {
            return new EffectVfx(
                () =>
                {
                    // Turning the object off first makes the following SetActive(true) a real
                    // change from inactive to active on every play, even when the effect is still
                    // showing.
                    if (_effectObject.activeSelf)
                    {
                        // アクティブ中の場合、アニメーションなどの再生が上手く行われない場合がある。
                        _effectObject.SetActive(false);
                    }
                    _effectObject.SetActive(true);
                    // エフェクトパラメータで入力されたSEを入力
                    GameMgr.GetIns().GetSoundMgr().PlaySeByStr(_effect.ECriAtomSource.cueName, _effect.ECriAtomSource.cueName, 0f, 0L);

                    // 演出タイプSOLIDの場合Animationアセットの再生開始
                    if (_effect.engineType == EffectMgr.EngineType.SOLID)
                    {
                        // The Animation is looked up among the effect's children only once. It is
                        // cached in _animationObj for later plays of this instance.
                        if (_animationObj == null)
                        {
                            _animationObj = _effectObject.transform.GetComponentInChildren<Animation>();
                        }
                        // The animation's own object is activated before Play, so a child that was
                        // turned off is switched on again.
                        _animationObj.gameObject.SetActive(true);
                        _animationObj.Play();
                    }
                },
                _effect,
                _resourceMgr
            );
        }

        /// <summary>
        /// Returns the step that the subclasses register after their wait. Only SKIP_LOOK_ZERO has
        /// a real step, which resets the rotation its positioning step set; every other type gets
        /// the NullVfx instance.
        /// </summary>
        protected VfxBase CreateAnimationAfterVfx(EffectMgr.MoveType moveType)
        {
            switch (moveType)
            {
                case EffectMgr.MoveType.SKIP_LOOK_ZERO:
                    return InstantVfx.Create(() =>
                    {
                        // エフェクトオブジェクトの角度を戻す
                        _effectObject.transform.rotation = Quaternion.identity;
                    });
                default:
                    return NullVfx.GetInstance();
            }
        }
    }
}
