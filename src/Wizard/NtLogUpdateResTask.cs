/*
 * Logs a resource update step with its status, update time and duration, on top of the shared
 * device fields. ResUpdateStatus lists the status values from None (-2) to Success (1), but
 * SetParameter takes a plain int.
 */
using UnityEngine;

using Cute;
using LitJson;

namespace Wizard
{
	public class NtLogUpdateResTask : NtLogTask
	{
		public enum ResUpdateStatus
		{
			None    = -2,
			Error	= -1,
			Start	= 0,
			Success	= 1,
		}

		public NtLogUpdateResTask(int updateStatus, long updateTime, int useTime)
		{
			type = ApiType.Type.NtLogUpdatRes;
			SetParameter (updateStatus, updateTime, useTime);
		}
		public void SetParameter(
			int updateStatus, 
			long updateTime, 
			int useTime)
		{
			NtLogUpdateResTaskParam param = new NtLogUpdateResTaskParam ();
			param.update_status = updateStatus;
			param.update_time = updateTime;
			// The int useTime is widened into the long field use_time.
			param.use_time = useTime;
			Params = param;
		}

		private class NtLogUpdateResTaskParam : NtLogTaskParam
		{
			public int update_status;
			public long reach_update_time;
			public long update_time;
			public long use_time;
		}
	}
}
