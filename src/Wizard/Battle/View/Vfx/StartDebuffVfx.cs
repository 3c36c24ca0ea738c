namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// デバフ演出
	/// </summary>
	public class StartDebuffVfx : SequentialVfxPlayer
	{
		/// <summary>
		/// デバフ演出を始める
		/// </summary>
		/// <param name="targetCardView"></param>
		/// <param name="parameterChangeInfo"></param>
		public StartDebuffVfx(
			IBattleCardView targetCardView,
			BattleCardBase.ParameterChangeInformation parameterChangeInfo)
		{
			//攻撃力、ヘルス、どこかが弱体化していたら演出
			if (parameterChangeInfo.BaseAtk > parameterChangeInfo.CurrentAtk ||
				 parameterChangeInfo.BaseHealth > parameterChangeInfo.MaxHealth)
			{
				//まだ表示しきれていないフレームが残っていることがあり
				//パラメータの演出が終わらない可能性があるので
				//パラメータの演出前にすぐにデバフの演出を始める。
				//（予想では処理の重い4コスインとかのカードで起こる。）
				this.Register(
					InstantVfx.Create(
						() =>
						GameMgr.GetIns().GetEffectMgr()
						.StartBuff(
							EffectMgr.EffectType.STT_LOOP_DOWN_1
							, targetCardView.CardWrapObject)
					)
				);
			}
		}
	}
}
