/*
 * Declares a single flag on virtual cards recording whether a random skill was used.
 */
namespace Wizard.Battle.Card
{
	// 仮想カードとして様々な用途に利用するカード。
	// 戦闘中の保存データに保存したりはしない。
	// ランタイムで作成した動的カードであっても、存在に依存関係があるカードの場合は保存対象にする。
	public interface IVirtualBattleCard
	{
        bool UsedRandomSkill { get; set; }
	}
}
