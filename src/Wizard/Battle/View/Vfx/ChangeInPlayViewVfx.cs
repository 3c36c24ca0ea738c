/*
 * Switches a card view from its hand look to its field look within one Play call. It resets the
 * view to base parameters, hides the card mesh, shows the field mesh and marks the in-play model
 * active. For units it also swaps the hand stat labels for the field ones.
 */
namespace Wizard.Battle.View.Vfx
{
	public class ChangeInPlayViewVfx : VfxBase
	{
		private readonly IBattleCardView _view;

		public ChangeInPlayViewVfx(IBattleCardView view)
		{
			_view = view;
		}

		public override void Play()
		{
			base.Play();

			_view.ResetCardView(_view.CardInfo.BaseParameter);

			var cardTemp = _view.GameObject.GetComponent<CardTemplate>();
			cardTemp.CardNormalTemp.gameObject.SetActive(false);
			cardTemp.FieldNormalMeshTemp.gameObject.SetActive(true);

			_view.InPlayModelActive = true;

			if(_view.CardInfo.IsUnit)
			{
				// The cast expects every view whose card is a unit to be a UnitBattleCardView.
				var unitView = (UnitBattleCardView)_view;
				if(unitView._handParameterInfo != null)
				{
					unitView._handParameterInfo.SetActive(false); 
				}

				cardTemp.NormalAtkLabelTemp.gameObject.SetActive(false);
				cardTemp.NormalLifeLabelTemp.gameObject.SetActive(false);
				cardTemp.AtkLabelTemp.transform.parent.gameObject.SetActive(true);
				cardTemp.LifeLabelTemp.transform.parent.gameObject.SetActive(true);
			}

			IsEnd = true;
		}
	}
}
