/*
 * Handles location and nearby-player data delivered by native SDK callbacks, and asks the game
 * server for details of the players found. A lazily created singleton receives OnIOSGetLocation,
 * OnIOSGetNearby and OnExtendFuncCall messages, parses their JSON with LitJson and logs the
 * coordinates. Nearby results are reduced to a list of role ids, which RequestPlayerInfoTask sends
 * as a network task. Because the class is not a MonoBehaviour, its network coroutines run on the
 * UIManager instance. Its state is the last token, the game id and server URL from GetNearBy, and
 * the player list rebuilt by UpdatePlayerInfoList.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Wizard;

namespace Location
{
    public class ZenvalorLocationMgr
    {
        /// <summary>
        /// Created on the first GetInstance call and shared after that.
        /// </summary>
        static ZenvalorLocationMgr m_inst;
        string mStringToken = "";
        /// <summary>
        /// Rebuilt from scratch on each UpdatePlayerInfoList call.
        /// </summary>
        List<LocationPlayerInfo> mList = new List<LocationPlayerInfo>();
        public static ZenvalorLocationMgr GetInstance()
        {
            if (m_inst == null)
                m_inst = new ZenvalorLocationMgr();
            return m_inst;
        }

        private string m_GameId;
        private string m_serverUrl;

        public void SetToken(string str)
        {
            Log("GetToeken :" + str);
            mStringToken = str;
        }

        public class LocationPlayerInfo
        {
            public int uid;
            public string userName;
        }

        /// <summary>
        /// Clears the list first, then adds one entry per array element, reading viewer_id and
        /// name. viewer_id must be integer text; otherwise int.Parse throws and the list is left
        /// partly filled.
        /// </summary>
        public void UpdatePlayerInfoList(LitJson.JsonData data)
        {
            StringBuilder sb = new StringBuilder();
            mList.Clear();
            for (int i = 0; i < data.Count; i++)
            {
                sb.Append("\n " + i);
                sb.Append("uid :" + data[i]["viewer_id"].ToString() + "\n");
                sb.Append("name :" + data[i]["name"].ToString() + "\n");
                LocationPlayerInfo info = new LocationPlayerInfo();
                info.uid = int.Parse( data[i]["viewer_id"].ToString());
                info.userName = data[i]["name"].ToString();
                mList.Add(info);
            }
            Log("player info:" + sb.ToString());
        }

        /// <summary>
        /// 请求刷新玩家信息列表
        /// </summary>
        public void RequestPlayerInfoTask(List<string> list)
        {
            // An empty id list sends no request. This is the path taken when a nearby search
            // returns zero results.
            if (list.Count == 0)
            {
                Log("RequestPlayerInfoTask List is Empty ");
                return;
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < list.Count; i++)
            {
                sb.Append("\t  id:" + list[i]);
            }
            Log(sb.ToString());
            ZenvalorLocationPlayerInfoTask playetask = new ZenvalorLocationPlayerInfoTask();
            playetask.SetParameter(list.ToArray());
            // Connect returns an enumerator, which runs on UIManager because this class cannot
            // start coroutines itself. The success callback receives a ResultCode; the failure
            // callback receives an int code.
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(playetask,
            (Cute.NetworkTask.ResultCode resultCode) =>
            {
                OnGetPlayerInfoListSuccess(resultCode);
            }, null, (int resultCode) =>
            {
                OnGetPlayerInfoListFail(resultCode);
            },
            true, false, true, true));
        }

        private void OnGetPlayerInfoListSuccess(Cute.NetworkTask.ResultCode resultCode)
        {
        }

        private void OnGetPlayerInfoListFail(int resultCode)
        {
        }

        public void GetCurrentLocation()
        {
        }

        public void GetNearBy( string gameId, string token, string serverUrl)
        {
            // Stores gameId and serverUrl in fields, then requests a token through
            // ZenvalorLocationTokenTask. Both outcomes are only logged.
            ZenvalorLocationTokenTask task = new ZenvalorLocationTokenTask();
            m_GameId = gameId;
            m_serverUrl = serverUrl;
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task,
            (Cute.NetworkTask.ResultCode resultCode) =>
            {
                OnGetTokenSucess(resultCode);
            }, null, (int resultCode) =>
            {
                OnGetTokenFail(resultCode);
            },
            true, false, true, true));
        }

        private void OnGetTokenSucess(Cute.NetworkTask.ResultCode resultCode)
        {
            Log("GetToeken succcess:" + resultCode);
        }
        private void OnGetTokenFail(int resultCode)
        {
            Log("GetToeken fail:" + resultCode);
        }

        /// <summary>
        /// 获取经纬度的回调函数
        /// </summary>
        public void OnIOSGetLocation(int code, string json)
        {
            string msg = "OnIOSGetLocation code,json:" + code.ToString() + "," + json;
            Log(msg);
            // An error is signalled by NT_ERROR_CODE with the text value 1. Otherwise coordinates
            // are read only when a lat key is present, and the longitude is taken from the key
            // "log".
            if (!string.IsNullOrEmpty(json))
            {
                LitJson.JsonData jd = LitJson.JsonMapper.ToObject(json);
                if (jd.Keys.Contains("NT_ERROR_CODE") && jd["NT_ERROR_CODE"].ToString().Equals("1"))
                {
                    // 权限设置或其他报错
                    Log(jd["NT_ERROR_MSG"].ToString());
                }
                else
                {
                    if(jd.Keys.Contains("lat"))
                    {
                        float Lat = float.Parse(jd["lat"].ToString());
                        float Lon = float.Parse(jd["log"].ToString());
                        Log("当前经纬度：" + Lat.ToString() +","+ Lon.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// 获取附近玩家信息的回调函数
        /// </summary>
        public void OnIOSGetNearby(int code, string json)
        {
            string msg = "OnIOSGetNearby code,json:" + code.ToString() +","+ json;
            Log(msg);
            // Expects a top-level results array, unlike OnExtendFuncCall, which first checks
            // methodId.
            JsonParse(json);
        }

        public void OnExtendFuncCall(int code, string json)
        {
            string msg = "OnExtendFuncCall code,json:" + code.ToString() + "," + json;
            Log(msg);
            ParseJson(json);
        }

        private void JsonParse(string json)
        {
            if (!string.IsNullOrEmpty(json))
            {
                LitJson.JsonData jd = LitJson.JsonMapper.ToObject(json);
                LitJson.JsonData results = jd["results"];
                ParseResults(results);
            }
        }

        /// <summary>
        /// For each result, logs the user's uid, udid and roleid, the location and the distance,
        /// and collects the roleid. The collected ids then go to RequestPlayerInfoTask. For
        /// example, three results yield a three-id request, while zero results give an empty list
        /// and no request.
        /// </summary>
        private void ParseResults(LitJson.JsonData results)
        {
            if (results != null )
            {
                StringBuilder sb = new StringBuilder();
                List<string> roleList = new List<string>();
                for (int i = 0; i < results.Count; i++)
                {
                    sb.Append("\n " + i);
                    sb.Append("uid :" + results[i]["user"]["uid"].ToString() + "\n");
                    sb.Append("udid :" + results[i]["user"]["udid"].ToString() + "\n");
                    sb.Append("roleId :" + results[i]["user"]["roleid"].ToString() + "\n");
                    sb.Append("lat :" + results[i]["location"]["lat"].ToString() + "\n");
                    sb.Append("log :" + results[i]["location"]["log"].ToString() + "\n");
                    sb.Append("distance :" + results[i]["distance"].ToString() + "\n");
                    roleList.Add(results[i]["user"]["roleid"].ToString());
                }
                Log(sb.ToString());
                RequestPlayerInfoTask(roleList);
            }
            else
            {
                Log("results are null");
            }
        }


        /// <summary>
        /// Dispatches on methodId. getNearby needs a results key and goes through ParseResults.
        /// getLocation reads lat, log and addr under location. Any other methodId, or JSON without
        /// a methodId, is ignored.
        /// </summary>
        private void ParseJson(string json)
        {
            if (!string.IsNullOrEmpty(json))
            {
                LitJson.JsonData jd = LitJson.JsonMapper.ToObject(json);
                 if(jd.Keys.Contains("methodId"))
                 {
                     string methodType = jd["methodId"].ToString();
                     if(methodType.Equals("getNearby"))
                     {
                        if(jd.Keys.Contains("results"))
                        {
                            LitJson.JsonData results = jd["results"];
                            ParseResults(results);
                        }
                        else
                        {
                            Log("jsondata no results param");
                        }
                     }
                     else if(methodType.Equals("getLocation") )
                    {
                        float Lat = float.Parse(jd["location"]["lat"].ToString());
                        float Lon = float.Parse(jd["location"]["log"].ToString());
                        string addr = jd["location"]["addr"].ToString();

                        Log("当前经纬度：" + Lat.ToString() + "," + Lon.ToString() +",坐标：" +addr);
                    }

                 }
                   
            }
            
        }
        void Log(string msg)
        {
        }
    }
}
