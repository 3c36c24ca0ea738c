/*
 * Reveals the player's card, always starting from the player's card holder. The final MoveCard
 * step is skipped during recovery or while the hand is hidden. Init runs before registration,
 * because the steps read its fields.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// プレイヤー場面のカードをセンター演出
	/// </summary>
	public class PlayerOpenCardVfx : OpenCardVfx
	{

		public PlayerOpenCardVfx(IBattleCardView cardView, Vector3 pos, bool isLegend)
		{
			Init(cardView, pos, isLegend);
			RegisterOpenCardVfx();
		}

		private void RegisterOpenCardVfx()
		{
			var isPlayer = _cardView.CardInfo.IsPlayer;

			Register<StopCardMaskVfx>(new StopCardMaskVfx(_cardView));
			Register(PrepareMoveCard(_battleManager.CardHolder));
			Register(_cardView.LoadResource());
			Register(new DummyDeckChangeCardVfx(_cardView.CardInfo.IsPlayer, _battleManager.GetBattlePlayer(isPlayer).DeckCardList.Count));
			Register(MoveCard());
		}
	}
}
