/*
 * Shows reflected damage; everything comes from DamageVfx except the start position, which moves
 * 0.25 units against the knockback direction.
 */
namespace Wizard.Battle.View.Vfx
{
	using UnityEngine;

	/// <summary>
	/// 反射されたダメージの演出
	/// </summary>
	public class ReflectedDamageVfx : DamageVfx
	{
		/// <summary>エフェクトの座標をずらす距離を決める比重</summary>
		private readonly float DAMAGE_POSITION_OFFSET_Y = -0.25f;

		protected override Vector3 StartPosition
		{
			get
			{
				// A player card's number sits 0.25 lower and an enemy card's 0.25 higher, because
				// knockback points up for players and down for enemies.
				return base.StartPosition + DAMAGE_POSITION_OFFSET_Y * GetKnockbackDirection(_targetCardView);
			}
		}
		
		/// <summary>
		/// ダメージ演出
		/// </summary>
		/// <param name="targetCardView">ダメージ演出を行うカード</param>
		/// <param name="damage">ダメージ値</param>
		public ReflectedDamageVfx(IBattleCardView targetCardView, int damage)
			: base(targetCardView, damage)
		{
		}
	}
}
