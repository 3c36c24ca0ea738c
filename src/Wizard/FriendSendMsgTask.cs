/*
 * Sends one chat message to a friend and refreshes the stored conversation from the server's
 * reply. SetParameter fills friend_viewer_id, msg, shield and msg_type into Params. On a
 * successful reply, Parse rebuilds Wizard.Data.Load.data._chatMessages from msg_list in the same
 * newest-first order that FriendMsgInfoTask uses. Both tasks write to that one list.
 */
using System.Linq;

using System;
using System.Collections.Generic;
using Cute;

namespace Wizard
{
	public class FriendSendMsgTask : Wizard.BaseTask
	{
		public class FriendSendMsgParam : Wizard.BaseParam
		{
			public int friend_viewer_id;
			public string msg;
			public string shield;
			/// <summary>
			/// Defaults to 1, so a message sent without an explicit type carries type 1.
			/// </summary>
			public int msg_type = 1;
		}
		Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.FriendSendMsg;

		public override string Url { get { return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[apiType]); } }

		protected override int Parse()
		{
			var result = base.Parse();
			if (result != Cute.CuteNetworkDefine.ParseResult.Success)
				return result;

			var data = ResponseData["data"];

			// If the reply has no msg_list, the stored conversation is left as it was before
			// sending.
			if (data.Keys.Contains("msg_list"))
			{
				LitJson.JsonData shieldList = data["msg_list"];
				Wizard.Data.Load.data._chatMessages = new List<Wizard.UIFriend.Friend.FriendChatData>();
				for (int index = 0; index < shieldList.Count; index++)
				{
					Wizard.UIFriend.Friend.FriendChatData chatData = new Wizard.UIFriend.Friend.FriendChatData();
					chatData.message = shieldList[index]["msg"].ToString();
					if (shieldList[index].Keys.Contains("msg_type"))
					{
						if (shieldList[index]["msg_type"] != null)
						{
							chatData.msgType = (Wizard.UIFriend.Friend.FriendChatType)shieldList[index]["msg_type"].ToInt();
						}
						else
						{
							UnityEngine.Debug.LogError("msg_type == null!!" + chatData.sendTime);
						}
					}
					chatData.sendTime = DateTime.Parse(shieldList[index]["update_time"].ToString());
					chatData.isPlayer = shieldList[index]["is_own"].ToBoolean();
					Wizard.Data.Load.data._chatMessages.Add(chatData);
				}
				// Newest first by sendTime, with ties broken by ascending msgType. Two messages
				// stamped 12:00 with types 3 and 1 end up type 1 first.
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

		/// <summary>
		/// The optional msg_type repeats the field default of 1, so callers that omit it send type
		/// 1.
		/// </summary>
		public void SetParameter(int in_friend_id, string in_msg, string shield, int msg_type = 1)
		{
			var param = new FriendSendMsgParam();
			param.friend_viewer_id = in_friend_id;
			param.msg = in_msg;
			param.shield = shield;
			param.msg_type = msg_type;
			this.Params = param;
		}

		private void Log(string msg)
		{
		}
	}
}
