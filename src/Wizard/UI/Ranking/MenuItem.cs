/*
 * Displays one drumroll entry. Init stores the parameter, sets the title from the SystemText id
 * and picks the icon. Unset, Blue and Sealed formats use the default behaviour's small icon, and
 * every other format uses the fixed sprite "icon_2pick".
 */
using UnityEngine;

namespace Wizard.UI.Ranking
{
	public class MenuItem : MonoBehaviour
	{
		[SerializeField] private UILabel _labelFormatTitle = null;
		[SerializeField] private UISprite _spriteFormatIcon = null;

		private RankingMenuItemInitParam _initParam = null;

		public RankingUI.RANKING_TYPE RankingType
		{
			// Reads through _initParam, so it throws NullReferenceException if accessed before
			// Init.
			get { return this._initParam.RankingType; }
		}

		public void Init(RankingMenuItemInitParam initParam)
		{
			this._initParam = initParam;
			var format = initParam.Format;
			var formatTitle = Data.SystemText.Get(initParam.TextId);

			switch (format)
			{
				case Format.Unset:
				case Format.Blue:
				case Format.Sealed:
					this._labelFormatTitle.text = formatTitle;
					this._spriteFormatIcon.spriteName = FormatBehaviorManager.GetDefaultBehaviour(format).SmallIconSpriteName;
					break;
				default:
					this._labelFormatTitle.text = formatTitle;
					this._spriteFormatIcon.spriteName = "icon_2pick";
					break;
			}
		}
	}
}
