/*
 * Builds the request for the battle report API. SetParameter packs the battle id, report type and
 * free text, plus the OS version, device name and app version, into a BattleReportTaskParam and
 * stores it in Params. Parse returns the base result without reading any response data.
 */
using System;

using Cute;
using LitJson;

using UnityEngine;
using UnityEngine.Networking;

namespace Wizard
{
    public class BattleReportTask : BaseTask
    {
        public class BattleReportTaskParam : BaseParam
        {
            public long battle_id;
            public int report_type;
            public string report_text;
            public string appver;
            public string osver;
            public string device;
        }

        public BattleReportTask()
        {
            type = ApiType.Type.BattleReport;
        }

        public void SetParameter(long battle_id, int report_type, string report_text)
        {
			string osVer= Toolbox.DeviceManager.GetOsVersion();
			string deviceName = Toolbox.DeviceManager.GetDeviceName();
			// The device field joins two values with a slash, so a device name "A" and a graphics
			// device "B" are sent as "A/B".
			deviceName += "/" + Toolbox.DeviceManager.GetGraphicsDeviceName(false);			

            BattleReportTaskParam param = new BattleReportTaskParam();
            param.battle_id = battle_id;
            param.report_type = report_type;
            param.report_text = report_text;
            param.appver = Toolbox.DeviceManager.GetAppVersionName();
			param.osver=osVer;
			param.device=deviceName;
            Params = param;
        }

        protected override int Parse()
        {
            int result = base.Parse();
            
            return result;
        }
    }

}
