/// <summary>
/// ログインキュー
/// </summary>
public class LoginQueue : HeaderData {
    /// <summary>
    /// 順番通過
    /// 1:通過
    /// 0:未通過
    /// </summary>
    public int ret;

    /// <summary>
    /// 並び順
    /// </summary>
    public int pos;

    /// <summary>
    /// キュー番号
    /// </summary>
    public string seg_id; // ログインセグメント

    /// <summary>
    /// 同一端末であることの判別に使用するトークン
    /// </summary>
    public string token;

    /// <summary>
    /// リクエストまでの待ち時間。
    /// </summary>
    public int wait_time;
}
