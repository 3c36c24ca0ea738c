using System;
using UnityEngine;
using static Global;

namespace Wizard.Battle.View
{
    /// <summary>
    /// The glowing frame of a card on the field: lit in one colour when it may attack, in another
    /// when it may be chosen as a target.
    /// </summary>
    public class InPlayCardFrameEffectControl
    {
        private readonly Func<CardTemplate> _getCardTemplateFunc;
        private readonly Func<bool> _getIsAbleToAttackFunc;
        private readonly Func<bool> _getIsUnableToAttackClassFunc;

        public InPlayCardFrameEffectControl(Func<CardTemplate> getCardTemplateFunc, Func<bool> getIsAbleToAttackFunc, Func<bool> getIsUnableToAttackClassFunc)
        {
            _getCardTemplateFunc = getCardTemplateFunc;
            _getIsAbleToAttackFunc = getIsAbleToAttackFunc;
            _getIsUnableToAttackClassFunc = getIsUnableToAttackClassFunc;
        }

        protected CardTemplate CardTemplate { get { return _getCardTemplateFunc(); } }
        protected bool IsAbleToAttack { get { return _getIsAbleToAttackFunc != null && _getIsAbleToAttackFunc(); } }
        protected bool IsUnableToAttackClass { get { return _getIsUnableToAttackClassFunc != null && _getIsUnableToAttackClassFunc(); } }

        /// <summary>Lights the frame when the card may attack on its side's turn.</summary>
        public virtual void UpdateCanAttackEffect(Func<bool> isUnableToAttackClassFunc = null, bool isSelfTurn = true)
        {
            if (!isSelfTurn || !IsAbleToAttack)
            {
                HideFrameEffect();
                return;
            }
            ShowFrameEffect((isUnableToAttackClassFunc?.Invoke() ?? IsUnableToAttackClass) ? FRAME_COLOR_CAN_ACT_RESTRICTED : FRAME_COLOR_CAN_ACT);
        }

        /// <summary>Lights (or puts out) the frame of a card that may be chosen.</summary>
        public virtual void ToggleTargetSelectEffect(bool enable, bool isAttackTargetSelectInitiator = false)
        {
            if (enable)
            {
                ShowFrameEffect(FRAME_COLOR_SELECTABLE);
            }
            else
            {
                HideFrameEffect();
            }
        }

        /// <summary>Shows the frame in the colour, letting the caller change its particles further.</summary>
        protected virtual void ShowFrameEffect(Color effectColor, Action<ParticleSystem> particleSystemModifier = null)
        {
            var frame = GetInPlayFrameEffect();
            if (frame == null)
            {
                return;
            }
            frame.SetActive(true);
            foreach (var particle in frame.GetComponentsInChildren<ParticleSystem>())
            {
                var main = particle.main;
                main.startColor = effectColor;
                particleSystemModifier?.Invoke(particle);
            }
        }

        public virtual void HideFrameEffect()
        {
            var frame = GetInPlayFrameEffect();
            if (frame != null)
            {
                frame.SetActive(false);
            }
        }

        protected virtual GameObject GetInPlayFrameEffect()
        {
            var template = CardTemplate;
            return template != null ? template.FrameEffectNormal : null;
        }
    }
}
