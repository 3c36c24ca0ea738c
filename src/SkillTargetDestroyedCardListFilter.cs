/*
 * Collects the dead cards of all given players, first from each player's necromance zone cards and
 * then from their cemeteries, into one list.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// プレイヤーの墓地ゾーンに置かれているカードフィルター
public class SkillTargetDestroyedCardListFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		// 戦闘プレイヤーのスキルが場から破壊されたカードリストを返す
		var list = new List<IReadOnlyBattleCardInfo>();
		// Both zones are filtered the same way, and entries of type NullBattleCard are skipped.
		list.AddRange(battlePlayerInfos.SelectMany(p => p.SkillInfoNecromanceZoneCards.Where(pp => 
			pp.IsDead &&
			!(pp is NullBattleCard)
		)));
		list.AddRange(battlePlayerInfos.SelectMany(p => p.SkillInfoCemeterys.Where(pp =>
			pp.IsDead &&
			!(pp is NullBattleCard)
		)));
		return list;
	}
}
