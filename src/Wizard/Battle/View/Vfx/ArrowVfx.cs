/*
 * Drives the targeting arrow in three steps, each finishing within one Play call.
 * StartArrowMoveVfx shows the arrow through the battle manager's ArrowControl, AttackArrowMoveVfx
 * nudges and tilts the arrowhead toward a point, and StopArrowMoveVfx hides the arrow again. The
 * start and stop steps share ArrowControl, while the move step touches only the arrowhead
 * transform.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{

    /// <summary>
    /// 矢印のアニメーションを開始します。
    /// </summary>
    public class StartArrowMoveVfx : VfxBase
    {
        readonly bool _isTargettingEnemy;
        readonly GameObject m_object;
        readonly GameObject _startObject;
        readonly GameObject _arrowHead;
        readonly BattleManagerBase _battleMgr;

        public StartArrowMoveVfx(BattleManagerBase battleMgr, GameObject startObject,GameObject arrowHead,bool isTargettingEnemy )
        {
            _startObject = startObject;
            _arrowHead = arrowHead;
            _battleMgr = battleMgr;
            _isTargettingEnemy = isTargettingEnemy;
        }

        public override void Play()
        {
            _battleMgr.ArrowControl.ShowArrow(_startObject, _arrowHead,_isTargettingEnemy);

            // Ends in the same call, so a sequence moves on right after the arrow is shown.
            IsEnd = true;
        }
    }

    /// <summary>
    /// 矢印の位置を変更して、アニメーションを再生する
    /// </summary>
    public class AttackArrowMoveVfx : VfxBase
    {
        readonly Vector3 _pos;
        readonly GameObject _arrowHead;

        public AttackArrowMoveVfx(BattleManagerBase battleMgr, GameObject arrowHead, Vector3 Pos)
        {
            _pos = Pos;
            _arrowHead = arrowHead;
        }


        public override void Play()
        {
            MoveArrow(_arrowHead);
            IsEnd = true;
        }
        /// <summary>
        /// Moves the head half the remaining distance on each Play and tilts it by the offset. For
        /// example, a head at (0,0,0) with target (0.2,0.1,0) gets rotation (10,-20,0) and moves to
        /// (0.1,0.05,0). Unlike CardMoveVfx, the tilt is not clamped.
        /// </summary>
        void MoveArrow(GameObject arrowHead)
        {
            Vector3 direction = _pos - arrowHead.transform.position;
            arrowHead.transform.rotation = Quaternion.Euler(direction.y * 100, direction.x * -100, 0);
            arrowHead.transform.position += (direction * 0.5f);
        }
    }

    /// <summary>
    /// 矢印のアニメーションを停止します。
    /// </summary>
    public class StopArrowMoveVfx : VfxBase
    {
        readonly BattleManagerBase _battleMgr; 

        public StopArrowMoveVfx(BattleManagerBase battleMgr)
        {
            _battleMgr = battleMgr;
        }
        public override void Play()
        {
            _battleMgr.ArrowControl.HideArrow();

            IsEnd = true;
        }
    }
}
