/*
 * Copies the player's current deck card count onto its status panel when played, then marks itself
 * finished at once so the next effect can start.
 */
namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// デッキ枚数変化演出
	/// </summary>
	public class DeckChangeVfx : VfxBase
	{
		private readonly BattlePlayerBase battlePlayerBase;

		public DeckChangeVfx(BattlePlayerBase battlePlayerBase)
		{
			this.battlePlayerBase = battlePlayerBase;
		}

		public override void Play()
		{
			battlePlayerBase.StatusPanelControl.SetDeck(battlePlayerBase.DeckCardList.Count);
			IsEnd = true;
		}
	}
}
