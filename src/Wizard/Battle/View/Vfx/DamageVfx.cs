/*
 * Shows a damage number on a card together with hit feedback. The constructor adds a red-to-white
 * flash, skipped under recovery, and a step that blocks hand card play and starts StartShowValue.
 * When the number is set up, the overridden SetupNumberAnimation knocks the card back and picks a
 * light or strong hit effect.
 */
namespace Wizard.Battle.View.Vfx
{
	using UnityEngine;

	/// <summary>
	/// ダメージ演出
	/// </summary>
	public class DamageVfx : DamageVfxBase
	{
		/// <summary>
		/// 強烈なダメージの最小値
		/// </summary>
		public const int STRONG_DAMAGE_VALUE = 7;

		/// <summary>
		/// ノックバックする長さ
		/// </summary>
		private const float KNOCKBACK_AMOUNT = 0.1f;

		protected override string _effectName { get { return "cmn_battle_damage_1"; } }

		/// <summary>
		/// ダメージ演出（演出対象カード , ダメージ量）
		/// </summary>
		public DamageVfx(IBattleCardView targetCardView, int damage)
			: base(targetCardView)
		{
			if (!BattleManagerBase.GetIns().IsRecovery)
			{
				this.Register(InstantVfx.Create(() =>
				{
					//ダメージ時にターゲットに対して、赤→白の演出
					var param = _targetCardView.GetCardMeshGameObject();
					// Red is applied instantly, then after 0.1 s (KNOCKBACK_AMOUNT reused as the
					// delay) the card fades to white over 0.2 s.
					iTween.ColorTo(param, iTween.Hash(
						"color", Color.red,
						"time", 0f));
					iTween.ColorTo(param, iTween.Hash(
									 "color", Color.white,
									 "time", 0.2f,
									 "delay", KNOCKBACK_AMOUNT));
				}));
			}

			this.Register(InstantVfx.Create(() =>
			{
				//ダメージ演出中は全てのカードのプレイアビリティを無効
				_battleMgr.BattlePlayer.UpdateHandCardsPlayability(false);
				if (GameMgr.GetIns().IsAdminWatch)
				{
					_battleMgr.BattleEnemy.UpdateHandCardsPlayability(false);
				}

				// Shown as damage, and registered after the base class's load steps.
				BattleCoroutine.GetInstance().StartCoroutine(StartShowValue(damage, true));
			}));
		}

		/// <summary>ダメージが出たターゲットカードのノックバック方向のベクトルを返す。</summary>
		protected Vector3 GetKnockbackDirection(IBattleCardView targetCardView)
		{
			return targetCardView.CardInfo.IsPlayer
				? Vector3.up
				: Vector3.down;
		}

		/// <summary>
		/// ヘルスのポジション制御
		/// </summary>
		/// <param name="value"> 値 </param>
		/// <param name="isDamage"> ダメージか回復か </param>
		protected override void SetupNumberAnimation(int value, bool isDamage = true)
		{
			// isDamage is not forwarded, so the base always draws the damage sign here.
			base.SetupNumberAnimation(value);

			// ターゲットのカードをよじらせる
			Transform targetTransform = _targetCardView.Transform;
			// Resets local y to the stored root height first, so a card still displaced by an
			// earlier hit starts its knockback from rest.
			targetTransform.localPosition = new Vector3(
				targetTransform.localPosition.x,
				_targetCardView.OriginalRootYPosition,
				targetTransform.localPosition.z);

			Vector3 knockbackVector = GetKnockbackDirection(_targetCardView);

			// The middle path point lies 0.1 units opposite the knockback vector, so a player card
			// dips down and an enemy card lifts up, then returns in 0.15 s.
			Vector3 startPosition = _targetCardView.Transform.position - (knockbackVector * KNOCKBACK_AMOUNT);
			Vector3[] path = new Vector3[]{
			_targetCardView.Transform.localPosition,
			// iTweenのポジションの基準はローカル座標
			_targetCardView.Transform.parent.InverseTransformPoint(startPosition),
			_targetCardView.Transform.localPosition };

			iTween.MoveTo(
				_targetCardView.GameObject,
				iTween.Hash("path", path, "time", 0.15f, "islocal", true, "movetopath", false, "easetype",
					iTween.EaseType.linear));

			//ダメージのエフェクト表示。
			if (value >= STRONG_DAMAGE_VALUE)
			{
				//小さい画面振動
				Skill_special_win.ShakeScreen(value);

				// A value of 7 or more shakes the screen and uses the strong effect, while 6 or
				// less uses the light one; the raw value is compared, not the 9999-clamped one.
				GameMgr.GetIns().GetEffectMgr().Start(
					EffectMgr.EffectType.CMN_CARD_DAMAGE_3,
					_targetCardView.CardWrapObject.transform.position,
					null);
			}
			else
			{
				GameMgr.GetIns().GetEffectMgr().Start(
					EffectMgr.EffectType.CMN_CARD_DAMAGE_1,
					_targetCardView.CardWrapObject.transform.position,
					null);
			}
		}
	}
}
