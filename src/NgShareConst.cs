/*
 * Central static lookup for sharing: it maps a ShareChannel to a platform name, a scene number and
 * localized result or missing-app text, maps watermark and QR types to asset names or labels, and
 * builds fixed PNG paths under the persistent data folder. The methods hold no state, but the text
 * helpers read Data.SystemText and so need it loaded. NgShareParams, at the end, is the bundle of
 * options that NgShareMgr and the NgShare component pass along for one share request.
 */
using UnityEngine;
using System;
using System.Text;
using Wizard;
using Zenvalor;

public class ShareConst 
{
    public const string PLATFORM_WEIBO = "Weibo"; // 新浪微博.新浪微博客户端.
    public const string PLATFORM_WeiXin = "Weixin"; // 微信.微信客户端.
    public const string PLATFORM_YiXin = "Yixin"; // 易信.易信客户端.
    public const string PLATFORM_QQ = "QQ"; // QQ.QQ客户端.

    public const string SHARE_YIXIN_API = "SHARE_YIXIN_API";
    public const string SHARE_WEIXIN_API = "SHARE_WEIXIN_API";
    public const string SHARE_WEIBO_API = "SHARE_WEIBO_API";
    public const string SHARE_QQ_API = "SHARE_QQ_API";


    public const string SHARE_IMG_PATH = "images/share";

    //截屏分享使用的临时图名
    public const string SHARE_IMG_DEFAULT_NAME = "ma68_share_screenshot";
    public const string SHARE_IMG_THUMB = "_thumb";//水印
    public const string SHARE_IMG_BG = "ma68_share_bg";
    public const string SHARE_IMG_MERG = "ma68_share_merge";


    /// <summary>
    /// Friend and timeline variants of a service give the same name, and any channel without a
    /// case, such as PLUS and later, gets an empty string.
    /// </summary>
    public static string GetPlatformName(ShareChannel channel)
    {
        switch (channel)
        {
            case ShareChannel.NT_SHARE_TYPE_WEIBO:
                return PLATFORM_WEIBO;
            case ShareChannel.NT_SHARE_TYPE_WEIXIN_FRIEND:
            case ShareChannel.NT_SHARE_TYPE_WEIXIN_TIMELINE:
                return PLATFORM_WeiXin;
            case ShareChannel.NT_SHARE_TYPE_YIXIN_FRIEND:
            case ShareChannel.NT_SHARE_TYPE_YIXIN_TIMELINE:
                return PLATFORM_YiXin;
            case ShareChannel.NT_SHARE_TYPE_QQ:
            case ShareChannel.NT_SHARE_TYPE_QZONE:
                return PLATFORM_QQ;
            default:
                return "";
        }
    }


    /// <summary>
    /// The members take the implicit values 0, 1 and 2, which GetShareScene returns as text.
    /// </summary>
    private enum NtShareScene : int
    {
        NtShareSceneSession, //好友 
        NtShareSceneTimeline, //朋友圈  
        NtShareSceneFavorite,  //收藏
    }

    /// <summary>
    /// For example WEIXIN_FRIEND gives "0", WEIBO and WEIXIN_TIMELINE give "1", and an unlisted
    /// channel such as FACEBOOK falls to the default and gives "2" rather than an empty string.
    /// </summary>
    public static string GetShareScene(ShareChannel channel)
    {
        switch (channel)
        {
            case ShareChannel.NT_SHARE_TYPE_WEIBO:
                return ((int)NtShareScene.NtShareSceneTimeline).ToString();
            case ShareChannel.NT_SHARE_TYPE_WEIXIN_FRIEND:
            case ShareChannel.NT_SHARE_TYPE_YIXIN_FRIEND:
            case ShareChannel.NT_SHARE_TYPE_QQ:
                return ((int)NtShareScene.NtShareSceneSession).ToString();
            case ShareChannel.NT_SHARE_TYPE_WEIXIN_TIMELINE:
            case ShareChannel.NT_SHARE_TYPE_YIXIN_TIMELINE:
            case ShareChannel.NT_SHARE_TYPE_QZONE:
                return ((int)NtShareScene.NtShareSceneTimeline).ToString();
            default:
               return ((int)NtShareScene.NtShareSceneFavorite).ToString();
        }
    }

    public static string NgSharePath
    {
        get
        {
            return Application.persistentDataPath;
        }
    }

