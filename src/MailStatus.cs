using Cute;

#if FINAL_ODIN
using Sirenix.OdinInspector;
#endif

public class MailStatus : UnityEngine.MonoBehaviour
{
    //メールの開封状態
    public enum MailStatsType
    {
        STATE_NOREAD = 0,//未開封
        STATE_READ,      //開封済み
        STATE_PROTECT,   //開封済み(贈迫中）
        STATE_DELETED,   //消去
    }

    /* メールの種類
     * ============
     * 1.プレゼント(P)
     * 2.フレンド申請
     * 3.メッセージ(M)
     * 4.リクエスト(R)
     * 5.プレゼント一括受取
     *
     */
    public enum MailType
    {
        NONE = 0,
        PRESENT,
        FRIEND,
        MESSAGE,
        REQUEST,
        PRESENTALL,
    }

    public MailStatsType MailStatusType
    {
        get;
        set;
    }

    public MailType MailFormatType
    {
        get;
        set;
    }

    public int MailID
    {
        get;
        set;
    }

    //制限解除用条件
    public int LimitType
    {
        get;
        set;
    }
}
