/*
 * Reveals a card at the center for a skill draw. After the shared setup steps, it shows the number
 * label and moves the card to the center with a turn. It then pauses 0.3 s and plays the charge
 * effect. Init runs first, because RegisterOpenCardVfx reads its fields.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// プレイヤー場面のカードをセンター演出
	/// </summary>
	public class OpenDrawSkillVfx : OpenCardVfx
	{
		//カードがセンターで停止する時間
		private const float CARD_CENTER_STOP_TIME = 0.3f;

		public OpenDrawSkillVfx(IBattleCardView cardView, bool isLegend)
		{
			Init(cardView, CARD_TRANSFORM_POSITION, isLegend);

			RegisterOpenCardVfx();
		}
			
		private void RegisterOpenCardVfx()
		{
			var isPlayer = _cardView.CardInfo.IsPlayer;

			Register(new StopCardMaskVfx(_cardView));
			Register(PrepareMoveCard(isPlayer ? _battleManager.CardHolder : _battleManager.ECardHolder));
			Register(_cardView.LoadResource());
			Register(new DummyDeckChangeCardVfx(_cardView.CardInfo.IsPlayer, _battleManager.GetBattlePlayer(isPlayer).DeckCardList.Count));
			Register(MoveCardAndTurn());

		}

		protected VfxBase MoveCardAndTurn()
		{
			// Only recovery skips this. Unlike MoveCard, the hand's visibility is not checked.
			if (BattleManagerBase.GetIns().IsRecovery) {
				return NullVfx.GetInstance();
			}
			var seq1 = SequentialVfxPlayer.Create(new ShowCardNumberLabelVfx(_cardView, true, true, true));

			// Y軸に回転させつつセンターに配置
			seq1.Register(MoveCardCenter());
			seq1.Register(WaitVfx.Create(CARD_CENTER_STOP_TIME));

			seq1.Register(InstantVfx.Create(() =>
			{
				PlayCardOpenEffect();
			}));

			return seq1;
		}

		/// <summary>
		/// Replaces the base legend-only effect: every card gets the charge effect, and legendary
		/// cards get the _LD variant.
		/// </summary>
		protected override void PlayCardOpenEffect()
		{
			var openType = EffectMgr.EffectType.SKL_CHARGE_CARD;
			if(_isLegend){
				openType = EffectMgr.EffectType.SKL_CHARGE_CARD_LD;
			}

			//エフェクトを出す。
			var effect = GameMgr.GetIns().GetEffectMgr().Start(openType, _cardView.Transform.position);
			if (effect != null)
			{
				effect.GetGameObjIns().transform.rotation = _cardView.Transform.rotation;
			}
		}
	}
}
