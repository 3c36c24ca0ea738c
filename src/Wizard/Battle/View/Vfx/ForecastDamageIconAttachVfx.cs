/*
 * Forecast icon that shows a damage amount on a card view. The base class loads and attaches the
 * "UI/Battle/ForecastDamage" prefab under "forecast_damage". Setup here applies the base
 * placement, then writes "-" plus the damage into the DamageLabel child, so a damage of 3 shows
 * "-3".
 */
using UnityEngine;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx {
    public class ForecastDamageIconAttachVfx : ForecastIconVfxBase {
        public const string ICON = "forecast_damage";

        private readonly int _damage;

        public ForecastDamageIconAttachVfx(int damage, IBattleCardView view, IBattleResourceMgr resourceMgr) : base(view, resourceMgr) {
            _damage = damage;
        }

        protected override string ResourcePath {
            get { return "UI/Battle/ForecastDamage"; }
        }

        protected override string FORECAST_ICON_NAME {
            get { return ICON; }
        }

        protected override void Setup(GameObject iconObject) {
            base.Setup(iconObject);
            iconObject.transform.Find("DamageLabel").GetComponent<UILabel>().text = "-" + _damage;
        }
    }
}
