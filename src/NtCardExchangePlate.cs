/*
 * Fills one scroll view plate of the exchange list with a card's name, owned count, cost text,
 * currency icon and exchange button state. It also takes one of the dialog's shared card objects
 * on loan and gives the previous one back to the dialog's root when a new one is set.
 */
using UnityEngine;

/// <summary>
/// トクテンカード交換のカード一覧のプレート
/// </summary>
public class NtCardExchangePlate : MonoBehaviour
{
    /// <summary>
    /// カード所持枚数フォーマットラベル　スポットカード所持数
    /// </summary>
    private const string SPOT_CARD_NUM_FORMAT = "[fcd24a]+{0}[-]";

    /// <summary>
    /// 表示するアイコン
    /// </summary>
    [SerializeField]
    private UITexture _icon = null;

    /// <summary>
    /// カードオブジェクトのルート
    /// </summary>
    [SerializeField]
    private GameObject _objCardRoot = null;

    /// <summary>
    /// カード名のラベル
    /// </summary>
    [SerializeField]
    private UILabel _labelCardName = null;

    /// <summary>
    /// カードの所持枚数のラベル
    /// </summary>
    [SerializeField]
    private UILabel _labelCardPossessionNum = null;

    /// <summary>
    /// 交換に必要なポイント数
    /// </summary>
    [SerializeField]
    private UILabel _labelCostCardPoint = null;

    /// <summary>
    /// 交換ボタン
    /// </summary>
    [SerializeField]
    private UIButton _btnExchangeCard = null;

    /// <summary>
    /// 交換済みテキスト
    /// </summary>
    [SerializeField]
    private UILabel _labelExchanged = null;

    /// <summary>
    /// 表示しているカードのオブジェクト
    /// </summary>
    private GameObject _cardObject = null;

    /// <summary>
    /// カードオブジェクトに設定するQuaternion
    /// </summary>
    private readonly Quaternion CARDOBJECT_ROTATION_QUATERNION = new Quaternion(0f, 0f, 0f, 0f);

    /// <summary>
    /// カード交換情報をプレートに設定する
    /// </summary>
    public void SetData(NtCardExchangeInfo cardInfo, int haveCardPoint, System.Action<NtCardExchangeInfo> onClickExchangButton, Texture icon, int seriesId)
    {
        // カード名
        var st = Wizard.Data.SystemText;
        // The name comes from the info object's display text, the same text the confirm dialog
        // uses.
        var cardName = cardInfo.GetExchangeCardText();
        _labelCardName.text = cardName;
        var dataMgr = GameMgr.GetIns().GetDataMgr();
        int collected = dataMgr.GetPossessionBaseCardNum(cardInfo.CardId);
        int spot = dataMgr.SpotCardData.GetSpotCardNum(cardInfo.CardId);
        // The spot count is added as a coloured "+n" only when it is above zero; otherwise that
        // slot is left empty.
        _labelCardPossessionNum.text = string.Format(st.Get("Shop_0159"), collected.ToString(), spot > 0 ? string.Format(SPOT_CARD_NUM_FORMAT, spot) : string.Empty);
        string currentValue;
        string addValue;
        Wizard.ShopCommonUtility.GetRewardNames(5, 0, cardInfo.ExchangePoint, out currentValue, out addValue, false);
        _labelCostCardPoint.text = st.Get("Nt_tokuten_card_kit_002", Wizard.Data.Master.CardSetNameMgr.Get(seriesId.ToString()).LongName);
        _icon.mainTexture = icon;

        // Exchanged cards show the exchanged label instead of the button and return before any
        // click handler is registered.
        if (cardInfo.IsExchanged)
        {
            // 交換済みの場合
            _btnExchangeCard.gameObject.SetActive(false);
            _labelExchanged.gameObject.SetActive(true);
            return;
        }

        // 交換ボタンを押したときのイベントの登録
        _btnExchangeCard.onClick.Clear();
        _btnExchangeCard.onClick.Add(new EventDelegate(() =>
        {
            onClickExchangButton(cardInfo);
        }));
        _btnExchangeCard.gameObject.SetActive(true);
        _labelExchanged.gameObject.SetActive(false);

        // ボタンの状態
        bool isGrayButton = haveCardPoint < cardInfo.ExchangePoint;
        UIManager.SetObjectToGrey(_btnExchangeCard.gameObject, isGrayButton, true);
    }

    /// <summary>
    /// カードオブジェクトを表示する
    /// </summary>
    /// <param name="cardObject"></param>
    /// <param name="evacuationParent">移動前の親オブジェクト</param>
    public void SetCardObject(GameObject cardObject, GameObject evacuationParent)
    {
        // The card object shown before goes back, hidden, under the given parent, so other plates
        // can still take it.
        if (_cardObject != null)
        {
            _cardObject.SetActive(false);
            _cardObject.transform.parent = evacuationParent.transform;
        }

        cardObject.transform.parent = _objCardRoot.transform;
        // The card is centred on the plate's card root and shown after being moved there.
        cardObject.transform.localPosition = Vector3.zero;
        cardObject.transform.rotation = CARDOBJECT_ROTATION_QUATERNION;
        cardObject.SetActive(true);
        _cardObject = cardObject;
    }
}
