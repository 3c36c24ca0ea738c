/*
 * Shows a refund warning before a payment continues, chosen by warning type. NONE calls onFinish
 * at once with no dialog. WARNING shows a two-button dialog where the first button calls onFinish
 * and the second button or closing without a choice goes to OnPaymentCancel. Any other type shows
 * a single OK dialog whose close also goes to OnPaymentCancel, so onFinish is not called on that
 * path or on any cancel path.
 */
using System;
using Cute;

namespace Wizard {
    public class RefundWarningDialog {

        #region 定数

        /// <summary>
        /// Applied to every dialog this class creates so it draws above panels with lower depth.
        /// </summary>
        private const int PANEL_DEPTH = 25;//最強のDialog

        #endregion

        #region 公開関数

        public static void Start(PaymentBase.RefundWarningType warningType,Action onFinish) {
            if (warningType == PaymentBase.RefundWarningType.NONE) {
                EventExtension.Call(onFinish);
                return;
            }

            SystemText st = Data.SystemText;

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetPanelDepth(PANEL_DEPTH);

            // ダイアログをデータのタイプによって変える とりあえずかりで２つに分けてます
            if (warningType == PaymentBase.RefundWarningType.WARNING) {
                // The first button continues the payment and the second cancels it.
                dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
                dialog.SetTitleLabel(st.Get("Shop_0215"));
                dialog.SetText(st.Get("Shop_0216"));

                dialog.SetButtonText(st.Get("Dia_BuyCrystal_004_Button"));
                dialog.onPushButton1 = delegate {
                    EventExtension.Call(onFinish);
                };

                dialog.onPushButton2 = delegate {
                    OnPaymentCancel();
                };

                dialog.onCloseWithoutSelect = delegate {
                    OnPaymentCancel();
                };

            } else {
                // Every type other than NONE and WARNING takes this single-button path.
                dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                dialog.SetTitleLabel(st.Get("Shop_0218"));
                dialog.SetText(st.Get("Shop_0217"));

                dialog.OnClose = delegate {
                    OnPaymentCancel();
                };               
            }

        }

        #endregion

        #region 非公開

        private static void OnPaymentCancel() {
        }
        #endregion

    }    

}
