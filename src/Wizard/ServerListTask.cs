/*
 * Downloads the server list and turns it into an ordered list of candidates for this client. The
 * constructor sends the finished web request to ParseServerList, which records the text's hash and
 * byte size and then calls ResetServerList. ResetServerList rebuilds ServerList from the JSON and
 * filters it into UseFullServerList by platform, login channel, app version and debug marker.
 * Outside the debug environment it then sorts the kept entries so the most specific match comes
 * first, with CheckAppver and GetCompareResult supplying the version rules.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

using Cute;
using LitJson;
using UnityEngine.Networking;
using UniSDK.Dctool;
using BrivoRix;
using BrivoRix.Unity3d;
using Zenvalor;

namespace Wizard
{
    public class ServerListTask : NetworkTask
    {

        private CuteNetworkDefine.ApiType apiType=Cute.CuteNetworkDefine.ApiType.ServerList;

        public ServerListTask()
        {
            // The raw response goes to ParseServerList rather than the usual parse path, and the
            // request is sent as GET.
            this.CallbackOnUnityWebRequestDone = ParseServerList;
            IsUseGetMethod = true;
        }

        public override  string Url
        {
            get
            {
                string url = "";
                // The HttpDNS address is used whenever one exists, and every read of Url logs
                // which source was chosen.
                if (HttpDNS.Instance.GetHttpDnsAddrs() != null)
                {
                    url = HttpDNS.Instance.GetHttpDnsAddrs();
                    NtDRPF.SendHttpDNSLog("请求服务器列表使用的是HttpDNS地址：" + url);
                }
                else
                {
                    url = SystemDefine.nt_serverlist_content_url;
                    NtDRPF.SendHttpDNSLog("请求服务器列表使用的是原地址：" + url);
                }

                return url;
            }
        }
		public void ParseServerList(UnityWebRequest www)
		{				
			string serverListText = www.downloadHandler.text;
			try
			{
				// This hash is what SDKSignUpTask later sends as sl_md5; a hashing failure is
				// ignored and leaves the previous value in place.
				SystemDefine.nt_serverlist_content_md5 = Utility.CreateHash(serverListText).ToString();
			}
			catch{
		
			}

			try {
				

				byte[] bytes = System.Text.Encoding.UTF8.GetBytes(serverListText);

				// The size is counted in UTF-8 bytes, not characters, so a two-byte character
				// counts as 2.
				int serverListSize = bytes.Length;

				ServerListManager serverListManager = Toolbox.ServerListManager;

				serverListManager.serverListSize = serverListSize;

                ResetServerList(JsonMapper.ToObject(serverListText));
				// Success is signalled only after the list is rebuilt; a parse or filter exception
				// skips it and reports code -1 with the message and the raw text instead.
				EventExtension.Call(CallbackOnSuccess, NetworkTask.ResultCode.Success);
			} catch (Exception e) {
				
				DCToolManager.GetInstance().ntGameDownServerList("-1", "服务器列表解析失败" + e.ToString() + "  " + serverListText);
			}
		}

		/// <summary>
		/// A comma makes the value a list checked entry by entry; without one the whole string must
		/// equal the current version. For "1.0,1.1" and version "1.1" it returns true, but entries
		/// are not trimmed, so " 1.1" would not match.
		/// </summary>
		public static bool CheckAppver(string checkVer)
		{
			string nowVerName = Toolbox.DeviceManager.GetAppVersionName();
			string[] checkVer_list = checkVer.Split (',');
			if(checkVer_list.Length > 1)
			{
				for(int i = 0;i<checkVer_list.Length;i++)
				{
					if(checkVer_list[i].Equals(nowVerName))
					{
						return true;
					}
				}
			}
			else if(checkVer.Equals(nowVerName))
			{
				return true;
			}
			

			return false;
		}

		/// <summary>
		/// Comparator for Sort, where a negative result puts a first. An exact match to standardVal
		/// wins, then "all", then a comma list that contains the value. With standardVal "1.1",
		/// "1.0,1.1" against "1.2,1.3" gives -1, and two lists that both contain it give 0.
		/// </summary>
		public static int GetCompareResult(string a, string b, string standardVal)
		{
			//精确比较，与给出值完全匹配才优先，匹配越精确，优先级越高
			if(a.Equals(standardVal) && !b.Equals(standardVal))
				return -1;
			if(!a.Equals(standardVal) && b.Equals(standardVal))
				return 1;
			if(a.Equals("all") && !b.Equals("all"))
				return -1;
			if(!a.Equals("all") && b.Equals("all"))
				return 1;
			//等级相同的情况下优先匹配单一数据
			string[] aSplits = a.Split(',');
			string[] bSplits = b.Split(',');
			if(aSplits.Length > 1 || bSplits.Length > 1)
			{
				bool aContains = false;
				bool bContains = false;
				for(int i = 0;i<aSplits.Length;i++)
				{		
					if(aSplits[i].Equals(standardVal))
					{
						aContains = true;
						break;
					}
				}
				for(int i = 0;i<bSplits.Length;i++)
				{		
					if(bSplits[i].Equals(standardVal))
					{
						bContains = true;
						break;
					}
				}
				if(aContains && !bContains)
					return -1;
				if(!aContains && bContains)
					return 1;
			}
			return 0;
		}

		public static void ResetServerList(JsonData json)
		{
			ServerListManager serverListManager = Toolbox.ServerListManager;
			// The fetch time is recorded before the list is replaced.
			serverListManager.serverListTime = TimeUtil.GetTimeStamp(true);//[JIRA]D4GFAND-412
			serverListManager.ServerList.Clear();
			serverListManager.ServerList.AddRange(ServerListInfo.ListFromJsonData(json));

			serverListManager.UseFullServerList.Clear();
			UnisdkMgr sdkInfo = UnisdkMgr.GetInstance();
			DeviceManager deviceInfo = Toolbox.DeviceManager;
			//筛选优先加载的服务器列表
			int serverListCount = serverListManager.ServerList.Count;
			for(int i = 0;i<serverListCount;i++)
			{
				ServerListInfo info = serverListManager.ServerList[i];
				// In the debug environment every entry is kept unfiltered and the sort below is
				// skipped.
				if(SdkU3d.isDebugEnvironment())
				{
					serverListManager.UseFullServerList.Add(info);
				}
				else
				{
					//平台筛选
					bool isPass = false;
					if(Application.platform == RuntimePlatform.Android)
					{
						if(info.Platform.Equals("ad") || info.Platform.Equals("all"))
						{
							isPass = true;
						}
					}
					if(Application.platform == RuntimePlatform.IPhonePlayer)
					{
						if(info.Platform.Equals("ios") || info.Platform.Equals("all"))
						{
							isPass = true;
						}
					}
					if(Application.platform == RuntimePlatform.WindowsPlayer)
					{
						if(info.Platform.Equals("pc") || info.Platform.Equals("all"))
						{
							isPass = true;
						}
					}
					// The Windows editor accepts any platform; runtimes other than these four let
					// no entry pass.
					if(Application.platform == RuntimePlatform.WindowsEditor)
					{
						isPass = true;
					}
					if(isPass)
					{
						// Channel matching is a substring test, so an entry naming several
						// channels matches when it contains the login channel.
						if(info.Channel.Contains(sdkInfo.Login_channel)|| info.Channel.Equals("all"))
						{
							if(info.AppVer.Equals("all") || ServerListTask.CheckAppver(info.AppVer))
							{
								// Entries marked "1" as debug are dropped outside the debug
								// environment.
								if(!SdkU3d.isDebugEnvironment())
								{
									//开发环境，外网不读取测试列表；					
									if(info.IsDebug.Equals("1") != false)
										continue;
								}
								serverListManager.UseFullServerList.Add(info);
							}
						}
					}
				}
			}

			// An empty result is only reported; the list stays empty and no exception is raised.
			if(serverListManager.UseFullServerList.Count <= 0)
			{
				UnisdkMgr.GetInstance();
				DCToolManager.GetInstance().ntGameDownServerList("-1", "服务器列表匹配失败：" +
					"url:" + SystemDefine.nt_serverlist_content_url + 
					"平台:" + Application.platform +
					"loginChannel:" + sdkInfo.Login_channel +
					"appver:" + deviceInfo.GetAppVersionName() + 
					"  " + json.ToJson());
			}

			//根据严格匹配顺序排
			//查询是否有匹配适合的
			if(!SdkU3d.isDebugEnvironment())
			{
				// Sort keys in order: platform-specific entries before "all", then entries whose
				// channel contains the login channel, then GetCompareResult on the app version.
				// List.Sort is not stable, so entries that compare equal may change order.
				serverListManager.UseFullServerList.Sort(
					delegate(ServerListInfo a, ServerListInfo b) 
					{
						if(a.IsDebug != b.IsDebug)
						{
							if(a.IsDebug.Equals("1"))
								return -1;
							return 1;
						}
						//top
						if(!a.Platform.Equals("all") && b.Platform.Equals("all"))
							return -1;
						if(a.Platform.Equals("all") && !b.Platform.Equals("all"))
							return 1;
						if(!a.Platform.Equals(b.Platform))
						{
							if(!a.Platform.Equals("all") && b.Platform.Equals("all"))
								return -1;
							if(a.Platform.Equals("all") && !b.Platform.Equals("all"))
								return 1;
							return 0;
						}
						bool aChannelContainsLogin = a.Channel.Contains(sdkInfo.Login_channel);
						bool bChannelContainsLogin = b.Channel.Contains(sdkInfo.Login_channel);
						if(aChannelContainsLogin && !bChannelContainsLogin)
							return -1;
						if(!aChannelContainsLogin && bChannelContainsLogin)
							return 1;
						//appver
						return GetCompareResult(a.AppVer, b.AppVer, deviceInfo.GetAppVersionName());
					} 
				);
			}
		}
	}
}
