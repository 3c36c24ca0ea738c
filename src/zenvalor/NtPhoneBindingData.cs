/*
 * Keeps the player's phone-binding state in one shared instance: the bound number and a masked
 * form for display, the last raw responses to bind and validation-code requests, the last bind
 * time, and the last time a code was sent. SetJsonData stores a response. For a bind response, it
 * also hands the "data" object to SetTaskInfo, which turns "last_bind_mobile_time" into the last
 * bind time. IsBindingPhone measures that time against the server clock kept by TaskUtils. The
 * code-resend cooldown instead runs on device time from SetLastValidateCodeTime.
 */
using LitJson;
using System;
using Wizard;
namespace Zenvalor
{
    public class NtPhoneBindingData
    {
        private static NtPhoneBindingData m_inst;

        private string phoneValidCode;
		public enum BindingType
        {
			BindingPhone=0,
			ValidateCode,
        }
        private NtPhoneBindingData()
        {
        }

        /// <summary>
        /// Created on the first call, and the same instance is returned afterwards, so all state
        /// below lasts for the whole session.
        /// </summary>
        public static NtPhoneBindingData GetInstance()
        {
            if (m_inst == null)
            {
                m_inst = new NtPhoneBindingData();
            }
            return m_inst;
        }

        private const int MAX_WAIT_SECONDS = 60;
        /// <summary>
        /// Binding window in seconds: 5184000 / 86400 = 60 days.
        /// </summary>
        private const int BINDING_INTERVAL = 5184000;

		private JsonData mBindingJsonData;
		private JsonData mValidateCodeJsonData;

        /// <summary>
        /// DateTime.MinValue means no bind time is known; IsBindingPhone then returns false because
        /// the gap to now is far above the window.
        /// </summary>
        private DateTime lastBindingPhoneTime = DateTime.MinValue;

        /// <summary>
        /// MinValue lets the first code be requested at once, since the elapsed time exceeds
        /// MAX_WAIT_SECONDS.
        /// </summary>
        private DateTime lastValidateCodeTime = DateTime.MinValue;

        private string playerBindingPhoneNum = "";

        public string GetPhoneNum()
        {
            return playerBindingPhoneNum;
        }

        /// <summary>
        /// Numbers of 11 or more characters get positions 3 to 6 replaced by '*', e.g.
        /// "12345678901" becomes "123****8901"; shorter ones are returned unchanged.
        /// </summary>
        public string GetShieldPhoneNum() 
        {
            string orginalMobile = playerBindingPhoneNum;
            if (orginalMobile.Length >= 11)
            {
                char[] charMobile = new char[orginalMobile.Length];
                for (int i = 0; i < orginalMobile.Length; i++)
                {
                    if ((i > 2) && (i < 7))
                    {
                        charMobile[i] = '*';
                    }
                    else
                    {
                        charMobile[i] = orginalMobile[i];
                    }
                }
                orginalMobile = new string(charMobile);
            }
            return orginalMobile;
        }
		public void SetJsonData(JsonData data, BindingType type) {
			
			if (type == BindingType.BindingPhone) {
				mBindingJsonData = data;
				// Only bind responses carry the bind time; validation-code responses are kept just
				// for their error message.
				SetTaskInfo (mBindingJsonData ["data"]);
			} else {
				mValidateCodeJsonData = data;
			}
			
		}
		/// <summary>
		/// 获取错误信息
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public string GetBindingErrorMsg(BindingType type) {
			// Reads "msg" from the "data" object of the last stored response of the given type.
			// Returns an empty string when no response of that type has been stored or it has no
			// "msg".
			string strMsg="";
			JsonData jdTemp;
			if(type == BindingType.BindingPhone) {
				jdTemp = mBindingJsonData;
			} else {
				jdTemp = mValidateCodeJsonData;
			}
			if (jdTemp != null) {
				if (jdTemp ["data"].Keys.Contains ("msg")) {
					strMsg = jdTemp ["data"] ["msg"].ToString();
				}
			}
			return strMsg;
		}


        public void SetBindingPhoneNum(string num)
        {
            playerBindingPhoneNum = num;
        }

        public void SetTaskInfo(JsonData ResponseData)
        {
            // When the key is absent, the stored bind time is left as it was.
            if (ResponseData.Keys.Contains("last_bind_mobile_time"))
            {
                string t_last_bind_time_string = ResponseData["last_bind_mobile_time"].ToString();
                // An empty value or the all-zero date marks "never bound" and resets the time to
                // MinValue.
                if (!string.IsNullOrEmpty(t_last_bind_time_string) && !t_last_bind_time_string.Equals("0000-00-00 00:00:00"))
                {
                    // The string is read as CST, converted to UTC and then to local time, matching
                    // the local server time that IsBindingPhone compares against.
                    DateTime t_last_bind_time = Wizard.ConvertTime.ToLocalByDateTime(Cute.TimeUtil.CstToUtc(ResponseData["last_bind_mobile_time"].ToString()));
                    SetLastBindingPhoneTime(t_last_bind_time);
                }
                else
                {
                    SetLastBindingPhoneTime(DateTime.MinValue);
                }
            }
        }

        public bool IsBindingPhone()
        {
            DateTime t_last_bind_time = lastBindingPhoneTime;
            // Both times become whole seconds since DateTime's zero tick, so their difference is
            // plain elapsed seconds. For example, a bind 59 days before now gives 5097600 <
            // 5184000, so the result is true.
            TimeSpan t_last_bind_time_span = new TimeSpan(lastBindingPhoneTime.Ticks);
            long t_last_bind_time_long = (long)t_last_bind_time_span.TotalSeconds;

            DateTime t_now_time = TaskUtils.GetInst().GetTaskServerLocalTime();
            TimeSpan t_now_time_span = new TimeSpan(t_now_time.Ticks);
            long t_now_time_long = (long)t_now_time_span.TotalSeconds;
            if ((t_now_time_long - t_last_bind_time_long) >= BINDING_INTERVAL) 
            {
                return false;
            }
            return true;
        }

        public bool isCanResendValidateCode()
        {
            DateTime t_last_valid_time = lastValidateCodeTime;
			// The resend cooldown runs from the last code sent, by device time.
			if((System.DateTime.Now-t_last_valid_time).TotalSeconds>MAX_WAIT_SECONDS)
            {
                return true;
            }
            return false;

        }

        public int LeftValiateCodeSeconds()
        {
            DateTime t_last_valid_time = lastValidateCodeTime;
            // Counts down from 60: a code sent 45 seconds ago gives 15. Once the cooldown has
            // passed, the value is zero or below.
            return MAX_WAIT_SECONDS - (int)(System.DateTime.Now - t_last_valid_time).TotalSeconds;
        }

        public void SetLastBindingPhoneTime(DateTime time)
        {
            lastBindingPhoneTime = time;
        }
        /// <summary>
        /// Starts the resend cooldown that isCanResendValidateCode and LeftValiateCodeSeconds
        /// measure from; pass device time, as both compare with DateTime.Now.
        /// </summary>
        public void SetLastValidateCodeTime(DateTime time)
        {
            lastValidateCodeTime = time;
        }
        public DateTime GetLastBindingPhoneTime()
        {
            return lastBindingPhoneTime;
        }
        public void SetValidateCode(string code)
        {
            phoneValidCode = code;
        }
        public string GetValidateCode()
        {
            return phoneValidCode;
        }
    }

}
