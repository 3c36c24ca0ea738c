/*
 * Turns a card view's cost, attack, life and name labels on or off in a single Play call, and the
 * effect ends at once.
 */
namespace Wizard.Battle.View.Vfx {
	/// <summary>
	/// カードの数値ラベルの表示・非表示を切り替えるエフェクト
	/// </summary>
	public class ShowCardNumberLabelVfx : VfxBase {
		#region Fields

		// カードのビュー
		private readonly IBattleCardView _view;

		// 表示・非表示のどちらにするか
		private readonly bool _isShow;
		/// <summary>
		/// _isModifyLod and _isModifyNum default to true, so both label groups change unless a
		/// caller opts out.
		/// </summary>
		private readonly bool _isModifyLod;
		private readonly bool _isModifyNum;

		#endregion Fields

		#region Method

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="view">カードのビュー</param>
		/// <param name="isShow">表示するか</param>
		/// <param name="isModifyLod">LOD変更するか</param>
		/// <param name="isModifyNum">数値変更するか</param>
		public ShowCardNumberLabelVfx(IBattleCardView view, bool isShow, bool isModifyLod = true, bool isModifyNum = true) {
			_view = view;
			_isShow = isShow;
			_isModifyLod = isModifyLod;
			_isModifyNum = isModifyNum;
		}

		/// <summary>
		/// 演出を開始する
		/// </summary>
		public override void Play() {
			base.Play();

			CardTemplate cardTemp = _view.CardTemplate;
			
			// Attack and life labels change only for units, while the cost label changes for every
			// card; _isModifyLod controls only the name label.
			if (_isModifyNum) {
				if (_view.CardInfo.IsUnit) {
					cardTemp.NormalAtkLabelTemp.enabled = _isShow;
					cardTemp.NormalLifeLabelTemp.enabled = _isShow;
				}
				_view.SetCostLabelEnable(_isShow);
			}

			if (_isModifyLod) {
				cardTemp.NormalNameLabelTemp.enabled = _isShow;
			}

			// 演出が終わったことにする
			IsEnd = true;
		}

		#endregion Method
	}
}
