/*
 * Builds one friend entry from LitJson data; the profile keys are required, while is_friend,
 * is_guild_member and new_msg_num are read only if present.
 */
using Extensions;
using LitJson;
using System;

public class UserFriend : HeaderData
{
  public int viewerId;
  public string name;
  public string countryCode;
  public int rank;
  public long emblemId;
  public int degreeId;
  public int mailCount;
  public bool IsFriend
  {
    get;
    private set;
  }
  public bool IsSameGuildMember
  {
    get;
    private set;
  }
	public int NtHonourId;
  public UserFriend(JsonData data)
  {
    this.viewerId = data["viewer_id"].ToInt();
    this.name = data["name"].ToString();
    this.countryCode = data["country_code"].ToString();
    this.rank = data["rank"].ToInt();
    this.emblemId = data["emblem_id"].ToLong();
    this.degreeId = data["degree_id"].ToInt();
		this.NtHonourId = data["honour_id"].ToInt();
    // Absent optional keys leave IsFriend and IsSameGuildMember false and mailCount 0, so an
    // unmarked entry counts as neither.
    if (data.Keys.Contains("is_friend"))
    {
      this.IsFriend = data["is_friend"].ToBoolean();
    }
    if (data.Keys.Contains("is_guild_member"))
    {
      this.IsSameGuildMember = data["is_guild_member"].ToBoolean();
    }
    if (data.Keys.Contains("new_msg_num"))
    {
      this.mailCount = data["new_msg_num"].ToInt();
    }
  }
};
