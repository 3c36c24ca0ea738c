/*
 * Wraps the NGUI widgets of a gacha purchase button: its layout root, the button, a cost label, a
 * held-item label and a purchased display. `SetPurchasedMode` shows the purchased display and
 * hides the button, or the reverse, in one call. The cost, held-item, purchased-root and
 * purchased-label setters return early when their widget is not assigned, so a layout may omit
 * them. Click handling is replaced rather than added to on each call.
 */
using Cute;
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// ガチャ購入ボタンレイアウト
    /// </summary>
    public class GachaLayoutPurchaseButton : MonoBehaviour
    {
        [SerializeField] public GameObject _layoutRoot; //!< レイアウトルート
        [SerializeField] public UIButton _purchaseButton; //!< 購入ボタン
        [SerializeField] public UILabel _buyCostLabel; //!< 購入料金ラベル
        [SerializeField] public UILabel _haveItemLabel; //!< 所持アイテム数ラベル
        /// <summary>
        /// Shown or hidden as a group by `SetPurchasedVisible`.
        /// </summary>
        [SerializeField] public GameObject _purchasedRoot; //!< 料金表示とかが入るやつ
        /// <summary>
        /// Set through a text ID, not raw text.
        /// </summary>
        [SerializeField] private UILabel _purchasedLabel; //!< 購入済みラベル

        /// <summary>
        /// Moves the whole layout by reading and writing the root's local position.
        /// </summary>
        public Vector3 LayoutLocalPosition
        {
            get { return _layoutRoot.transform.localPosition; }
            set { _layoutRoot.transform.localPosition = value; }
        }

        /// <summary>
        /// Exposes the button's Transform so other code can position things relative to it.
        /// </summary>
        public Transform PurchaseButtonTransform => _purchaseButton.transform;

        /// <summary>
        /// レイアウトを表示するかどうか
        /// </summary>
        /// <param name="isActive">表示するか</param>
        public void SetActiveLayout(bool isActive)
        {
            _layoutRoot.SetActive(isActive);
        }

        /// <summary>
        /// ガチャボタンを表示するかどうか
        /// </summary>
        /// <param name="isActive">表示するか</param>
        public void SetActivePurchaseButton(bool isActive)
        {
            _purchaseButton.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// 購入済み表示モード設定
        /// </summary>
        public void SetPurchasedMode(bool isPurchased)
        { 
            // ガチャ済み購入済み表示と消費アイテム数
            SetPurchasedVisible(isPurchased);

            // ガチャボタン画像切り替え
            SetActivePurchaseButton(!isPurchased);
        }

        /// <summary>
        /// ガチャボタン押下処理
        /// </summary>
        /// <param name="onClick">押下したときのコールバック</param>
        public void SetOnClickPurchaseButton(System.Action onClick)
        {
            // Clearing first means that repeated calls leave exactly one handler instead of
            // stacking callbacks.
            _purchaseButton.onClick.Clear();
            // The action is captured in a closure and invoked through `Call` when NGUI fires the
            // button's click.
            _purchaseButton.onClick.Add(new EventDelegate(() => onClick.Call()));
        }

        /// <summary>
        /// ガチャボタン入力可否
        /// </summary>
        public void SetToGrayPurchaseButton(bool isDisable)
        {
            // Passing true greys the button object out, and false restores it.
            UIManager.SetObjectToGrey(_purchaseButton.gameObject, isDisable);
        }

        /// <summary>
        /// 消費アイテム数表示
        /// </summary>
        /// <param name="cost">消費数</param>
		/// <param name="staticTextId">消費数テキスト</param>
        public void SetBuyCostLabel(int cost, string staticTextId = null)
        {
            if(_buyCostLabel == null)
            {
                return;
            }
            // The number is turned into text first, so with no text ID the label shows only the
            // digits.
            var text = cost.ToString();
            if(!string.IsNullOrEmpty(staticTextId))
            {
                // With a text ID, the cost string is passed as an argument to that system text
                // entry, and the returned text replaces the digits.
                text = Data.SystemText.Get(staticTextId, text);
            }

            _buyCostLabel.text = text;
        }

        /// <summary>
        /// アイテムラベル右下数値
        /// </summary>
        /// <param name="itemNum">表示数</param>
        public void SetHaveItemLabel(int itemNum)
        { 
            if(_haveItemLabel == null)
            {
                return;
            }

            _haveItemLabel.text = itemNum.ToString();
        }

        /// <summary>
        /// 料金表示まとめ
        /// </summary>
        /// <param name="visible">表示するか</param>
        public void SetPurchasedVisible(bool visible)
        {
            if(_purchasedRoot == null)
            {
                return;
            }

            _purchasedRoot.SetActive(visible);
        }
        
        /// <summary>
        /// Tints only the held-item count label.
        /// </summary>
        public void SetHaveItemLabelColor(Color color)
        {
            _haveItemLabel.color = color;
        }
        
        public void SetPurchasedLabel(string textId)
        {
            if (_purchasedLabel == null)
            {
                return;
            }
            
            // The label shows the system text looked up by `textId`.
            _purchasedLabel.text = Data.SystemText.Get(textId);
        }
    }
}
