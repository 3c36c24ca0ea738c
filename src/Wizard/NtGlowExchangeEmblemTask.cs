/*
 * Requests the exchange of one emblem for its glowing counterpart. The caller passes both IDs
 * through SetParameter, and the endpoint is chosen by type. Parse does nothing beyond the base
 * handling, so any refresh of local data has to happen elsewhere.
 */
using Wizard.Template.Data;
using System;
using Cute;
using LitJson;

namespace Wizard
{
	public class NtGlowExchangeEmblemTask : Wizard.BaseTask
	{

		public class NtGlowExchangeEmblemTaskParam : Wizard.BaseParam
		{
			public long emblem_id;
			public long glow_emblem_id;
		}

		public NtGlowExchangeEmblemTask() 
			: base()
		{
			this.type = ApiType.Type.GlowExchangeEmblem;
		}

		public void SetParameter(long emblem_id, long glow_emblem_id)
		{
			var param = new NtGlowExchangeEmblemTaskParam();
			param.emblem_id = emblem_id;
			param.glow_emblem_id = glow_emblem_id;
			this.Params = param;
		}

		protected override int Parse()
		{
			var result = base.Parse();
			if (result != Cute.CuteNetworkDefine.ParseResult.Success)
				return result;

			return result;
		}
	}

}
