/*
 * Sends the gacha-effect skip flag as a config-update request and, when the reply parses
 * successfully, replaces the stored user config with a freshly constructed object.
 */
using System;
using LitJson;
using Wizard;

namespace Wizard
{
	public class ConfigUpdateTask : BaseTask
	{
		//int is_skip_gacha_effect	スキップするかのフラグ	必須

		public ConfigUpdateTask()
		{
			type = ApiType.Type.ConfigUpdate;
		}

		public void SetParameter(int is_skip_gacha_effect)
		{
			var p = new ConfigUpdateTaskParam();
			p.is_skip_gacha_effect = is_skip_gacha_effect;
			Params = p;
		}

		public class ConfigUpdateTaskParam : BaseParam
		{
			public int is_skip_gacha_effect;
		}

		protected override int Parse()
		{
			int ret = base.Parse();
			if(ret != (int)ApiType.Code.Success)
			{
				return ret;
			}
			// Reached only after base parsing reports success; a failed call keeps the previous
			// config object.
			Data.Load.data._userConfig = new UserConfig();
			return ret;
		}

	}
}
