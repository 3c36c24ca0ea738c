/*
 * A frame-effect control that passes null to the base constructor for the card-template function
 * and both attack-check functions. Its update, toggle, show and hide overrides are empty, so calls
 * through it change nothing on screen.
 */
using System;
using UnityEngine;
using static Global;

namespace Wizard.Battle.View
{
    public class NullInPlayCardFrameEffectControl : InPlayCardFrameEffectControl
    {
        public NullInPlayCardFrameEffectControl() : base(null, null, null) {
        }

        public override void UpdateCanAttackEffect(Func<bool> isUnableToAttackClassFunc = null, bool isSelfTurn = true) {
        }
        public override void ToggleTargetSelectEffect(bool enable, bool isAttackTargetSelectInitiator = false) {
        }
        protected override void ShowFrameEffect(Color effectColor, Action<ParticleSystem> particleSystemModifier = null) {
        }
        public override void HideFrameEffect() {
        }
    }
}
