/*
 * Lists the dead cards that are not NullBattleCard from the given players' necromance zones and
 * cemeteries, keeping those destroyed in the current turn.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// プレイヤーの墓地ゾーンに置かれているカードフィルター
public class SkillTargetDestroyedThisTurnCardListFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		var list = new List<IReadOnlyBattleCardInfo>();
		var manager = BattleManagerBase.GetIns();
		int turn = manager.CurrentTurn;
		// Both the turn number and whose turn it is must match. With CurrentTurn 5 and IsSelfTurn
		// true, a card with DestroyedTurn 5 and IsDestroySelfTurn false is excluded.
		bool self = manager.BattlePlayer.IsSelfTurn;

		// 戦闘プレイヤーのスキルがこのターン破壊したカードリストを返す,
		list.AddRange(battlePlayerInfos.SelectMany(p => p.SkillInfoNecromanceZoneCards.Where(pp => 
			pp.IsDead && 
			!(pp is NullBattleCard) && 
			pp.DestroyedTurn == turn &&
			pp.IsDestroySelfTurn == self
		)));
		list.AddRange(battlePlayerInfos.SelectMany(p => p.SkillInfoCemeterys.Where(pp =>
			pp.IsDead &&
			!(pp is NullBattleCard) && 
			pp.DestroyedTurn == turn &&
			pp.IsDestroySelfTurn == self
		)));
		return list;
	}
}
