//このコンポーネントは、プレイヤーの持ちデッキオブジェクトにつけ、
//そのデッキインデックスをインスタンス管理しておくために使います。
public class DeckIndex : UnityEngine.MonoBehaviour
{
    //セットされているデッキIDを取得します。
    public int DeckId
    {
        // Reads 0 until set; any int is kept as given.
        get;
        set;
    }
}
