/*
 * Logs the login UI event, sending only the device fields that NtLogTaskParam collects. The
 * constructor sets the type and params, so no other setup is needed.
 */
using UnityEngine;

using Cute;
using LitJson;

namespace Wizard
{
	public class NtLoginUITask : NtLogTask
	{
		public NtLoginUITask()
		{
            type = ApiType.Type.NtLogLoginUI;
            SetParameter ();
        }
        
        public void SetParameter()
		{
            Params = new NtLoginUITaskParam ();
		}

		private class NtLoginUITaskParam : NtLogTaskParam
		{
		}
	}
}
