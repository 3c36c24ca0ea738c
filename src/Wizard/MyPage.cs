/*
 * My page response header, holding the page detail object and maintenance state.
 */
using UnityEngine;

namespace Wizard
{
	public class MyPage : HeaderData
	{
		public bool CardUpdateFlag { get; set; }
		public MyPageDetail data;
		public long MaintenanceTime { get; set; }
		public bool DisplayMaintenanceNotice = false;
	}
}
