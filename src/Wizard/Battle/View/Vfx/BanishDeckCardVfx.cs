/*
 * Shows a deck card being pulled from its owner's card holder to the center and destroyed. The
 * constructor calls Init first, because RegisterOpenCardVfx reads _cardView and _battleManager.
 * RegisterOpenCardVfx then queues these steps in order: mask stop, placement at the holder,
 * resource load, a dummy deck-count change, and the move-and-destroy sequence.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// プレイヤーorCPUが山札カードを壊すアニメーション
	/// </summary>
	public class BanishDeckCardVfx : OpenCardVfx
	{
		private const float CARD_HIDDEN_TIME = 0.2f;	//カードが消えるまでの時間
		private const float BANISH_WAIT_TIME = 1.2f;	//壊し終えてから消えるまでの時間

		public BanishDeckCardVfx(IBattleCardView cardView)
		{
			Init(cardView, CARD_TRANSFORM_POSITION, false);
			RegisterOpenCardVfx();
		}
		
		/// <summary>
		/// 出現演出による山札数の変化用にダミー情報を登録する。
		/// 時間が止まらないように場所を分けて登録している。
		/// </summary>
		private void RegisterOpenCardVfx()
		{
			var isPlayer = _cardView.CardInfo.IsPlayer;
			Register(new StopCardMaskVfx(_cardView));
			// Picks the player's or the opponent's holder by the card's owner, so the card starts
			// from that side's deck position.
			Register(PrepareMoveCard(isPlayer ? _battleManager.CardHolder : _battleManager.ECardHolder));
			Register(_cardView.LoadResource());
			Register(new DummyDeckChangeCardVfx(_cardView.CardInfo.IsPlayer, _battleManager.GetBattlePlayer(isPlayer).DeckCardList.Count));
			Register(MoveCardAndBanish());
		}

		/// <summary>
		/// 山札を壊す用
		/// </summary>
		/// <returns></returns>
		protected VfxBase MoveCardAndBanish()
		{
			// During recovery, or while the player's hand is hidden, the move and destroy become a
			// no-op, so nothing animates.
			if (BattleManagerBase.GetIns().IsRecovery || !BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView.HandControl.IsVisibleHand())
			{
				return NullVfx.GetInstance();
			}

			var SEQseq = SequentialVfxPlayer.Create(MoveCardCenter());

			//破壊エフェクト
			var pair = new DestroyVfx.FileNamePair("cmn_card_destroy_6");
			SEQseq.Register(new LoadAndPlayEffectVfx(pair.ObjectFileName, pair.SeFileName, _cardView.Transform));
			//カードが見えなくなるまでの時間
			SEQseq.Register(WaitVfx.Create(CARD_HIDDEN_TIME));
			SEQseq.Register(InstantVfx.Create(() => {
				// The card is deactivated only after CARD_HIDDEN_TIME has passed since the destroy
				// effect started.
				_cardView.GameObject.SetActive(false);
			}));
			//壊し終えてから消えるまで
			SEQseq.Register(WaitVfx.Create(1f));
			return SEQseq;
		}
	}
	
}
