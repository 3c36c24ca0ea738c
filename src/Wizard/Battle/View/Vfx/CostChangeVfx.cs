/*
 * Plays a hand card cost change: an optional cost up or down effect with sound, followed by the
 * parameter change vfx from CalcHandCost. The presenter is computed in the constructor. Whether to
 * show the effect is decided inside an instant step when the sequence plays, and that step
 * registers the effect steps and the parameter vfx on this player.
 */
namespace Wizard.Battle.View.Vfx
{
	using System;
	using UnityEngine;

	/// <summary>
	/// コスト変化の演出を行う
	/// </summary>
	public class CostChangeVfx : SequentialVfxPlayer
	{
		/// <summary>
		/// コストが下がった時のエフェクト
		/// </summary>
		private const string COST_DOWN_EFFECT = "stt_act_costdown_1";

		/// <summary>
		/// コストが下がった時のSE
		/// </summary>
		private const string COST_DOWN_EFFECT_SE = "se_stt_act_costdown_1";

		/// <summary>
		/// コストが上がった時のエフェクト
		/// </summary>
		private const string COST_UP_EFFECT = "stt_act_costup_1";

		/// <summary>
		/// コストが上がった時のSE
		/// </summary>
		private const string COST_UP_EFFECT_SE = "se_stt_act_costup_1";

		/// <summary>
		/// ロードアトミーのカードID
		/// </summary>
		private const int LORD_ATOMY_ID = 101541020;

		/// <summary>ステータス変更対象になったカード。</summary>
		private readonly BattleCardBase _target;
		/// <summary>カードビュー。</summary>
		private readonly IBattleCardView _view;
		/// <summary>手札に保持してないカードかどうか。</summary>
		private readonly Func<bool> _getIsNotHandCard;
		/// <summary>
		/// スペルチャージかどうか
		/// </summary>
		private readonly bool _isSpellCharge;

		///<summary>
		/// コスト書き換え演出を登録します。
		/// </summary>
		public CostChangeVfx(
			BattleCardBase target,
			Func<bool> getIsNotHandCard,
			bool isSpellCharge = false,
			bool isAdd = false)
		{
			GameObject effectGameObject = null;

			_target = target;
			_view = target.BattleCardView;
			_getIsNotHandCard = getIsNotHandCard;
			_isSpellCharge = isSpellCharge;
			// Computed at construction; its Vfx is the one registered later unless the special
			// card below recomputes it.
			var presenter = _target.CalcHandCost(true);
			var paramChangeVfx = presenter.Vfx;

			//特殊処理
			this.Register(
				InstantVfx.Create(() =>
				{
					//条件を満たすなら、エフェクトを出す
					if (
						(_view.CardInfo.IsPlayer || GameMgr.GetIns().IsAdminWatch) &&
						_getIsNotHandCard != null && _getIsNotHandCard() == false &&
						_isSpellCharge == false)
					{
						// Reached only for a card shown to the local player or an admin watcher,
						// whose getIsNotHandCard callback exists and returns false, outside spell
						// charge; isAdd picks the up assets, otherwise the down ones.
						this.Register(
							new WaitLoadEffectAndSetSeVfx(
								isAdd ? COST_UP_EFFECT : COST_DOWN_EFFECT,
								isAdd ? COST_UP_EFFECT_SE : COST_DOWN_EFFECT_SE,
								(e) => effectGameObject = e)
						);

						this.Register(
							new PlayEffectAndSeVfx(() => effectGameObject,
									_view.Transform, false, false, true)
						);

						// For this card ID the hand cost is recomputed at play time, and the
						// captured paramChangeVfx is replaced before it is registered below.
						if (_target.BaseParameter.BaseCardId == LORD_ATOMY_ID)
						{
							presenter = _target.CalcHandCost(true);
							paramChangeVfx = presenter.Vfx;
						}
					}

					//パラメータ演出を行う
					this.Register(paramChangeVfx);
				}));
		}
	}
}
