/*
 * Shows a lottery-application result as a medium dialog with an OK button. Create builds the
 * dialog and instantiates the content prefab that UIManager holds, then hands that content the
 * data. The content's Start later loads the banner texture and the message text from that data. By
 * default the dialog closes itself after five seconds.
 */
using UnityEngine;
using static Cute.Toolbox;

namespace Wizard.Lottery
{
    public class LotteryApplyDialog : MonoBehaviour
    {
        private const float DIALOG_AUTO_CLOSE_TIME = 5;

        [SerializeField] private UITexture _banner;
        [SerializeField] private UILabel _label;

        private LotteryApplyData _data;

        public static string GetLotteryTexturePath(LotteryApplyData data, bool isFetch)
        {
            return ResourcesManager.GetAssetTypePath(data.BannerFileName, Cute.ResourcesManager.AssetLoadPathType.Lottery, isFetch);
        }

        /// <summary>
        /// The content's _data is assigned right after Instantiate and before Unity calls Start,
        /// which reads it. Passing autoClose as false keeps the dialog open until the player closes
        /// it.
        /// </summary>
        public static DialogBase Create(LotteryApplyData data, bool autoClose = true)
        {
            var dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(data.DialogTitle);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

            if (autoClose)
            {
                dialog.AutoClose(DIALOG_AUTO_CLOSE_TIME);
            }

            var content = Instantiate(UIManager.GetInstance()._lotteryApplyPrefab) as GameObject;
            content.GetComponent<LotteryApplyDialog>()._data = data;

            dialog.SetObj(content);

            return dialog;
        }

        private void Start()
        {
            _banner.mainTexture = ResourcesManager.LoadObject<Texture>(GetLotteryTexturePath(_data, true), true, false);

            _label.text = _data.DialogMessage;
        }
    }
}
