/*
 * Forecast icon for a skill with a random element. Besides the prefab path and icon name, it moves
 * the icon above the base placement for any card that is not a class card.
 */
using UnityEngine;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
  public class ForecastRandomSkillUseCardVfx : ForecastIconVfxBase
  {
    public const string ICON = "forecast_random";
    const float FIELD_OFFSET = 35f;

    protected override string ResourcePath => "UI/Battle/ForecastRandom";
    protected override string FORECAST_ICON_NAME => ICON;

    public ForecastRandomSkillUseCardVfx(IBattleCardView view, IBattleResourceMgr resourceMgr) : base(view, resourceMgr)
    {
    }

    public static ForecastRandomSkillUseCardVfx Create(IBattleCardView view, IBattleResourceMgr resourceMgr)
    {
      return new ForecastRandomSkillUseCardVfx(view, resourceMgr);
    }

    protected override void Setup(GameObject iconObject)
    {
      base.Setup(iconObject);

      // For non-class cards, the icon's local position is reset to the view's forecast position
      // plus 35 on y and OFFSET_Z on z, replacing what base setup set; class cards keep the base
      // placement.
      if(!_view.CardInfo.IsClass)
        iconObject.transform.localPosition = _view.ForecastIconPosition + new Vector3(0f, FIELD_OFFSET, OFFSET_Z);
    }
  }
}
