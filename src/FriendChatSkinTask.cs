/*
 * Changes the player's chat skin: SetParameter sends the skin id, and on success Parse copies
 * chat_skin_id from the response into LoadDetail._playerChatSkinID.
 */
using System;
using Cute;
using LitJson;
using Wizard;

public class FriendChatSkinTask : NetworkTask {

    public override string Url { get { return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[this.apiType]); } }

    protected override int Parse()
    {
        int result = base.Parse();

        if (result != AppDefine.CuteApiResutlCodeSuccess)
        {
            return result;
        }

        JsonData data = ResponseData["data"];
        LoadDetail loadData = Data.Load.data;

        // If the response omits chat_skin_id, the cached skin id keeps its earlier value rather
        // than taking the requested one.
        if (data.Keys.Contains("chat_skin_id"))
        {
            loadData._playerChatSkinID = data["chat_skin_id"].ToInt();
        }

        return result;
    }

    #region parameter
    public class FriendChatSkinParam : BaseParam
    {
        public int skin_id;
    }
    #endregion

	private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.FriendChatSkin;

    public void SetParameter(int in_skin_id)
    {
        FriendChatSkinParam param = new FriendChatSkinParam();
        param.skin_id = in_skin_id;
        this.Params = param;
    }

    private void Log(string msg)
    {
    }
}
