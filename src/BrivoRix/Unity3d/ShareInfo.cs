/*
 * Holds the parameters for a social-share request and converts them to LitJson data for the native
 * side. The string constants give the allowed values for shareScope and shareType. ToJsonData
 * always writes the common text and link fields. It then adds platform-specific keys: on Android
 * scope and type go under "scope" and "type", while on iOS they go under "shareScope" and
 * "shareType". On any other platform only the common fields are written.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;

namespace BrivoRix.Unity3d
{
    public class ShareInfo
    {
        //分享范围，分享至自己或某人
        public const string SCOPE_TOUSER = "SCOPE_TOUSER";
        //分享范围，分享至多人
        public const string SCOPE_MULTIUSER = "SCOPE_MULTIUSER";
        //分享范围，分享至朋友圈
        public const string SCOPE_CIRCLE = "SCOPE_CIRCLE";

        //分享类型，邀请，无图片
        public const string TYPE_INVITE = "TYPE_INVITE";
        //分享类型，图片
        public const string TYPE_IMAGE = "TYPE_IMAGE";
        //分享类型，链接
        public const string TYPE_LINK = "TYPE_LINK";
        //分享类型，视频
        public const string TYPE_VIDEO = "TYPE_VIDEO";

        public string shareScope;
        public string shareType;
        public string toUser;
        public string title;
        public string desc;
        public string image;
        public string text;
        public string link;
        //u3d自己截图存储路径  
        public string u3dshareThumb;
        //u3d自己截图存储路径  
        public string u3dShareBitmap;
        //分享目标 android [0,4]
        public int shareChannel;
        //分享社区id 分享社区可见 [1,1127] ,
        public string shareCommunity;
        //ios 本地图片路径
        public string localImage;
        /// <summary>
        /// Starts as an empty list, so serializing it gives an empty JSON array rather than null.
        /// </summary>
        public IList<string> toUserList = new List<string>();

        public JsonData ToJsonData()
        {
            JsonData data = new JsonData();

            data["toUser"] = toUser;
            data["title"] = title;
            data["desc"] = desc;
            data["image"] = image;
            data["text"] = text;
            data["link"] = link;
            // The list is serialized to a JSON text first, so "toUserList" holds a string
            // containing an array, not a nested JSON array.
            data["toUserList"] = JsonMapper.ToJson(toUserList);

            // Only Android gets the thumbnail, bitmap and channel fields. The scope and type
            // values are written under shorter key names than on iOS.
            if (Application.platform == RuntimePlatform.Android)
            {
                data["u3dshareThumb"] = u3dshareThumb;
                data["u3dShareBitmap"] = u3dShareBitmap;
                data["scope"] = shareScope;
                data["type"] = shareType;
                data["shareChannel"] = shareChannel;
            }

            // Only iOS gets the local image path and the community id. On platforms that are
            // neither Android nor iOS, scope and type are left out entirely.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                data["localImage"] = localImage;
                data["shareScope"] = shareScope;
                data["shareType"] = shareType;
                data["shareCommunity"] = shareCommunity;
            }

            return data;
        }
    }
}
