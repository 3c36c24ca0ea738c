/*
 * Contract for an effect that is updated, reports completion through IsEffectEnd, and can be
 * destroyed.
 */
namespace Wizard.Battle.View.Vfx
{
    public interface IEffectVfx
    {
        bool IsEffectEnd { get; }

        void RemoveCheck();
        void DestroyEffect();
        void UpdateEffect();
    }
}
