/*
 * Builds notice and confirmation dialogs about loot-box rules. Both builders give their dialog one
 * shared panel depth. The regulation dialog picks its title and body keys by loot-box type. The
 * purchase dialog wires the caller's pay and cancel actions to its two buttons and appends notes
 * for whichever regulations PlayerStaticData reports as active.
 */
using UnityEngine;
using Cute;

namespace Wizard
{
    public static class LootBoxDialogUtility
    {
        /// <summary>
        /// Panel depth shared by every dialog built here.
        /// </summary>
        private const int LOOT_BOX_DIALOG_DEPTH = 3000;

        public static void CreateLootBoxRegulationDialog(PlayerStaticData.LootBoxType type)
        {
            string title;
            string body;

            switch (type)
            {
                case PlayerStaticData.LootBoxType.GACHA:
                    title = "Dia_LootBox_002_Title";
                    body = "Dia_LootBox_002_Body";
                    break;
                case PlayerStaticData.LootBoxType.TWOPICK:
                    title = "Dia_LootBox_003_Title";
                    body = "Dia_LootBox_003_Body";
                    break;
                case PlayerStaticData.LootBoxType.SEALED:
                    title = "Dia_LootBox_Sealed_Title";
                    body  = "Dia_LootBox_Sealed_Body";
                    break;
                case PlayerStaticData.LootBoxType.COLOSSEUM:
                    title = "Dia_LootBox_004_Title";
                    body  = "Dia_LootBox_004_Body";
                    break;
                case PlayerStaticData.LootBoxType.SPECIAL_CRYSTAL:
                    title = "Dia_LootBox_005_Title";
                    body  = "Dia_LootBox_005_Body";
                    break;
                // Types without a case return before any dialog is created, so nothing is shown.
                default:
                    return;
            }

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.S);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetPanelDepth(LOOT_BOX_DIALOG_DEPTH);
            // The keys chosen above are resolved to localized text only here.
            dialog.SetTitleLabel(Data.SystemText.Get(title));
            dialog.SetText(Data.SystemText.Get(body), false);
        }

        public static void CreatePurchaseNotificationLootBoxDialog(string titleLabel, string itemText, System.Action onClickPayment, System.Action onClickCancel)
        {
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(titleLabel);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            // Only the first button's label is set here.
            dialog.SetButtonText(Data.SystemText.Get("Dia_BuyCrystal_004_Button"), null, null, null);
            dialog.SetPanelDepth(LOOT_BOX_DIALOG_DEPTH);
            // Button one runs the payment action and button two the cancel action.
            dialog.onPushButton1 = onClickPayment;
            dialog.onPushButton2 = onClickCancel;

            // The item text is inserted into the base confirmation message.
            string message = Data.SystemText.Get("Dia_LootBox_001",new string[] { itemText } );
            // ルートボックス規制対象であれば、テキストを変更
            if (PlayerStaticData.IsLootBoxRegulation(PlayerStaticData.LootBoxType.GACHA))
            {
                message = message + "\n" + Data.SystemText.Get("Dia_LootBox_Item_001");
            }
            // Any of these three regulations appends the same single note. Both notes can appear,
            // each on its own line after the base message.
            if (PlayerStaticData.IsLootBoxRegulation(PlayerStaticData.LootBoxType.TWOPICK)
                || PlayerStaticData.IsLootBoxRegulation(PlayerStaticData.LootBoxType.SEALED)
                || PlayerStaticData.IsLootBoxRegulation(PlayerStaticData.LootBoxType.COLOSSEUM)
            )
            {
                message = message + "\n" + Data.SystemText.Get("Dia_LootBox_Item_002");
            }

            dialog.SetText(message, false);
        }

    }
}
