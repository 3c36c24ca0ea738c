/*
 * Integer scene codes for ntSetScene and string start-type codes for ntSetStartType, which
 * DCToolManager uses to tag each report with what the client was doing.
 */
using UnityEngine;
using SimpleJson;




namespace UniSDK.Dctool
{
    public class DCToolConstant
    {
        //NtSceneType
        public const int SceneType_NtSceneNone = 0;
        public const int SceneType_NtSceneDelay = 1;
        public const int SceneType_NtSceneDownloadPatchListFailed = 2;
        public const int SceneType_NtSceneDownloadServerListFailed = 3;
        public const int SceneType_NtSceneConnectToServerFailed = 4;
        public const int SceneType_NtSceneUnexpextOffline = 5;
        public const int SceneType_NtSceneDownloadPatchFailed = 6;
        public const int SceneType_NtSceneInitial = 7;
        public const int SceneType_NtSceneSigin = 8;
        public const int SceneType_NtScenePayment = 9;
        public const int SceneType_NtSceneLostPackets = 10;
        public const int SceneType_NtSceneCollectionNormal = 11;
        public const int SceneType_NtSceneClientQuality = 15;
        /// <summary>
        /// Each success code is its failure counterpart plus 30: DownloadPatchList goes from 2 to
        /// 32, Initial from 7 to 37 and Payment from 9 to 39.
        /// </summary>
        public const int SceneType_NtSceneDownloadPatchListSuccess = 32;
        public const int SceneType_NtSceneDownloadServerListSuccess = 33;
        public const int SceneType_NtSceneConnectToServerSuccess = 34;
        public const int SceneType_NtSceneDownloadPatchSuccess = 36;
        public const int SceneType_NtSceneInitial_Success = 37;
        public const int SceneType_NtSceneSigin_Success = 38;
        public const int SceneType_NtScenePayment_Success = 39;
        /// <summary>
        /// DownloadPatchStart has no failure counterpart in this list.
        /// </summary>
        public const int SceneType_NtSceneDownloadPatchStart = 46;

        /** 启动类型*/
        public const string StartType_DownLoading_Patch = "2";           //更新补丁过程中启动/重启游戏
        /// <summary>
        /// DCToolManager uses this value when ntGameDelay or ntGameLostPackets receives a null or
        /// empty gameStatus.
        /// </summary>
        public const string StartType_Connecting_Server = "3";           //游玩过程中重新启动游戏
        public const string StartType_DisConnected = "4";                //离线后重启游戏
        public const string StartType_DownLoading_PatchList = "9";       //下载补丁包途中退出（点击取消）
        public const string StartType_DownLoading_ServerList = "10";     //下载服务器列表途中退出（点击取消）
        public const string StartType_Playing = "11";                    //在游戏过程中（游戏过程中/选won区、选角等状态）退出或重启游戏
        public const string StartType_Network_Init = "12";               //连接SDK过程中退出或重启游戏
        public const string StartType_Login = "13";                      //登录sdk过程中退出或重启游戏
        /// <summary>
        /// Start types are strings to match the parameter of ntSetStartType; ntGameNormal sends a
        /// caller's error code through the same slot.
        /// </summary>
        public const string StartType_Pay = "14";
    }
}
