/*
 * Enemy-side attack control that skips attack pairing and idle effects, returning the NullVfx
 * instance or a fall-to-ground effect after an attack.
 */
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

public class EnemyAttackSelectControl : AttackSelectControl
{
	public override void RegisterAttackPair(AttackSelectControl.AttackPair attackPair)
	{
		// 敵はターゲットを探して攻撃する挙動はないので何もしない
	}

	public override VfxBase RemoveAttackPairVfx(IBattleCardView attackInitiator, IBattleCardView attackTarget)
	{
		return NullVfx.GetInstance();
	}

	public override VfxBase ResetCardAfterAttack(IBattleCardView cardToReset)
	{
		// Only cards that pass IsCardTranslatable get the fall effect; the others get the shared
		// NullVfx instance.
		if (IsCardTranslatable(cardToReset))
		{
			return new FallToGroundVfx(cardToReset.CardWrapObject);
		}

		return NullVfx.GetInstance();
	}

	public override void StartCardIdling(IBattleCardView battleCardView)
	{
		// 抽象メソッドであるので記述。プレイヤーの場合は待受け状態になったときに必要な演出を返すが、敵の場合は不要
	}
}
