/*
 * Fills in the exchange-result panel: it switches a fixed set of currency icons on or off and
 * writes localized texts and before/after counts into labels. SetGachaCrystalBuyResult works out
 * the texts and the pre-exchange count from its three numbers, then hands everything to
 * SetLabelText, which only assigns label text. The icon choice does not depend on the arguments,
 * so every call shows the same icon layout.
 */
using UnityEngine;

namespace Wizard
{
    public class GachaCrystalBuyResult : MonoBehaviour
    {
        [SerializeField] private UISprite m_SpriteConfirmClystal;
        [SerializeField] private UISprite m_SpriteHaveClystal;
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
        /// ルーレットコインの交換で有効な設定
        /// </summary> 
        public void SetGachaCrystalBuyResult(int buyGachaCrystalNum, int costCrystalNum, int haveCrystalNum)
        {
            // 有償カガリビ
            m_SpriteConfirmClystal.gameObject.SetActive(false);
            // Of the eight icon objects, only this held-crystal sprite and the confirm-side
            // roulette-coin sprite below end up active; all the others are hidden.
            m_SpriteHaveClystal.gameObject.SetActive(true);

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
            int haveItemCnt = haveCrystalNum + costCrystalNum;
            string unit = Data.SystemText.Get("Common_0116");
            string useItemName = Data.SystemText.Get("Nt_Common_001");
            // The bought count and the item name are passed as the two format arguments of the
            // Nt_Shop_005 text.
            string purchaseText = Data.SystemText.Get("Nt_Shop_005", new string[] { buyGachaCrystalNum.ToString(), useItemName });

            // Arguments are positional and do not match the parameter names: the Shop_0064 text
            // goes in as itemName, useItemName as useItemNumText, and haveCrystalNum as
            // afterItemNum.
            SetLabelText(
                Data.SystemText.Get("Shop_0064"),
                useItemName,
                haveCrystalNum,
                unit,
                purchaseText,
                haveItemCnt
                );
        }

        /// <summary>
        /// Assigns text to six labels and nothing else. It changes no icon state and leaves
        /// m_labelWarning, _confirmObj and _haveObj as they are.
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
