/*
 * Holds on/off settings that Parse fills from a LitJson object in one pass.
 */
using Extensions;
using LitJson;

public class UserConfig : HeaderData
{
  public bool ReceivedInvite
  {
    get;
    set;
  }
  public bool ReceivedInviteInBattle
  {
    get;
    set;
  }
  public bool ReceivedInviteInOffline
  {
    get;
    set;
  }
  public bool ReceivedFriendApply
  {
    get;
    set;
  }
  public bool ArrowAdjustSend
  {
    get;
    private set;
  }
  public bool IsFoilPreferred
  {
    get;
    set;
  }
  public void SetArrowAdjustSend(bool arrow)
  {
  }
  public void Parse(JsonData data)
  {
    // Each flag is true only when the number is exactly 1, so 0, 2 or -1 all read as false.
    this.ReceivedInvite = data["receive_invitation"].ToInt() == 1;
    this.ReceivedInviteInBattle = data["receive_invitation_in_battle"].ToInt() == 1;
    this.ReceivedInviteInOffline = data["receive_invitation_in_offline"].ToInt() == 1;
    this.ReceivedFriendApply = data["receive_friend_apply"].ToInt() == 1;
    // is_allow_send_adjust is converted the same way, but it is handed to SetArrowAdjustSend
    // instead of being assigned directly.
    this.SetArrowAdjustSend(data["is_allow_send_adjust"].ToInt() == 1);
    this.IsFoilPreferred = data["is_foil_preferred"].ToInt() == 1;
  }
  public string create_time;
  public string update_time;
  public string delete_time;
	public string affected_rows;
}
