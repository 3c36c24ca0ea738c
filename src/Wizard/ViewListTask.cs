/*
 * Downloads a viewer ID list from a fixed address. When the response parses as JSON, it replaces
 * the shared static dictionary of lists keyed by server URL and reports success. Static helpers
 * look up a server's list or its first viewer ID.
 */
using System;
using System.Collections.Generic;
using Cute;
using LitJson;
using UnityEngine.Networking;

namespace Wizard
{
	public class ViewListTask : NetworkTask
	{
		CuteNetworkDefine.ApiType apiType;

		public static List<ViewIDListInfo> GetViewIDList(string serverUrl)
		{
			// Returns null for an unknown server URL instead of throwing.
			if (ViewIDListDic.ContainsKey(serverUrl))
			{
				return ViewIDListDic[serverUrl];
			}
			return null;
		}

		public static string GetDefalutViewID(string serverUrl)
		{
			List<ViewIDListInfo> viewIDList = GetViewIDList(serverUrl);
			if (viewIDList != null)
			{
				// The first entry counts as the default; an unknown server yields the string "0".
				return viewIDList[0].ViewerID;
			}
			return "0";
		}

		public ViewListTask()
		{
			this.CallbackOnUnityWebRequestDone = new Action<UnityWebRequest>(this.ParseViewList);
		}

		public override string Url
		{
			get
			{
				return "http://203.0.113.15/client/trunk/viewIDList.txt";
			}
		}

		public static Dictionary<string, List<ViewIDListInfo>> ViewIDListDic = new Dictionary<string, List<ViewIDListInfo>>();

		public void ParseViewList(UnityWebRequest www)
		{
			string responseData = www.downloadHandler.text;
			try
			{
				// The whole dictionary is replaced, so entries from an earlier download disappear.
				// If parsing throws, the exception is swallowed, the old dictionary stays, and the
				// success callback is not called.
				ViewListTask.ViewIDListDic = ViewIDListInfo.DicFromJsonData(JsonMapper.ToObject(responseData));
				this.CallbackOnSuccess.Call(NetworkTask.ResultCode.Success);
			}
			catch(Exception)
			{
			}
		}
	}
}
