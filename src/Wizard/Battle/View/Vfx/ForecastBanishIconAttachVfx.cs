/*
 * Forecast icon effect for banishment. It gives ForecastIconVfxBase the prefab path and icon name
 * that the base loads and attaches to the card view.
 */
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
  public class ForecastBanishIconAttachVfx : ForecastIconVfxBase
  {
    public const string ICON = "forecast_banish";

    protected override string ResourcePath => "UI/Battle/ForecastBanish";
    protected override string FORECAST_ICON_NAME => ICON;

    public ForecastBanishIconAttachVfx(IBattleCardView view, IBattleResourceMgr resourceMgr) : base(view, resourceMgr)
    {
    }
  }
}
