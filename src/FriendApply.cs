/*
 * Builds one pending friend request from a LitJson object by reading each required key by name;
 * both timestamps pass through TimeUtil.CstToUtc.
 */
using Cute;
using Extensions;
using LitJson;
using System;

public class FriendApply : HeaderData
{
  public uint id;
  public int viewerId;
  public string name;
  public string countryCode;
  public int rank;
  public long emblemId;
  public int degreeId;
  public DateTime lastPlayTime;
  public DateTime applyedTime;
  public FriendApply(JsonData data)
  {
    // The id arrives as a long and is cast to uint, so a value outside the uint range wraps
    // instead of failing.
    this.id = (uint)data["id"].ToLong();
    this.viewerId = data["viewer_id"].ToInt();
    this.name = (string)data["name"];
    this.countryCode = (string)data["country_code"];
    this.rank = data["rank"].ToInt();
    this.emblemId = data["emblem_id"].ToLong();
    this.degreeId = data["degree_id"].ToInt();
    this.lastPlayTime = TimeUtil.CstToUtc(data["last_play_time"].ToString());
    this.applyedTime = TimeUtil.CstToUtc(data["create_time"].ToString());
    // mission_type is optional; when it is absent, MissionType keeps its default of 0.
    if (data.Keys.Contains("mission_type"))
    {
      this.MissionType = data["mission_type"].ToInt();
      return;
    }
  }
  public int MissionType { get; private set; }
};
