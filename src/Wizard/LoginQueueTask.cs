/*
 * Talks to the login queue server. It starts as a start request and, after SetParameter, becomes a
 * waiting poll whose URL carries the token and segment id. Parse copies the queue state into
 * Wizard.Data.LoginQueue. Replies meaning no waiting, done or a control error reset the position,
 * wait time, token and segment id. A waiting reply records the position and wait time, and takes a
 * new token or segment id only when the reply has one.
 */
using UnityEngine;
using System;
using Cute;

namespace Wizard
{
    public class LoginQueueTask : BaseTask
    {
		public class LoginQueueTaskParam : BaseParam
		{
			public string token;
			public string seg_id;
		}

        public override string Url
        {
            get
            {
                string login_queue_url = CustomPreference.GetLoginQueueUrl();
                string response = string.Format("{0}{1}", login_queue_url, ApiType.ApiList[type]);
                // SetParameter sets the waiting type and Params together, so here the cast finds a
                // LoginQueueTaskParam. string.Format puts the token into {0} and seg_id into {1}.
                if (type == ApiType.Type.LoginQueueWaiting) 
                	response = string.Format(response, (Params as LoginQueueTaskParam).token, (Params as LoginQueueTaskParam).seg_id);
                return response;
            }
        }

        public LoginQueueTask()
        {
          	type = ApiType.Type.LoginQueueStart;
        }
		
		public void SetParameter (string token, string seg_id)
		{
			// Calling SetParameter switches this instance from start to waiting. Nothing in this
			// class switches it back.
			type = ApiType.Type.LoginQueueWaiting;
			LoginQueueTaskParam param = new LoginQueueTaskParam ();
			param.token = token;
			param.seg_id = seg_id;
			Params = param;
		}

        protected override int Parse()
        {
            int result_code = base.Parse();
			if(result_code != (int)CuteNetworkDefine.ResultCode.DataManager_Result_Success)
				return result_code;

			var data = ResponseData ["data"];

			int ret = (int)data ["ret"];

			if (ret == (int) CuteNetworkDefine.LoginQueueReturnCode.NoWaiting
				|| ret == (int) CuteNetworkDefine.LoginQueueReturnCode.NoNeedWaiting
				|| ret == (int) CuteNetworkDefine.LoginQueueReturnCode.StatControlError
				|| ret == (int) CuteNetworkDefine.LoginQueueReturnCode.Ok) 
			{
				Wizard.Data.LoginQueue.ret = ret;
				Wizard.Data.LoginQueue.pos = 0;
				Wizard.Data.LoginQueue.seg_id = "";
				Wizard.Data.LoginQueue.token = "";
				Wizard.Data.LoginQueue.wait_time = 0;
				return result_code;
			}

			if (ret == (int) CuteNetworkDefine.LoginQueueReturnCode.Waiting) 
			{
				Wizard.Data.LoginQueue.ret = ret;
				Wizard.Data.LoginQueue.pos = (int)data ["pos"];
				Wizard.Data.LoginQueue.wait_time = (int)data ["wait_time"];
				if (data.Keys.Contains("seg_id"))
					Wizard.Data.LoginQueue.seg_id = (string)data ["seg_id"];
				if (data.Keys.Contains("token"))
					Wizard.Data.LoginQueue.token = (string)data ["token"];
				return result_code;
			}

            // Any other ret value leaves LoginQueue untouched.
            return result_code;
        }
    }
}
