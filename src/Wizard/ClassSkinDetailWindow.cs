/*
 * Fills a skin purchase detail panel in one of two modes: a series of products or one product.
 * Each setter passes data to the shared product-detail component and toggles which name label and
 * the CV label are shown. Single mode also styles the name and icon from the leader skin's
 * parameters, and wires the voice button.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.SkinPurchase;
using static ClassCharaPrm;

namespace Wizard
{
    public class ClassSkinDetailWindow : MonoBehaviour
    {
        [SerializeField]
        private SkinProductDetail _skinProductDetail;

        [SerializeField]
        private UILabel _labelSingleProductName;
        [SerializeField]
        private UILabel _labelMultiProductName;
        [SerializeField]
        private UISprite _spriteClassColorIcon;
        [SerializeField]
        private UILabel _labelCV;
        [SerializeField]
        private UIButton _buttonVoice;

        /// <summary>
        /// Series mode hides the single-name and CV labels; it leaves the class icon and voice
        /// button as they were.
        /// </summary>
        public void SetMultiData(SkinSeriesPurchaseInfo seriesInfo)
        {
            _skinProductDetail.SetMultiProductDetail(seriesInfo);
            _labelSingleProductName.gameObject.SetActive(false);
            _labelMultiProductName.gameObject.SetActive(true);
            _labelCV.gameObject.SetActive(false);

            // シリーズ名表示
            _labelMultiProductName.text = seriesInfo.saleInfo.name;
        }

        public void SetSingleData(SkinProductInfo productInfo, List<string> loadedVoiceList)
        {
            _skinProductDetail.SetSingleProductDetail(productInfo, productInfo.description);
            _labelSingleProductName.gameObject.SetActive(true);
            _labelMultiProductName.gameObject.SetActive(false);
            _labelCV.gameObject.SetActive(true);

            // Looks up character parameters by the leader skin id; their ClassColorId and clan set
            // the name styling and icon below.
            var leaderFreeSkin = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(productInfo.leader_skin_id);

            _labelSingleProductName.text = productInfo.saleInfo.name;
            ClassCharaPrm.SetClassLabelSetting(_labelSingleProductName, leaderFreeSkin.ClassColorId);
            _spriteClassColorIcon.spriteName = GetIconSpriteName(leaderFreeSkin.clan);

            _labelCV.text = productInfo.cv_name;

            // Clearing first stops repeated calls on a reused window from stacking handlers that
            // would each play the voice.
            _buttonVoice.onClick.Clear();
            _buttonVoice.onClick.Add(new EventDelegate(() =>
            {
                // The emotion dictionary is keyed by the skin id as a string; with no entry, the
                // click does nothing.
                if (Wizard.Data.Master._emotionDic.ContainsKey(productInfo.leader_skin_id.ToString()))
                {
                    GameMgr.GetIns().GetSoundMgr().PlayVoice(ClassCharaPrm.EmotionType.LEADER_SELECT, productInfo.leader_skin_id, loadedVoiceList);
                }
            }));
        }
    }
}