    /// <summary>
    /// The name is constant, so every call returns the same path,
    /// &lt;persistentDataPath&gt;/ma68_share_screenshot.png.
    /// </summary>
    public static string GetTempScreenShotPath()
    {

        StringBuilder builder = new StringBuilder();
        builder.Append(NgSharePath);
        builder.Append("/");
        builder.Append(SHARE_IMG_DEFAULT_NAME);
        builder.Append(".png");

        return builder.ToString();
    }

    /// <summary>
    /// The sizes are in pixels: 960x540 is a 16:9 landscape frame and 960x1440 a 2:3 portrait one.
    /// The array is public and static, so a change to it affects every later reader.
    /// </summary>
    public static Vector2[] PicSizes = new Vector2[] { new Vector2(960f, 540f), new Vector2(960f, 1440f) };

    public enum PicSizeType
    {
        Normal,
        CardDetail
    }

    public enum ScanQRCodeResult
    {
        SUCESS = 0,
        PARAM_INVALID = 1,
        UID_MISMATCH = 2,
        RETURN_GAME = 3,
        PERMISSIONS_DENY = 4,
        FAIL = 10,
    }


    /// <summary>
    /// Values start at 100; none of the members from PLUS onward has a case in the switch methods
    /// of this class.
    /// </summary>
    public enum ShareChannel
    {
        NT_SHARE_TYPE_WEIBO = 100, //微博
        NT_SHARE_TYPE_WEIXIN_FRIEND = 101, //微信好友
        NT_SHARE_TYPE_WEIXIN_TIMELINE = 102, //微信朋友圈
        NT_SHARE_TYPE_YIXIN_FRIEND = 103, //易信好友
        NT_SHARE_TYPE_YIXIN_TIMELINE = 104, //易信朋友圈
        NT_SHARE_TYPE_QQ = 105, //QQ频道
        NT_SHARE_TYPE_QZONE = 106, //空间
        NT_SHARE_TYPE_PLUS = 107, //google+
        NT_SHARE_TYPE_FACEBOOK = 108, //facebook
        NT_SHARE_TYPE_GARENA = 109,	  // garena
        NT_SHARE_TYPE_KAKAO = 110,	  // kakao
        NT_SHARE_TYPE_LINE = 111,	  // line
        NT_SHARE_TYPE_TWITTER = 111,   //twitter
        NT_SHARE_TYPE_ZALO = 112, //zalo
        NT_SHARE_TYPE_VK = 113,//俄国facebook
        NT_SHARE_TYPE_TOFRIEND = 114,//检查进入分享界面0
    }

    public enum ShareType
    {
        None,
        CardDeck,
        Rank,
        Battle,
    }

    /// <summary>
    /// ShareBgUI uses BgGround or BgGourndNoTransParent for its background texture, QrCodeBg for
    /// the QR backing and any other non-None value for its rank tag texture.
    /// </summary>
    public enum ShareWaterPrint
    { 
        None,
        BgGround,//水印图
        BgGourndNoTransParent,
        QrCodeBg,
        Europe,//欧系
        HaiBao,//海报
        OuHuang,//欧皇
        ArenaHero,//竞技场英雄
        ArenaMaster,//竞技场大师
        ArenaWarrior,//竞技场勇士
    }

   
    /// <summary>
    /// Failure and success each have their own text key. Only WEIBO, the two WEIXIN channels and QQ
    /// have texts; QZONE, the YIXIN channels and every later channel return an empty string, which
    /// OnShareCallBack still shows in a dialog.
    /// </summary>
    public static string GetShareSuccessStr(ShareChannel channel,bool isSuccess)
    {

        SystemText st = Data.SystemText;
        switch (channel)
        {
            case ShareChannel.NT_SHARE_TYPE_WEIBO:
                if (!isSuccess)
                {
                    return st.Get("NtShare_207");
                }
                else
                {
                    return st.Get("NtShare_205");
                }
            case ShareChannel.NT_SHARE_TYPE_WEIXIN_FRIEND:
            case ShareChannel.NT_SHARE_TYPE_WEIXIN_TIMELINE:
                if (!isSuccess)
                {
                    return st.Get("NtShare_206");
                }
                else
                {
                    return st.Get("NtShare_204");
                }
            case ShareChannel.NT_SHARE_TYPE_QQ:
                if (!isSuccess)
                {
                    return st.Get("NtShare_210");
                }
                else
                {
                    return st.Get("NtShare_209");
                }
            default:
                return "";
        }
    
    }

