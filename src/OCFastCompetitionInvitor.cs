#region 服务器接口解析专用

/// <summary>
/// invite/recieveのInvitorに関するレスポンスを内部データに変換するクラス
/// </summary>
public class OCFastCompetitionInvitor
{

    #region 服务器接口

    public string room_name;

    public int room_id;

    public Wizard.Format deck_format;

    public OCFastCompetitor own_info;

    /// <summary>
    /// Fills room_name, deck_format and own_info; deck_format is converted from its numeric API
    /// value by ParseApiFormat.
    /// </summary>
    public static OCFastCompetitionInvitor ParseFromJson(LitJson.JsonData data)
    {
        OCFastCompetitionInvitor retData = new OCFastCompetitionInvitor
        {
            room_name = data["room_name"].ToString(),
            deck_format = Wizard.Data.ParseApiFormat(data["deck_format"].ToInt()),            
        };
        LitJson.JsonData ownjson = data["own_info"];
        OCFastCompetitor own = new OCFastCompetitor();
        // When own_info's text is "false" in any letter case, the fields keep their defaults but
        // an empty competitor is still attached, so own_info is never null.
        if (ownjson.ToString().ToLower() != "false")
        {
            own.ViewerId = ownjson["viewer_id"].ToInt();
            own.UserName = ownjson["name"].ToString();
            own.UserEmblemID = ownjson["emblem_id"].ToLong();
            own.Degree = ownjson["degree_id"].ToInt();
            own.BattlePoint = ownjson["battle_point"].ToInt();
            // Only the rank is taken from the data; the second setRankInfo argument is fixed at 0.
            own.setRankInfo(ownjson["rank"].ToInt(),0);
            own.PlayerState = ownjson["state"].ToInt();
            own.IsOnline = ownjson["is_online"].ToBoolean();
            own.MasterPoint = ownjson["master_point"].ToInt();
        }
        retData.own_info = own;            
        return retData;
    }
    #endregion

}
#endregion
