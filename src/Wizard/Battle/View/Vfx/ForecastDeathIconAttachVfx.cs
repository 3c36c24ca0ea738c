/*
 * Forecast icon effect for death. It gives ForecastIconVfxBase the prefab path and icon name it
 * loads and attaches, and the public ICON constant lets other code match that name.
 */
using UnityEngine;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
  public class ForecastDeathIconAttachVfx : ForecastIconVfxBase
  {
    public const string ICON = "forecast_death";
    const float FIELD_OFFSET = 5f;

    protected override string ResourcePath => "UI/Battle/ForecastDeath";
    protected override string FORECAST_ICON_NAME => ICON;

    public ForecastDeathIconAttachVfx(IBattleCardView view, IBattleResourceMgr resourceMgr) : base(view, resourceMgr)
    {
    }
  }
}
