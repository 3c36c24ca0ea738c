/*
 * Extends the image filtering selection so that clicking an item that cannot be selected opens a
 * small OK dialog whose content is a DegreeConditionDialog filled with that item's data.
 */
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// 位階による絞り込みボタン 
    /// </summary>
    public class FilteringDegreeSelection : FilteringImageSelection
    {
        [Header("Prefabs")]
        [SerializeField] private GameObject _degreeConditionDialogPrefab;

        private const int DIALOG_DEPTH = 100;

        protected override void OnClickNonSelectableItem(FilteringImageSelection.ItemData data)
        {
            // With no prefab, or no DegreeConditionDialog component on the copy, the click does
            // nothing.
            if (_degreeConditionDialogPrefab == null)
            {
                return;
            }

            // The content is first parented under this selection, then handed to the dialog
            // through SetObj below.
            var dialog = Instantiate(_degreeConditionDialogPrefab, transform).GetComponent<DegreeConditionDialog>();
            if (dialog == null)
            {
                return;
            }

            UIManager.GetInstance().AttachAtlas(dialog.gameObject, true);
            dialog.SetItemData(data);

            DialogBase dialogbase = UIManager.GetInstance().CreateDialogClose();

            dialogbase.SetSize(DialogBase.Size.S);
            dialogbase.SetTitleLabel(Data.SystemText.Get("Profile_0037"));
            dialogbase.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialogbase.SetPanelDepth(DIALOG_DEPTH);
            dialogbase.SetObj(dialog.gameObject);
            // Runs after SetObj so the newly attached content also takes on the dialog's layer.
            UIManager.GetInstance().SetLayerRecursive(dialogbase.transform, dialogbase.gameObject.layer);
        }
    }
}
