/*
 * Frame-effect control for unit cards in play. It shows the normal or evolved frame depending on
 * whether the evolved field mesh is active. The frame colour shows whether the unit can attack
 * freely or only with a restriction. A flag set when this card starts attack-target selection
 * freezes the can-attack frame until selection ends.
 */
using System;
using UnityEngine;
using static Global;

namespace Wizard.Battle.View
{
    public class UnitInPlayCardFrameEffectControl : InPlayCardFrameEffectControl
    {
        bool _isSelectingAttackTarget;
        public UnitInPlayCardFrameEffectControl(
            Func<CardTemplate> getCardTemplateFunc,
            Func<bool> getIsAbleToAttackFunc,
            Func<bool> getIsUnableToAttackClassFunc)
            : base(getCardTemplateFunc, getIsAbleToAttackFunc, getIsUnableToAttackClassFunc) {
        }

        public override void UpdateCanAttackEffect(Func<bool> isUnableToAttackClassFunc = null, bool isSelfTurn = true)
        {
            // While this card is choosing an attack target, the frame is left as it is, so turn or
            // attack-state changes do not hide it.
            if (_isSelectingAttackTarget)
            {
                return;
            }
            if (!isSelfTurn) {
                HideFrameEffect();
                return;
            }
            if (!IsAbleToAttack)
            {
                HideFrameEffect();
                _isSelectingAttackTarget = false;
                return;
            }
            // A supplied function overrides the IsUnableToAttackClass property; a true result
            // picks the restricted colour.
            var frameColor = (isUnableToAttackClassFunc?.Invoke() ?? IsUnableToAttackClass) ? FRAME_COLOR_CAN_ACT_RESTRICTED : FRAME_COLOR_CAN_ACT;
            ShowFrameEffect(frameColor);
        }
        public override void ToggleTargetSelectEffect(bool enable, bool isAttackTargetSelectInitiator = false)
        {
            if (isAttackTargetSelectInitiator) {
                // Only the initiating card records the selection state; other cards just get the
                // base toggle.
                _isSelectingAttackTarget = enable;
            }
            base.ToggleTargetSelectEffect(enable, isAttackTargetSelectInitiator);
        }
        public override void HideFrameEffect()
        {
            CardTemplate.FrameEffectNormal.SetActive(false);
            CardTemplate.FrameEffectEvolve.SetActive(false);
        }
        protected override GameObject GetInPlayFrameEffect()
        {
            if (!CardTemplate.FieldEvolMeshTemp.gameObject.activeSelf)
            {
                return CardTemplate.FrameEffectNormal;
            }
            else
            {
                return CardTemplate.FrameEffectEvolve;
            }
        }
    }
}
