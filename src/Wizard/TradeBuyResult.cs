/*
 * Shows the result of a paid-crystal exchange by setting a fixed icon layout and writing localized
 * texts and counts into labels. SetTradeBuyResult derives the count before the exchange and the
 * description text from its three numbers, then passes them to SetLabelText, which only assigns
 * text. It has the same logic and text keys as GachaCrystalBuyResult.SetGachaCrystalBuyResult.
 */
using UnityEngine;

namespace Wizard
{
    public class TradeBuyResult : MonoBehaviour
    {
        [SerializeField] private UISprite m_SpriteConfirmCrystal;
        [SerializeField] private UISprite m_SpriteHaveCrystal;
        [SerializeField] private UISprite m_SpriteConfirmRupy;
        [SerializeField] private UISprite m_SpriteHaveRupy;
        [SerializeField] private UITexture m_TextureConfirmTicket;
        [SerializeField] private UITexture m_TextureHaveTicket;
        [SerializeField] private UISprite m_SpriteConfirmGachaCrystal;
        [SerializeField] private UISprite m_SpriteHaveGachaCrystal;
        [SerializeField] private UILabel m_LabelBuyItemName;
        [SerializeField] private UILabel m_LabelBuyDescription;
        [SerializeField] private UILabel m_LabelUseItemName;
        [SerializeField] private UILabel m_labelWarning;
        [SerializeField] private UILabel m_LabelBeforeItemCnt;
        [SerializeField] private UILabel m_LabelAfterItemCnt;
        [SerializeField] private UILabel m_LabelAfterItemUnit;

        [SerializeField] private GameObject _confirmObj;
        [SerializeField] private GameObject _haveObj;

        const float WARNING_TEXT_OBJ_Y = -40f;

        /// <summary>
        /// 有償カガリビ交換で有効な設定
        /// </summary> 
        public void SetTradeBuyResult(int buyNum, int costNum, int haveNum)
        {
            // 有償カガリビ
            m_SpriteConfirmCrystal.gameObject.SetActive(false);
            // Only this held-crystal sprite and the confirm-side roulette-coin sprite end up
            // active, whatever the arguments are.
            m_SpriteHaveCrystal.gameObject.SetActive(true);

            // ルピー
            m_SpriteConfirmRupy.gameObject.SetActive(false);
            m_SpriteHaveRupy.gameObject.SetActive(false);

            // フレンドチケット
            m_TextureConfirmTicket.gameObject.SetActive(false);
            m_TextureHaveTicket.gameObject.SetActive(false);

            // ルーレットコイン
            m_SpriteConfirmGachaCrystal.gameObject.SetActive(true);
            m_SpriteHaveGachaCrystal.gameObject.SetActive(false);

            // テキスト出力のための値
            int haveItemCnt = haveNum + costNum;
            string unit = Data.SystemText.Get("Common_0116");
            string useItemName = Data.SystemText.Get("Nt_Common_001");
            // buyNum and the item name fill the two placeholders of the Nt_Shop_005 text.
            string purchaseText = Data.SystemText.Get("Nt_Shop_005", new string[] { buyNum.ToString(), useItemName });

            // The call is positional and does not follow the parameter names: the Shop_0064 text
            // lands in itemName, and haveNum lands in afterItemNum.
            SetLabelText(
                Data.SystemText.Get("Shop_0064"),
                useItemName,
                haveNum,
                unit,
                purchaseText,
                haveItemCnt
                );
        }

        /// <summary>
        /// Sets six labels and does nothing else. The warning label and the two container objects
        /// are not changed here.
        /// </summary>
        void SetLabelText(string itemName, string useItemNumText, int afterItemNum, string unit, string purchaseText, int haveItemCnt)
        {
            m_LabelBuyItemName.text = useItemNumText;
            m_LabelBuyDescription.text = purchaseText;
            m_LabelUseItemName.text = itemName;
            m_LabelBeforeItemCnt.text = haveItemCnt.ToString();
            m_LabelAfterItemCnt.text = afterItemNum.ToString();
            m_LabelAfterItemUnit.text = unit;
        }
    }
}
