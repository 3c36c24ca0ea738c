/*
 * Fills the gacha screen's fixed labels with localized system texts once, in Unity's Start,
 * looking each text up by key in Data.SystemText. It keeps no state beyond the serialized label
 * references, and Start runs once per component, so the texts are not refreshed later.
 */
using UnityEngine;

namespace Wizard
{
    public class GachaUIStaticTexts : MonoBehaviour
    {
        [SerializeField]
        private UILabel m_LabelTicketBuy;           // プレミアムチケット在庫
        [SerializeField]
        private UILabel m_LabelRupyBuy;             // 所持ルピー
        [SerializeField]
        private UILabel m_LabelCrystalBuy;          // 所持万能石
        [SerializeField]
        private UILabel m_LabelGachaRateBtn;        // 排出確率ボタン
        [SerializeField]
        private UILabel m_LabelDailyBtn;            // デイリーガチャボタン
        [SerializeField]
        private UILabel m_LabelDailyBtnCost;        // デイリーガチャボタン　万能石個数
        [SerializeField]
        private UILabel m_LabelAutoBtn;             // 自動ボタン
        [SerializeField]
        private UILabel m_LabelOkBtn;               // OKボタン
        [SerializeField]
        private UILabel m_LabelSkipBtn;             // スキップボタン
        [SerializeField]
        private UILabel m_LabelHeadTitleTicket;     // チケットタイトル
        [SerializeField]
        private UILabel m_LabelHeadTitleRupy;       // ルピータイトル
        [SerializeField]
        private UILabel m_LabelHeadTitleCrystal;    // 万能石タイトル
        [SerializeField]
        private UILabel m_LabelHeadHaveTicket;      // プレミアムチケット所持
        [SerializeField]
        private UILabel m_LabelHeadHaveRupy;        // ルピー所持
        [SerializeField]
        private UILabel m_LabelHeadHaveCrystal;     // 万能石所持
        [SerializeField]
        private UILabel m_LabelSharePackBtn;        // シェアボタン
        
        private void Start()
        {
            SystemText sysText = Data.SystemText;

            m_LabelGachaRateBtn.text = sysText.Get("Nt_Shop_027");
            m_LabelDailyBtn.text = sysText.Get("Nt_Shop_056");
            // Uses the same key as the CRYSTAL_MULTI cost name on the buy-count popup's purchase
            // button.
            m_LabelDailyBtnCost.text = sysText.Get("Nt_Shop_012");
            m_LabelAutoBtn.text = sysText.Get("Shop_0024");
            m_LabelOkBtn.text = sysText.Get("Common_0004");
            m_LabelSkipBtn.text = sysText.Get("Scenario_0003");

            // One text is fetched once and reused for all three buy labels.
            string textNum = sysText.Get("Shop_0095");
            m_LabelTicketBuy.text = textNum;
            m_LabelRupyBuy.text = textNum;
            m_LabelCrystalBuy.text = textNum;

            m_LabelHeadTitleTicket.text = sysText.Get("Common_0207");
            m_LabelHeadTitleRupy.text = sysText.Get("Common_0115");
            m_LabelHeadTitleCrystal.text = sysText.Get("Nt_Common_001");

            // All three held-count headers use one key, so they show the same text.
            m_LabelHeadHaveTicket.text = sysText.Get("Nt_Shop_055");
            m_LabelHeadHaveRupy.text = sysText.Get("Nt_Shop_055");
            m_LabelHeadHaveCrystal.text = sysText.Get("Nt_Shop_055");
            m_LabelSharePackBtn.text = sysText.Get("NtShare_001");
        }
    }
}
