/*
 * Replays the generation effect on a player's hand card cost label. Nothing is registered under
 * recovery. Otherwise the owner, hand and isGenerateInHand checks run when the instant step plays,
 * and only then are the load and play steps added.
 */
namespace Wizard.Battle.View.Vfx
{
	using System;
	using UnityEngine;

	/// <summary>
	/// 発生演出
	/// </summary>
	public class CostSwitchVfx : SequentialVfxPlayer
	{
		///<summary>
		/// コンストラクタ
		///</summary>
		public CostSwitchVfx(
			IBattleCardView view,
			Func<bool> getIsInHandCard,
			Func<bool> getIsInPlayQueue,
			bool isGenerateInHand = true)
		{
			if (BattleManagerBase.GetIns().IsRecovery)
			{
				return;
			}

			GameObject effectGameObject = null;
			_view = view;
			_getIsInHandCard = getIsInHandCard;
			_getIsInPlayQueue = getIsInPlayQueue;

			this.Register(InstantVfx.Create(
				() =>
				{
					//発生が手札の時はもう一度発生エフェクトを再生しておく
					if (!_view.CardInfo.IsPlayer ||
						getIsInHandCard == null ||
						!_getIsInHandCard() ||
						!isGenerateInHand)
					{
						return;
					}

					//発生エフェクト
					this.Register(
						new WaitLoadEffectAndSetSeVfx(
							"stt_act_enhance_1",
							"se_stt_act_enhance_1",
							(e) =>
							{
								effectGameObject = e;
								// The play queue check runs in the load callback, after the effect
								// exists and before PlayEffectAndSeVfx reads effectGameObject.
								if (_getIsInPlayQueue())
								{
									//場エリアに使う場合はレイヤを調整する
									MotionUtils.SetLayerAll(
										effectGameObject,
										31);
								}
							}));

					// The getter lambda reads effectGameObject when it plays, so it sees the
					// object assigned in the load callback.
					this.Register(
						new PlayEffectAndSeVfx(() => effectGameObject,
							_view.CardTemplate.NormalCostLabelTemp.transform,
						true, false, false));
				}));
		}

		/// <summary>ステータス変更対象になったカードのビュー。</summary>
		private IBattleCardView _view;
		/// <summary>手札にあるかどうか。</summary>
		private Func<bool> _getIsInHandCard;
		/// <summary>手札が場エリアにあるかどうか。</summary>
		private Func<bool> _getIsInPlayQueue;
	}
}
