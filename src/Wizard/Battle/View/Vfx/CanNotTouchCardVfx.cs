/*
 * A blocking effect that stays unfinished until card touching is allowed again. It ends either
 * when End is called from outside or, for the constructor taking a callback, when that callback
 * returns true during Update. While it runs, and on End, it can refresh hand card playability for
 * the player, and also for the enemy under admin watch.
 */
using System;
using System.Collections.Generic;

namespace Wizard.Battle.View.Vfx
{
    public class CanNotTouchCardVfx : VfxBase
    {
        private bool _canTouchCard;
        private readonly bool _isUpdateHandCardsPlayability;
        private readonly bool _isEvolveTutorial;
        private event Func<bool> OnCheckEnd;

        public CanNotTouchCardVfx(bool isUpdateHandCardsPlayability = true, bool isEvolveTutorial = false)
        {
            _canTouchCard = false;
            _isUpdateHandCardsPlayability = isUpdateHandCardsPlayability;
            _isEvolveTutorial = isEvolveTutorial;
        }
        public CanNotTouchCardVfx(Func<bool> onCheckEnd)
        {
            _canTouchCard = false;
            OnCheckEnd = onCheckEnd;
        }
        /// <summary>
        /// IsEnd mirrors _canTouchCard; the setter ignores any assigned value.
        /// </summary>
        public override bool IsEnd { get { return _canTouchCard; } protected set { } }

        /// <summary>
        /// 外部から明示的に呼んで演出を終わらせたい場合はこちらを呼んでください。
        /// </summary>
        /// <param name="isEvolveTutorialEnd">進化チュートリアル演出終了時の時のみ</param>
        public void End(bool isEvolveTutorialEnd = false)
        {
            // 進化のチュートリアル演出なのに、外部からEndを読んでほしくない時は、ここで弾く
            // 上記以外の場合は、ここで弾かない
            if (_isEvolveTutorial && !isEvolveTutorialEnd)
            {
                return;
            }
            // Nothing resets _canTouchCard to false after construction, so once ended the effect
            // stays finished.
            _canTouchCard = true;
            if (!_isUpdateHandCardsPlayability)
            {
                return;
            }
            BattleManagerBase.GetIns().BattlePlayer.UpdateHandCardsPlayability(false);
            if (GameMgr.GetIns().IsAdminWatch)
            {
                BattleManagerBase.GetIns().BattleEnemy.UpdateHandCardsPlayability(false);
            }
        }

        public override void Update(float dt, List<IEffectVfx> effectVfxList)
        {
            // The callback is polled only when one was given and only until it returns true. The
            // base Update runs on those same frames.
            if (!_canTouchCard && OnCheckEnd != null)
            {
                base.Update(dt, effectVfxList);
                _canTouchCard = OnCheckEnd();
            }
            // The callback constructor leaves this flag at its default false, so no playability
            // refresh happens in that mode.
            if (!_isUpdateHandCardsPlayability)
            {
                return;
            }
            // Playability is refreshed on every Update, including after the effect has ended.
            BattleManagerBase.GetIns().BattlePlayer.UpdateHandCardsPlayability(false);
            if (GameMgr.GetIns().IsAdminWatch)
            {
                BattleManagerBase.GetIns().BattleEnemy.UpdateHandCardsPlayability(false);
            }
        }
    }
}
