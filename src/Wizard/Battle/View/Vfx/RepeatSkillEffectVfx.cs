/*
 * Queues a repeat-skill effect for one card view. For the "when_play" or "when_destroy" timing, it
 * registers an effect with its sound at the card's transform, followed by a WAIT_REPEAT_TIME
 * pause.
 */
using UnityEngine;
using Wizard.Battle.Model;
using Wizard.Battle.Model.CardDataAccess;
using Wizard.Battle.Resource;
using Wizard.Battle.View;

namespace Wizard.Battle.View.Vfx{
    public class RepeatSkillEffectVfx : SequentialVfxPlayer
    {
        private readonly IBattleCardView _cardView;

        /// <summary>
        /// Seconds to wait after the effect before the sequential player moves on.
        /// </summary>
        private const float WAIT_REPEAT_TIME = 1.0f;


        public RepeatSkillEffectVfx(
             IBattleCardView cardView
             , string repeatTiming
        )
        {
            // With no card view or game object, nothing is registered and the sequence stays
            // empty.
            if (cardView == null || cardView.GameObject == null){
                return;
            }

            if (repeatTiming == "when_play")
            {
                var intHighVoltageWhenForOnField = new LoadAndPlayEffectVfx(
                    "btl_unique_loki_2",
                    "se_btl_unique_loki_2",
                    cardView.Transform,
                    0.0f
                );
                Register(intHighVoltageWhenForOnField);

                var rehasalPerformanceForOnField = WaitVfx.Create(WAIT_REPEAT_TIME);
                Register(rehasalPerformanceForOnField);
                
                return;
            }

            // Any timing other than these two registers nothing.
            if (repeatTiming == "when_destroy")
            {
                var asphalt = new LoadAndPlayEffectVfx(
                    "btl_unique_twilightqueen_2",
                    "se_btl_unique_twilightqueen_2",
                    cardView.Transform,
                    0.0f
                );
                Register(asphalt);

                var rehasal = WaitVfx.Create(WAIT_REPEAT_TIME);
                Register(rehasal);
            }
        }
    }
}
