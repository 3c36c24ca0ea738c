/*
 * Logs an activation event. The constructor sets both the type and the params, so a new instance
 * already carries the device fields that NtLogTaskParam collects.
 */
using UnityEngine;

using Cute;
using LitJson;

namespace Wizard
{
	public class NtLogActivationTask : NtLogTask
	{
		public NtLogActivationTask()
		{
			type = ApiType.Type.NtLogActivation;
			SetParameter ();
		}

		public void SetParameter()
		{
            Params = new NtLogActivationTaskParam ();
		}

		private class NtLogActivationTaskParam : NtLogTaskParam
		{
		}
	}
}
