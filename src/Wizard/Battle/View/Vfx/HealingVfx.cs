namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// 回復演出
	/// </summary>
	public class HealingVfx : DamageVfxBase
	{
		/// <summary>
		/// Uses the same number pipeline as damage but with the heal sheet and the heal sign frame
		/// (10), and has no knockback.
		/// </summary>
		protected override string _effectName { get { return "cmn_battle_heal_1"; } }

		/// <summary>
		/// 回復演出のコンストラクタ
		/// </summary>
		/// <param name="targetCardView">回復対象カード</param>
		/// <param name="heal">回復量</param>
		public HealingVfx(IBattleCardView targetCardView, int heal)
			: base(targetCardView)
		{
			//値を設定
			this.Register(InstantVfx.Create(() =>
			{
				// The coroutine runs on the shared BattleCoroutine, so it is not stopped with this
				// sequence.
				BattleCoroutine.GetInstance().StartCoroutine(StartShowValue(heal, false));
			}));
		}
	}
}
