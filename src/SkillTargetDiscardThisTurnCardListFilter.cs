/*
 * Lists the given players' discarded cards, excluding NullBattleCard entries, whose DestroyedTurn
 * and IsDestroySelfTurn match the manager's current turn and IsSelfTurn.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// プレイヤーがこのターン手札から捨てたカードフィルター
public class SkillTargetDiscardThisTurnCardListFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		var list = new List<IReadOnlyBattleCardInfo>();
		var manager = BattleManagerBase.GetIns();
		int turn = manager.CurrentTurn;
		bool self = manager.BattlePlayer.IsSelfTurn;

		// 戦闘プレイヤーがこのターン手札から捨てたカードリストを返す
		list.AddRange(battlePlayerInfos.SelectMany(p => p.SkillInfoDiscardedCards.Where(pp =>
			!(pp is NullBattleCard) &&
			pp.DestroyedTurn == turn &&
			pp.IsDestroySelfTurn == self
		)));
		return list;
	}
}
