/*
 * Turns the competition banner response into a list sorted by id. ActivityMatchTask holds one
 * static ActivityMatchInfo that is created when the class loads. Each successful Parse refills its
 * banner list from the full response, because ParseData needs both the data node and the server
 * time in data_headers.
 */
using System.Collections.Generic;
using Cute;
using LitJson;

namespace Wizard
{
    public class ActivityMatchInfo
    {
        public List<NtActivityMatchBannerListWrap.BannerInfo> _bannerList;

        public void ParseData(JsonData responseData)
        {
            JsonData viewerCompetitionData = responseData["data"]["banner_competition"];
            // The list is replaced rather than cleared, so any reference taken before a parse
            // keeps the old banners.
            _bannerList = new List<NtActivityMatchBannerListWrap.BannerInfo>();
            for (int i = 0; i < viewerCompetitionData.Count; ++i)
            {
                JsonData bannerData = viewerCompetitionData[i];
                var info = new NtActivityMatchBannerListWrap.BannerInfo();
                info.Id = bannerData["id"].ToInt();
                info.ImageName = bannerData["banner_image_link"].ToString();
                info.Click = bannerData["click"].ToString();
                info.Status = bannerData["status"].ToString();
                info.Status2 = bannerData["status_2"].ToString();
                info.Message = bannerData["message"].ToString();
                info.MessageStatus = bannerData["message_status"].ToString();

                // For messages containing the :time: marker, MessageStatus changes from a date
                // string into the whole seconds left until that date, counted from the server
                // time. For example, a date 90 seconds after the server time yields "90", and a
                // date already passed yields a negative number.
                if (info.Message.IndexOf(":time:") >= 0)
                {
                    var serverTime = TimeUtil.FromUnixTime(responseData["data_headers"]["servertime"].ToInt());
                    var messageDate = System.DateTime.Parse(info.MessageStatus);
                    info.MessageStatus = ((int)(messageDate - serverTime).TotalSeconds).ToString();
                }

                // Records the local moment of parsing, in seconds since the app started, next to
                // the server-based remaining seconds.
                info.RemainTime = UnityEngine.Time.realtimeSinceStartup;

                _bannerList.Add(info);
            }

            // Sorts ascending by Id, whatever order the server sent.
            _bannerList.Sort((x, y) =>
            {
                return x.Id.CompareTo(y.Id);
            });
        }
    }

    public class ActivityMatchTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.CompetitionBannerList;

        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        protected override int Parse()
        {
            int rv = base.Parse();
            if (rv != 1)
            {
                return rv;
            }

            ActivityInfo.ParseData(ResponseData);

            return rv;
        }

        public static ActivityMatchInfo ActivityInfo = new ActivityMatchInfo();
    }
}
