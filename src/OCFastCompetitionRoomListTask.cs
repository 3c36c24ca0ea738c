/// <summary>
/// Fetches one page of fast-competition rooms and, on a result code of 1, rebuilds the manager's
/// room list and room dictionary from it. SetParameter sends the page as last_page. The response's
/// page value, when present, is stored as OCFastRoomListLastPage.
/// </summary>
public class OCFastCompetitionRoomListTask : Wizard.BaseTask
{
    private Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.OCFastCompetitionRoomList;

    public OCFastCompetitionRoomListTask()
        : base()
    {
    }

    public void SetParameter(int page)
    {
        var param = new OCFastCompetitionRoomListTaskParam();
        param.last_page = page;
        Params = param;
    }

    public override string Url
    {
        get
        {
            return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[this.apiType]);
        }
    }

    protected override int Parse()
    {
        int resultCode = base.Parse();
        if (resultCode != 1)
        {
            return resultCode;
        }

        var manager = OCFastCompetitionManager.GetInstance();
        var roomList = manager.OCFastCompetitionRoomList;
        var roomDic = manager.OCFastCompetitionRoomDic;
        // Both collections are emptied on each successful response, so they hold only this page.
        roomDic.Clear();
        roomList.Clear();

        var dataJson = this.ResponseData["data"];

        var room_list = dataJson["room_list"];

        if (room_list.Count > 0)
        {
            // room_list is a JSON object keyed by room id strings and is read through IDictionary;
            // the list keeps the object's key order.
            var roomListTemp = room_list as System.Collections.IDictionary;

            foreach (string key in roomListTemp.Keys)
            {
                OCFastCompetitionRoom room = OCFastCompetitionRoom.ParseFromJson(roomListTemp[key] as LitJson.JsonData);
                // Rooms for which ParseFromJson returns null are skipped. A key that is not a
                // number makes int.Parse throw.
                if (room != null)
                {
                    int roomId = int.Parse(key);
                    // When a room id repeats, the first room is kept.
                    if (!roomDic.ContainsKey(roomId))
                    {
                        roomDic.Add(roomId, room);
                        roomList.Add(room);
                    }
                }
            }
        }

        // Without a page key, OCFastRoomListLastPage keeps its old value.
        if (dataJson.Keys.Contains("page"))
        {
            manager.OCFastRoomListLastPage = dataJson["page"].ToInt();
        }

        return resultCode;
    }

    private void Log(string msg)
    {
    }
    public class OCFastCompetitionRoomListTaskParam : Wizard.BaseParam
    {
        public int last_page;
    }
}
