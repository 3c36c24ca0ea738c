/*
 * Builds a size-M dialog with an OK button that holds a scrolling picker of the given strings.
 * Create gets a dialog from UIManager, titles it when a title is given, instantiates the picker
 * prefab as its content and starts filling the scroll. Pressing OK reports the picker's current
 * index through the decide callback.
 */
using System;
using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Wizard
{
    public class DrumrollDialog : UIBase
    {
        [SerializeField]
        private UtilityDrumrollScroll _drumroll;

        public int CurrentIndex
        {
            get
            {
                return _drumroll.CurrentIndex;
            }
        }

        public static DialogBase Create(List<string> textList, int defaultIndex, Action<int> selectCallback, Action createCallback = null, Action<int> decideCallBack = null, string dialogTitle = "")
        {
            var dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            if (dialogTitle.IsNotNullOrEmpty())
            {
                dialog.SetTitleLabel(dialogTitle);
            }

            var drumroll = UnityEngine.Object.Instantiate<DrumrollDialog>(UIManager.GetInstance().DrumrollDialogPrefab);
            dialog.SetObj(drumroll.gameObject);
            drumroll.CreateDrumroll(textList, defaultIndex, selectCallback, createCallback);

            // The index is read when OK is pressed, so it reflects the last scroll position rather
            // than defaultIndex.
            dialog.onPushButton1 = () =>
            {
                decideCallBack.Call<int>(drumroll.CurrentIndex);
            };
            return dialog;
        }

        public void CreateDrumroll(List<string> textList, int defaultIndex, Action<int> selectCallback, Action createCallback = null)
        {
            // The scroll is filled by a coroutine running on this component, so filling and
            // createCallback may finish after Create has returned.
            StartCoroutine(_drumroll.CreateDrumrollScroll_Coroutine(textList, defaultIndex, selectCallback, createCallback));
        }
    }
}
