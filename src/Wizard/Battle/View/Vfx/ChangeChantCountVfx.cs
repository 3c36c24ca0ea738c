/*
 * Shows the chant count through the base class, then queues the chant effect and sound on the
 * card; this step is added even when the base skipped a card that is not in play.
 */
using UnityEngine;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx{
	/// <summary>
	/// 詠唱数更新表示
	/// </summary>
	public class ChangeChantCountVfx : ShowChantCountVfx
	{
		public ChangeChantCountVfx (BattleCardBase card, int count, IBattleResourceMgr resourceMgr) : base (card,count,resourceMgr)
		{
			this.RegisterVfxWithLoading(
				new LoadAndPlayEffectVfx(
					EffectFileName, 
					"se_stt_act_chant_1", 
					card.BattleCardView.Transform,
					0f
				)
			);
		}

		private const string EffectFileName = "stt_act_chant_1";
	}
}
