/*
 * Fetches the chat history with one friend and rebuilds the shared chat state in
 * Wizard.Data.Load.data. SetParameter must run before the request is sent, because it supplies the
 * friend_viewer_id the server uses. After the base parse succeeds, Parse copies both players' chat
 * skin IDs when present. It then turns msg_list into a new _chatMessages list, sorted newest
 * first.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using Cute;

namespace Wizard
{
	public class FriendMsgInfoTask : Wizard.BaseTask
	{
		public class FriendMsgInfoParam : Wizard.BaseParam
		{
			public int friend_viewer_id;
		}
		Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.FriendMsgInfo;

		public override string Url { get { return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[apiType]); } }

		protected override int Parse()
		{
			var result = base.Parse();
			if (result != Cute.CuteNetworkDefine.ParseResult.Success)
				return result;

			var data = ResponseData["data"];

			// Each skin ID is written only when its key is present, so a response without it keeps
			// the value stored earlier.
			if (data.Keys.Contains("friend_chat_skin_id"))
			{
				Wizard.Data.Load.data._friendChatSkinID = data["friend_chat_skin_id"].ToInt();
			}
			if(data.Keys.Contains("my_chat_skin_id"))
			{
				Wizard.Data.Load.data._playerChatSkinID = data["my_chat_skin_id"].ToInt();
			}
			if (data.Keys.Contains("msg_list"))
			{
				LitJson.JsonData shieldList = data["msg_list"];
				// The old list is replaced only when msg_list exists. If the key is absent, the
				// previous messages stay in place.
				Wizard.Data.Load.data._chatMessages = new List<Wizard.UIFriend.Friend.FriendChatData>();
				for (int index = 0; index < shieldList.Count; index++)
				{
					Wizard.UIFriend.Friend.FriendChatData chatData = new Wizard.UIFriend.Friend.FriendChatData();
					chatData.message = shieldList[index]["msg"].ToString();
					// msgType is set only when the key exists with a non-null value; otherwise it
					// keeps the FriendChatData default.
					if(shieldList[index].Keys.Contains("msg_type"))
					{
						if(shieldList[index]["msg_type"] != null)
						{
							chatData.msgType = (Wizard.UIFriend.Friend.FriendChatType)shieldList[index]["msg_type"].ToInt();
						}
						else
						{
							UnityEngine.Debug.LogError("msg_type == null!!" + chatData.sendTime);
						}
					}
					// DateTime.Parse throws on text it cannot read as a date, and this would stop
					// the loop partway.
					chatData.sendTime = DateTime.Parse(shieldList[index]["update_time"].ToString());
					chatData.isPlayer = shieldList[index]["is_own"].ToBoolean();
					Wizard.Data.Load.data._chatMessages.Add(chatData);
				}
				// Messages sort newest first, and messages sharing a timestamp sort by ascending
				// msgType. For example, (10:05, type 2), (10:05, type 1), (09:00, type 1) come out
				// as 10:05/1, 10:05/2, 09:00/1.
				Wizard.Data.Load.data._chatMessages = Wizard.Data.Load.data._chatMessages.OrderByDescending((chatData) => 
					{ 
						return chatData.sendTime; 
					})
					.ThenBy((chatData) => 
					{ 
						return chatData.msgType; 
					}).ToList(); 
			}
			
			return result;
		}

		public void SetParameter(int in_friend_viewer_id)
		{
			var param = new FriendMsgInfoParam();
			param.friend_viewer_id = in_friend_viewer_id;
			// Params is replaced, not merged, so the last call before sending wins.
			this.Params = param;
		}

		private void Log(string msg)
		{
		}
	}
}
