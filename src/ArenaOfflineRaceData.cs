/*
 * Holds the schedule and sign-up state of one offline race, built from a server JSON object. The
 * constructor parses the start and end strings into DateTime values. It also works out the seconds
 * to each from the server Unix time held in the MyPage data. RaceState instead compares
 * PlayerStaticData.UserTime against the same bounds on every read, so it changes as time passes
 * without rebuilding the object.
 */
using System;
using UnityEngine;
using Cute;
using Wizard;

public class ArenaOfflineRaceData : ArenaEntryDataBase
{
    /// <summary>
    /// Hold and ReadyToStart share the value 0 with NotStart, so comparisons treat all three as
    /// equal.
    /// </summary>
    public enum eOfflineRaceState
    {
        NotStart = 0,
        Doing,
        Finish,
        // 開始前の別名
        Hold = NotStart,
        ReadyToStart = NotStart,
    }
    public bool IsOpen { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public int ToStartTime { get; set; }
    public int ToEndTime { get; set; }
    public string SignUpTime { get; set; }
    public OfflineRaceEntry.MainType WindowType { get; set; }
    public string MatchName { get; set; }
    public int OfflineID { get; set; }
    public string SignUpTaskBackMsg { get; set; }
    public float RemainTime { get; set; }
    public float RemainIdenTime { get; set; }
    public DateTime ban_end_date;
    public int signup_left_num;
    public int rot_rank_limit;
    public int unl_rank_limit;

    /// <summary>
    /// A current time exactly equal to StartTime or EndTime returns Doing, because both comparisons
    /// are strict.
    /// </summary>
    public eOfflineRaceState RaceState
    {
        get
        {
            if (PlayerStaticData.UserTime.GetNowTime() < StartTime)
            {
                return eOfflineRaceState.NotStart;
            }
            else if (PlayerStaticData.UserTime.GetNowTime() > EndTime)
            {
                return eOfflineRaceState.Finish;
            }
            return eOfflineRaceState.Doing;
        }
    }

    public ArenaOfflineRaceData()
    {
        IsOpen = false;
    }

    public ArenaOfflineRaceData(LitJson.JsonData data)
    {
        IsOpen = false;
        // Stores the seconds since app start at the moment of construction, which gives a
        // reference point rather than a countdown.
        RemainTime = Time.realtimeSinceStartup;

        if (data != null)
        {
            var nt = TimeUtil.FromUnixTime((long)Data.MyPage.data.ServerUnixTime);
            isJoin = data["status"].ToBoolean();
            StartTime = DateTime.Parse(data["start_time"].ToString());
            EndTime = DateTime.Parse(data["end_time"].ToString());
            // If the start is 90 seconds after server time, ToStartTime is 90, and it turns
            // negative once the start has passed. The int cast drops fractional seconds.
            ToStartTime = (int)(StartTime - nt).TotalSeconds;
            ToEndTime = (int)(EndTime - nt).TotalSeconds;
            WindowType = (OfflineRaceEntry.MainType)data["window_type"].ToInt();
            OfflineID = data["offline_id"].ToInt();
            // If the string does not parse, TryParse leaves ban_end_date at DateTime.MinValue
            // instead of throwing as the Parse calls above do.
            DateTime.TryParse(data["ban_end_date"].ToString(), out ban_end_date);
            rot_rank_limit = data["rot_rank_limit"].ToInt();
            unl_rank_limit = data["unl_rank_limit"].ToInt();
            // signup_left_num is optional, and when it is absent it keeps its default of zero.
            if (data.Keys.Contains("signup_left_num"))
            {
                signup_left_num = data["signup_left_num"].ToInt();
            }

            // Month and day are not zero-padded, so month 3 day 5 prints as 3/5 in each half of
            // the range.
            SignUpTime = string.Format("{0}/{1}/{2}-{3}/{4}/{5}",
                StartTime.Year,
                StartTime.Month,
                StartTime.Day,
                EndTime.Year,
                EndTime.Month,
                EndTime.Day);
        }
        else
        {
            // With no data, only IsOpen and RemainTime are set and every other field keeps its
            // default.
            Debug.LogError("ServerData is NULL !");
        }
    }
}