    /// <summary>
    /// Channels without a case leave the switch and return the empty string below, so
    /// CheckChannelProcess then opens a dialog with no message.
    /// </summary>
    public static string GetShareAppExistStr(ShareChannel channel)
    {
        SystemText st = Data.SystemText;
        switch (channel)
        {
            case ShareChannel.NT_SHARE_TYPE_WEIBO:
                return st.Get("NtShare_202");
            case ShareChannel.NT_SHARE_TYPE_WEIXIN_FRIEND:
            case ShareChannel.NT_SHARE_TYPE_WEIXIN_TIMELINE:
                return st.Get("NtShare_201");
            case ShareChannel.NT_SHARE_TYPE_QQ:
                return st.Get("NtShare_208");
        }

        return "";
    }

    /// <summary>
    /// Same pattern as GetTempScreenShotPath, giving
    /// &lt;persistentDataPath&gt;/ma68_share_merge.png on every call.
    /// </summary>
    public static string GetTempMergePicPath()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(NgSharePath);
        builder.Append("/");
        builder.Append(SHARE_IMG_MERG);
        builder.Append(".png");

        return builder.ToString();
    }

   

    /// <summary>
    /// The returned name is what ShareBgUI passes to ResourcesManager.GetAssetTypePath; None and
    /// any unlisted value return an empty name.
    /// </summary>
    public static string GetStringByWaterPrint(ShareWaterPrint waterprint)
    {
        switch (waterprint)
        { 
            case ShareWaterPrint.BgGround:
               return "nt_share_frame_pic_00";
            case ShareWaterPrint.BgGourndNoTransParent:
               return "nt_share_frame_pic_99";
            case ShareWaterPrint.QrCodeBg:
                return "nt_share_frame_qrcode_99";
            case ShareWaterPrint.Europe:
               return "nt_share_tag_pic_01";
            case ShareWaterPrint.HaiBao:
               return "nt_share_tag_pic_02";
            case ShareWaterPrint.OuHuang:
               return "nt_share_tag_pic_03";
            case ShareWaterPrint.ArenaHero:
               return "nt_share_tag_pic_04";
            case ShareWaterPrint.ArenaMaster:
               return "nt_share_tag_pic_05";
            case ShareWaterPrint.ArenaWarrior:
               return "nt_share_tag_pic_06";
        }
        return "";
    }

    /// <summary>
    /// ShareBgUI writes this text into its group label; QR types other than Friend, DeckEdit and
    /// Replay get an empty string, which leaves the label blank.
    /// </summary>
    public static string GetStringByShareType(QRCodeMgr.QRType type)
    {
        switch (type)
        { 
            case QRCodeMgr.QRType.Friend:
               return Data.SystemText.Get("NtShare_100");
            case QRCodeMgr.QRType.DeckEdit:
               return Data.SystemText.Get("NtShare_101");
            case QRCodeMgr.QRType.Replay:
               return Data.SystemText.Get("NtShare_102");
        }
        return "";
    }

}


/// <summary>
/// NgShareMgr keeps the last instance passed in as mCurShareParams.
/// </summary>
public class NgShareParams
{
    /// <summary>
    /// StartToShare compares this with NgShareType.ShotPic to decide whether the click-blocking
    /// mask is shown.
    /// </summary>
    public NgShareType mShareType;

    public string shareText = "";

    public string sharetTitle = "";

    public string shareDesc = "";

    public string shareQREncodeStr = "";

    public string sharesThumbImgStr = "";

    public string sharesLink = "";

    /// <summary>
    /// When true, NgShareMgr.GenerateQrCode asks QRCodeMgr for a code built from mQrType and
    /// qrCodeUrlParams before the share goes on; when false, that step is skipped and an empty QR
    /// path is passed on.
    /// </summary>
    public bool isNeedBg = true;

    public QRCodeMgr.QRType mQrType;

    public ShareConst.ShareWaterPrint mWaterPrint;

    public NgShareConfigTextId ShareConfigId;

    public bool isNeedToFriendBtn = false;

    public Action<ShareConst.ShareChannel> mOnManualShareing;

    public object[] qrCodeUrlParams;
}
