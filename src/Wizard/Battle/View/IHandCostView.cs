/*
 * Contract for the cost shown on a hand card, with enter and exit hooks, cost updates and an
 * animation reset.
 */
namespace Wizard.Battle.View
{
    public interface IHandCostView
    {
        void OnEnter();
        void OnExit();
        void UpdateCost(int cost, int fixedUseCost, bool isGenerateInHand, bool playEffect);
        void UpdateCostWithoutFixedUse(int cost);
        void InitAnim();
    }
}
