/*
 * Cost display whose members all do nothing, for use wherever an IHandCostView is required but no
 * cost should be shown.
 */
namespace Wizard.Battle.View {
  public class HandCostViewNull : IHandCostView {
    public void OnEnter() { }
    public void OnExit() { }
    public void UpdateCost(int cost, int fixedUseCost, bool isGenerateInHand, bool playEffect) { }
    public void UpdateCostWithoutFixedUse(int cost) { }
    public void InitAnim() { }
  }
}
