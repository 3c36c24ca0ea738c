using System.Collections;
using LitJson;

/// <summary>
/// ログイン拒否設定情報
/// </summary>
public class LoginRejectConfigInfo {
    /// <summary>
    /// 本文
    /// </summary>
    public const string LOGINTIP = "loginTip";

    /// <summary>
    /// アイコンURL
    /// </summary>
    public const string ICONURL = "iconUrl";

    /// <summary>
    /// QRコードURL
    /// </summary>
    public const string QRCODEURL = "qrCodeUrl";

    /// <summary>
    /// QQ交換欄の表示文言内容
    /// </summary>
    public const string QQNUMTIP = "qqNumTip";

    /// <summary>
    /// 予約URL
    /// </summary>
    public const string URLAPPOINTMENT = "urlAppointment";

    /// <summary>
    /// ニュースURL
    /// </summary>
    public const string URLNEWS = "urlNews";

    /// <summary>
    /// 本文
    /// </summary>
    public string loginTip = "";

    /// <summary>
    /// アイコンURL
    /// </summary>
    public string iconUrl = "";

    /// <summary>
    /// QRコードURL
    /// </summary>
    public string qrCodeUrl = "";

    /// <summary>
    /// QQ交換欄の表示文言内容
    /// </summary>
    public string qqNumTip = "";

    /// <summary>
    /// 予約URL
    /// </summary>
    public string urlAppointment = "";

    /// <summary>
    /// ニュースURL
    /// </summary>
    public string urlNews = "";


    /// <summary>
    /// Every key is optional: a missing one leaves that field as an empty string, so an empty JSON
    /// object yields an all-empty config.
    /// </summary>
    public static LoginRejectConfigInfo FromJsonData(JsonData json)
    {
        LoginRejectConfigInfo info = new LoginRejectConfigInfo();
        info.loginTip = GetKey(json, LOGINTIP);
        info.iconUrl = GetKey(json, ICONURL);
        info.qrCodeUrl = GetKey(json, QRCODEURL);
        info.qqNumTip = GetKey(json, QQNUMTIP);
        info.urlAppointment = GetKey(json, URLAPPOINTMENT);
        info.urlNews = GetKey(json, URLNEWS);

        return info;
    }

    /// <summary>
    /// key取得
    /// </summary>
    /// <param name="json">対象JSON</param>
    /// <param name="key">キー</param>
    /// <returns>存在するか</returns>
    public static bool ContainsKey(JsonData json, string key)
    {
        // The cast to IDictionary requires an object node; passing an array or scalar throws
        // rather than returning false.
        if (((IDictionary)json).Contains(key)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Key参照
    /// </summary>
    /// <param name="json">JSON</param>
    /// <param name="key">key</param>
    /// <returns>参照結果</returns>
    public static string GetKey(JsonData json, string key)
    {
        if (ContainsKey(json, key)) {
            // The string cast throws if the server sends a non-string value for one of these keys.
            return (string)json[key];
        }
        return "";
    }

    /// <summary>
    /// JsonData形式に変換
    /// </summary>
    /// <returns>変換したJsonデータ</returns>
    public JsonData toJsonData()
    {
        // All six keys are always written, even when empty, so a round trip through FromJsonData
        // keeps the same shape.
        JsonData jsonLoginRejectConfigInfo = new JsonData();
        jsonLoginRejectConfigInfo[LOGINTIP] = loginTip;
        jsonLoginRejectConfigInfo[ICONURL] = iconUrl;
        jsonLoginRejectConfigInfo[QRCODEURL] = qrCodeUrl;
        jsonLoginRejectConfigInfo[QQNUMTIP] = qqNumTip;
        jsonLoginRejectConfigInfo[URLAPPOINTMENT] = urlAppointment;
        jsonLoginRejectConfigInfo[URLNEWS] = urlNews;

        return jsonLoginRejectConfigInfo;
    }
}
