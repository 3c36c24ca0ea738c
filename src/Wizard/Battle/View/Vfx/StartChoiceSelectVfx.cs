/*
 * Runs the choice selection presentation in order. It shows the overlay background, hides attack
 * effects and loads target card resources. It then moves the targets under the choice holder and
 * shows the choice UI after 0.3 s, in parallel with SkillSelectHandCardsVfx. Under recovery
 * nothing is registered. StartSelectVfx builds the whole chain once at construction, but some
 * values, such as the acting card's position, are read again when their steps play.
 */
namespace Wizard.Battle.View.Vfx
{
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	/// <summary>
	/// 選択の演出
	/// </summary>
	public class StartChoiceSelectVfx : SequentialVfxPlayer
	{
		/// <summary>
		/// 選択のUIを表示するまでの時間
		/// </summary>
		public const float CHOICE_UI_TIME = 0.3f;

		/// <summary>
		/// カードの向きを入れ替えるための回転
		/// </summary>
		/// <value>180度Y軸に回転</value>
		private readonly Vector3 CARD_REVERSE_ROTATION
			= new Vector3(0f, 180f, 0f);

		/// <summary>
		/// 選択対象のカードのスケール
		/// </summary>
		private readonly Vector3 CHOICE_CARD_SCALE
			= new Vector3(4f, 4f, 31.25f);

		/// <summary>
		/// Cards offered for the choice; they are placed, rotated and scaled in list order and
		/// passed to the choice UI.
		/// </summary>
		private IList<BattleCardBase> _targetCards;
		/// <summary>
		/// 起点となるカード
		/// </summary>
		private BattleCardBase _actCard;
		/// <summary>
		/// スペル加速などで発生する加速のもととなるカード
		/// </summary>
		private BattleCardBase _accelerateCard;

		/// <summary>
		/// 選択の演出のコンストラクタ
		/// </summary>
		/// <param name="actCard">起点となるカード</param>
		/// <param name="list">対象のカード一覧</param>
		/// <param name="skill">強化効果のスキル</param>
		/// <param name="accelerateCard">加速などのもととなるカード</param>
		/// <param name="isHandSelect">手札を選択状態にするかどうか</param>
		/// <param name="isEvolve">進化かどうか</param>
		public StartChoiceSelectVfx(
			BattleCardBase actCard,
			IList<BattleCardBase> list,
			SkillBase skill,
			BattleCardBase accelerateCard,
			bool isHandSelect = false,
			bool isEvolve = false)
		{
			//リカバリーの場合演出を飛ばす
			if (BattleManagerBase.GetIns().IsRecovery) return;
			_targetCards = list;
			_actCard = actCard;
			_accelerateCard = accelerateCard;
			this.Register(StartSelectVfx(isHandSelect, skill, isEvolve));
		}

