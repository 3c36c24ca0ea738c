/*
 * Logs entering the main scene with a load time. It adds load_time_long to the device fields that
 * NtLogTaskParam gathers, and the constructor fills in both the type and the params.
 */
using UnityEngine;

using Cute;
using LitJson;

namespace Wizard
{
	public class NtLogEnterMainSceneTask : NtLogTask
	{
		public NtLogEnterMainSceneTask(long loadTime)
		{
			type = ApiType.Type.NtLogEnterMainScene;
			SetParameter (loadTime);
		}
		public void SetParameter(long loadTime)
		{
			NtLogEnterMainSceneTaskParam param = new NtLogEnterMainSceneTaskParam ();
			param.load_time_long = loadTime;
			Params = param;
		}

		private class NtLogEnterMainSceneTaskParam : NtLogTaskParam
		{
			public long load_time_long;
		}
	}
}
