/*
 * Keeps, in one shared instance, the last server time reported in response headers, and turns
 * times and second counts into display strings built from system-text formats. SetTaskServerTime
 * parses "data_headers"."servertime" as Unix seconds into UTC. GetTaskServerLocalTime returns that
 * value converted to local time, and NtPhoneBindingData.IsBindingPhone measures bind age against
 * it. The stored time is a snapshot, not a running clock: it changes only when a new response is
 * passed in, and before that it holds the device's UTC time from when the instance was created.
 */
using LitJson;
using System;
using System.Text;
using Wizard;
using Wizard.UI.Ranking;

namespace Zenvalor
{
    public class TaskUtils
    {
        //*************************
        // 单例接口
        //*************************
        private static TaskUtils m_inst;
        private TaskUtils()
        {

        }
        /// <summary>
        /// Created on the first call, which also fixes the initial mCurServerTime.
        /// </summary>
        public static TaskUtils GetInst()
        {
            if (m_inst == null)
            {
                m_inst = new TaskUtils();
            }
            return m_inst;
        }
        //*************************

        private DateTime mCurServerTime = DateTime.UtcNow;
        private TimeSpan mClientServerInterValTimeSpan = new TimeSpan(0,0,0);

        public void SetTaskServerTime(JsonData jsonData)
        {
            JsonData responseHead = jsonData["data_headers"];

            // When the header object is null, the earlier server time is kept.
            if (responseHead != null)
            {
                string servertime = responseHead["servertime"].ToString();

                mCurServerTime = GetUTCDateTime(servertime);
            }
        }

        /// <summary>
        /// Same conversion as GetUTCDateTime, but starting from the epoch converted to device local
        /// time.
        /// </summary>
        private DateTime GetServerTime(string timeStamp)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Appending seven zeros multiplies the seconds by 10^7, the number of 100-nanosecond
            // ticks per second; e.g. "1" becomes 10000000 ticks, one second. A non-integer string
            // makes long.Parse throw.
            long ticks = long.Parse(timeStamp + "0000000");
            TimeSpan toNow = new TimeSpan(ticks);
            dtStart = dtStart.Add(toNow);
            return dtStart;
        }
        private DateTime GetUTCDateTime(string timeStamp)
        {

            DateTime dtStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Same seconds-to-ticks step as in GetServerTime, added to the UTC epoch.
            long ticks = long.Parse(timeStamp + "0000000");
            TimeSpan toNow = new TimeSpan(ticks);
            dtStart = dtStart.Add(toNow);
            // The epoch is taken in UTC, so the stored value is UTC whatever the device time zone.
            return dtStart;
        }
        public DateTime GetTaskServerUTCTime()
        {
            return mCurServerTime;
        }
        public DateTime GetTaskServerLocalTime()
        {
            return Wizard.ConvertTime.ToLocalByDateTime(mCurServerTime);
        }
        /// <summary>
        /// Whole seconds from beginTime to endTime, truncated toward zero, and negative when
        /// endTime is earlier.
        /// </summary>
        public int GetLeftTime(DateTime beginTime, DateTime endTime)
        {
            int offseconds = (int)(endTime - beginTime).TotalSeconds;
            return offseconds;
        }
        
        public string GetDateTimeStr(DateTime dateTime)
        {
            SystemText mSysText = Data.SystemText;
            StringBuilder builder = new StringBuilder();
            // NtTask_008 receives year, month and day as placeholders {0}, {1} and {2}; the time
            // follows in 24-hour form.
            builder.Append(string.Format(mSysText.Get("NtTask_008"), dateTime.Year, dateTime.Month, dateTime.Day));
            builder.Append(" ");
            builder.Append(dateTime.ToString("HH:mm:ss"));
            return builder.ToString();
        }

        public string MergeDateTimeLocalTimeStr(DateTime beginTime, DateTime endTime)
        {
            // Both ends go through the same ToLocalByDateTime as GetTaskServerLocalTime before
            // formatting, giving "label:begin - end".
            beginTime = Wizard.ConvertTime.ToLocalByDateTime(beginTime);
            endTime = Wizard.ConvertTime.ToLocalByDateTime(endTime);

            SystemText mSysText = Data.SystemText;
            StringBuilder builder = new StringBuilder();
            builder.Append(mSysText.Get("NtTask_005"));
            builder.Append(":");
            builder.Append(GetDateTimeStr(beginTime));
            builder.Append(" - ");
            builder.Append(GetDateTimeStr(endTime));
            return builder.ToString();
        }

        public string MergeCountDownLocalTimeStr(DateTime endTime, int countLeftTime)
        {
            endTime = Wizard.ConvertTime.ToLocalByDateTime(endTime);

            SystemText mSysText = Data.SystemText;
            StringBuilder builder = new StringBuilder();
            builder.Append(mSysText.Get("NtTask_006"));
            builder.Append(":");
            builder.Append(GetDateTimeStr(endTime));
            builder.Append(" ");
            builder.Append(mSysText.Get("NtTask_007"));
            builder.Append(":");
            // Splits the seconds into fields: 3725 gives 1 hour, 2 minutes and 5 seconds, shown as
            // "01:02:05". D2 pads to two digits but does not cap, so 100 hours shows as "100".
            int hour = countLeftTime / 3600;
            int minutes = (countLeftTime % 3600)/60;
            int seconds = (countLeftTime - hour * 3600 - minutes * 60);
            builder.Append(string.Format("{0:D2}:{1:D2}:{2:D2}", hour, minutes, seconds));
            return builder.ToString();
        }
    }
}
