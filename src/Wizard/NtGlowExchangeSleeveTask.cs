/*
 * Requests the exchange of one sleeve for its glowing counterpart. The caller passes both IDs
 * through SetParameter, and the endpoint is chosen by type. Parse does nothing beyond the base
 * handling, so local sleeve data is not refreshed here.
 */
using Wizard.Template.Data;
using System;
using Cute;
using LitJson;

namespace Wizard
{
	public class NtGlowExchangeSleeveTask : Wizard.BaseTask
	{

		public class NtGlowExchangeSleeveTaskParam : Wizard.BaseParam
		{
			public long sleeve_id;
			public long glow_sleeve_id;
		}

		public NtGlowExchangeSleeveTask() 
			: base()
		{
			this.type = ApiType.Type.GlowExchangeSleeve;
		}

		public void SetParameter(long sleeve_id, long glow_sleeve_id)
		{
			var param = new NtGlowExchangeSleeveTaskParam();
			param.sleeve_id = sleeve_id;
			param.glow_sleeve_id = glow_sleeve_id;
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