		/// <summary>
		/// 選択時の演出を開始
		/// </summary>
		/// <param name="isHandSelect">手札の選択かどうか</param>
		/// <param name="skill">強化効果系のスキル</param>
		/// <param name="isEvolve">進化かどうか</param>
		/// <returns>選択時の演出</returns>
		private VfxBase StartSelectVfx(bool isHandSelect, SkillBase skill, bool isEvolve)
		{
			var sqPlayer = SequentialVfxPlayer.Create();

			//演出前に背景を出しておく
			sqPlayer.Register(
				InstantVfx.Create(
					() => {
						var battle = BattleManagerBase.GetIns();
						battle.SubUIOverLayBG.PlayForward();
					})
			);

			//対象外カードのアタック系エフェクトを消す
			sqPlayer.Register(
				HideNonTargetCardAttackEffects()
			);

			var paPlayer = ParallelVfxPlayer.Create();

			//起点カードが表示されているかどうか
			bool isActiveCard =_actCard.BattleCardView.GameObject.activeSelf;

			// Read at build time as a fallback. When the acting card is active, the step below
			// overwrites this captured variable at play time, and the placement lambda sees the
			// new value because it captures the same variable.
			var startCardPosition = _actCard.BattleCardView.Transform
				.position;
			// isActiveCard is taken once while the chain is built, so the refresh, hiding and
			// collider steps are included or left out then, not at play time.
			if (isActiveCard)
			{
				sqPlayer.Register(
					InstantVfx.Create(() =>
					{
						startCardPosition = _actCard
						.BattleCardView.Transform.position;
					})
				);
				if (isHandSelect)
				{
					// A 0.01 s wait comes before the acting card is deactivated in hand selection.
					sqPlayer.Register(WaitVfx.Create(0.01f));

					sqPlayer.Register(
						InstantVfx.Create(() =>
						{
						//エフェクトを表示したくないので
						_actCard.BattleCardView
							.GameObject.SetActive(false);
						})
					);
				}

				//バトルカード側に選択されたことを通知する
				sqPlayer.Register(
					InstantVfx.Create(
						() =>
						{
							_actCard.SelfBattlePlayer.BattleView
								.SetNotCancelCollider(_targetCards.ToList(), true);
						}
					)
				);
			}

			//カードのロードについて
			//ロードが終わって無いカードはロード
			foreach (var card in _targetCards)
			{
				// Only unloaded targets get a load step; they are grouped in one parallel player
				// registered ahead of the placement step.
				if (!card.BattleCardView.IsLoadResorces)
				{
					//演出開始までにロード
					paPlayer.Register(
						card.LoadResource()
					);
				}
			}

			sqPlayer.Register(paPlayer);

			sqPlayer.Register(
				InstantVfx.Create(
					() =>
					{

						//本来はここに持っていきたかったがロード時点でセットしないと直すの難しそうだった
						GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_HAND_MOVE_CENTER);
						var nextRoot = BattleManagerBase.GetIns().ChoiceCardHolder.transform;

						if (isEvolve )
						{
							// Evolve choices go straight to positions computed for the target
							// count and indexed like _targetCards.
							IList<Vector3> targetPositions =
								SkillSelectHandCardsVfx.CalculatePositions(
									_targetCards.Count, true);

							for (int i = 0; i < _targetCards.Count; i++)
							{
								var targetCardView = _targetCards[i].BattleCardView;
								targetCardView.Transform.SetParent(nextRoot);
								targetCardView.GameObject.transform.position = targetPositions[i];
								// Both branches give every target the same 180 degree Y turn and
								// the (4, 4, 31.25) wrap scale.
								targetCardView.GameObject.transform.localEulerAngles =
									CARD_REVERSE_ROTATION;
								targetCardView.CardWrapObject.transform.localScale =
									CHOICE_CARD_SCALE;
							}
						}
						else
						{
							// Non-evolve targets all start stacked at the acting card's position.
							foreach (var card in _targetCards)
							{
								//所属を移動
								card.BattleCardView.Transform
									.SetParent(nextRoot);

								//いったん元のカードの位置に配置してから開始位置に移動する
								card.BattleCardView.GameObject.transform.position
									= startCardPosition;
								card.BattleCardView.GameObject
									.transform.localEulerAngles
									= CARD_REVERSE_ROTATION;

								card.BattleCardView.CardWrapObject.transform
									.localScale
									= CHOICE_CARD_SCALE;
							}
						}
					}
					)
				);

			var showSelectUIVfx
				= SequentialVfxPlayer.Create(
					WaitVfx.Create(CHOICE_UI_TIME),
					InstantVfx.Create(
						() =>
						{
							// The UI is tied to the accelerate card when one was given, otherwise
							// to the acting card.
							_actCard.SelfBattlePlayer.BattleView
							.ShowChoiceSelectUI(
								_accelerateCard ?? _actCard, _targetCards, skill, isEvolve);
						}
					)
				);

			// The UI step, delayed by CHOICE_UI_TIME, runs alongside SkillSelectHandCardsVfx,
			// whose kind follows isEvolve.
			var paP = ParallelVfxPlayer.Create(showSelectUIVfx);
			//選択演出開始
			var actCardVfx = new SkillSelectHandCardsVfx(
				_targetCards, isEvolve
					? SkillSelectHandCardsVfx.Kind.ChoiceEvolution
					: SkillSelectHandCardsVfx.Kind.Choice);

			paP.Register(actCardVfx);

			sqPlayer.Register(paP);
			return sqPlayer;
		}

		/// <summary>
		///  選択対象のカードのアタックのエフェクトを消す
		/// </summary>
		/// <returns>エフェクトを消す演出</returns>
		private VfxBase HideNonTargetCardAttackEffects()
		{
			// Each side's HideCardAttackEffects receives the same target list.
			var hidePa = ParallelVfxPlayer.Create();

			//プレイヤー側のエフェクトを消す
			hidePa.Register(
				BattleManagerBase.GetIns().BattlePlayer.BattleView.HideCardAttackEffects(_targetCards)
				);

			//アドミン観戦ならエネミー側も消す
			if (GameMgr.GetIns().IsAdminWatch)
			{
				hidePa.Register(
					BattleManagerBase.GetIns().BattleEnemy.BattleView.HideCardAttackEffects(_targetCards)
					);
			}

			return hidePa;
		}
	}
}
