/*
 * Opens the crystal purchase UI, gated by the recharge open flag, which shows a warning instead
 * when it is off. CreateBuyCrystal picks the path: the special crystal dialog when special
 * crystals are enabled and the request is not birthday-only, otherwise InstantiateCrystalDialog.
 * That method initializes payment and waits for the product list, opening the item list dialog on
 * success or PaymentListErrorDialog on failure. OpenItemList hosts a BuyCrystal prefab in a dialog
 * and wires its buttons to the CreateItemList component. IsCrystalDialogExe is set while that
 * dialog is open.
 */
using System;
using UnityEngine;

public class BuyCrystal : MonoBehaviour
{
    /// <summary>
    /// Checks run in order: the recharge flag first (no sound plays when it is off), then the
    /// optional decide sound, then the choice of dialog.
    /// </summary>
    public static void CreateBuyCrystal(bool isPlaySe = true, string scrollToProductId = null, bool onlyInputBirthday = false, Action onCancel = null, Action onFinish = null, bool isSpecialCrystal = false)
    {
        if (!Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.RECHARGE_FLAG))
        {
            UIManager.GetInstance().CreateFunctionOpenWarning("Nt_Common_003");
            return;
        }

        if (isPlaySe)
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        // A birthday-only request skips the special dialog even when special crystals are enabled,
        // so it always reaches the standard item list.
        if (!onlyInputBirthday && Wizard.Data.Load.data._userCrystalCount.EnableSpecialCrystal)
        {
            SpecialCrystalDialog.Create(UIManager.GetInstance().LegendCrystalBuyDialogPrefab, scrollToProductId, onCancel, onFinish);
            return;
        }

        InstantiateCrystalDialog(scrollToProductId, onlyInputBirthday, onCancel, onFinish, isSpecialCrystal);
    }

    /// <summary>
    /// Nothing opens here directly; the list appears only when ProductListSucceeded fires, and the
    /// call's arguments are captured by the lambda until then.
    /// </summary>
    public static void InstantiateCrystalDialog(string scrollToProductId = null, bool onlyInputBirthday = false, Action onCancel = null, Action onFinish = null, bool isSpecialCrystal = false)
    {
        PaymentPC payment = PaymentPC.GetInstance();
        payment.initialize();
        payment.ProductListFailed += PaymentListErrorDialog;
        payment.ProductListSucceeded += () =>
        {
            OpenItemList(scrollToProductId, onlyInputBirthday, onCancel, onFinish, isSpecialCrystal);
        };
    }

    private static void CheckVideoHostingRunningAndOpenItemList(string scrollToProductid, bool onlyInputBirthday = false, Action onCancel = null, Action onFinish = null, bool isSpecialCrystal = false)
    {
        if (SingletonMonoBehaviour<VideoHostingManager>.instance.IsRecording() || SingletonMonoBehaviour<VideoHostingManager>.instance.IsPublising())
        {
            VideoHostingUtil.CreateDialogPrivacyBuyCrystalEnter(() =>
            {
                OpenItemList(scrollToProductid, onlyInputBirthday, onCancel, onFinish, isSpecialCrystal);
            });
            return;
        }

        OpenItemList(scrollToProductid, onlyInputBirthday, onCancel, onFinish, isSpecialCrystal);
    }

    private static void OpenItemList(string scrollToProductId, bool onlyInputBirthday = false, Action onCancel = null, Action onFinish = null, bool isSpecialCrystal = false)
    {
        BuyCrystal buyCrystal = Instantiate<BuyCrystal>(UIManager.GetInstance().BuyCrystalPrefab);
        // Set here and cleared in OnClose, so the flag covers exactly the span the dialog is open.
        UIManager.GetInstance().IsCrystalDialogExe = true;

        DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
        dialog.SetSize(DialogBase.Size.M);
        dialog.SetTitleLabel(Wizard.Data.SystemText.Get("Shop_0003"));
        dialog.SetObj(buyCrystal.gameObject);
        dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
        // Button 1 does not close the window on its own; in birthday-only mode closing happens
        // through OnFinishUpdateBirthday instead.
        dialog.isNotCloseWindowButton1 = true;
        dialog.SetButtonText(Wizard.Data.SystemText.Get("Dia_BuyCrystal_001_Button"), null, null, null);
        dialog.OnClose = () =>
        {
            // Finalize is skipped only when both isSpecialCrystal and onlyInputBirthday are true;
            // for example true and false still finalizes.
            if (!isSpecialCrystal || !onlyInputBirthday)
                PaymentImpl.GetInstance().finalize();

            if (VideoHostingUtil.IsAutoPauseRecording() || VideoHostingUtil.IsAutoPausePublishing())
                VideoHostingUtil.CreateDialogPrivacyBuyCrystalExit();

            UIManager.GetInstance().IsCrystalDialogExe = false;
        };

        UIManager.GetInstance().closeInSceneLoading(true);

        Wizard.CreateItemList itemList = buyCrystal.gameObject.GetComponent<Wizard.CreateItemList>();
        itemList.ParentDialogBase = dialog;
        itemList.ScrollToProductId = scrollToProductId;
        itemList.IsOnlyInputBirthday = onlyInputBirthday;
        // onFinish runs on every finished birthday update, but the dialog closes itself only in
        // birthday-only mode; otherwise it stays open for purchasing.
        itemList.OnFinishUpdateBirthday = () =>
        {
            Cute.EventExtension.Call(onFinish);
            if (onlyInputBirthday)
                dialog.Close();
        };

        dialog.onPushButton1 = () =>
        {
            itemList.BirthUpdateButtonClickCallBack();
        };
        dialog.onPushButton2 = () =>
        {
            itemList.BirthCancelButtonClickCallBack();
        };
        // onCancel fires only when the dialog closes without a button selection, not on the cancel
        // button, which goes to the item list.
        dialog.onCloseWithoutSelect = () =>
        {
            Cute.EventExtension.Call(onCancel);
        };
    }

    public static void PaymentListErrorDialog()
    {
        // While a battle manager instance exists, the failure is silent and no dialog is shown.
        if (BattleManagerBase.GetIns() != null)
            return;

        DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
        dialog.SetTitleLabel(Wizard.Data.SystemText.Get("Shop_0094"));
        dialog.SetSize(DialogBase.Size.M);
        dialog.SetText(Wizard.Data.SystemText.Get("Shop_0093"), false);
        dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        dialog.SetPanelDepth(100);
    }

    public void OnClickCredit()
    {
        UIManager.GetInstance().CreateCystalBuy(true, null);
    }

    /// <summary>
    /// Same recharge-flag gate as CreateBuyCrystal, but with no sound and no special-crystal or
    /// birthday check before opening the special dialog.
    /// </summary>
    public static void CreateLegendCrystalDialog(string scrollToProductId, Action onCancel = null, Action onFinish = null)
    {
        if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.RECHARGE_FLAG))
        {
            SpecialCrystalDialog.Create(UIManager.GetInstance().LegendCrystalBuyDialogPrefab, scrollToProductId, onCancel, onFinish);
            return;
        }

        UIManager.GetInstance().CreateFunctionOpenWarning("Nt_Common_003");
    }
}
