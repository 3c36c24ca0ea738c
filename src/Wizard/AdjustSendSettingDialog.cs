using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard
{
    public class AdjustSendSettingDialog : MonoBehaviour
    {
        [SerializeField]
        private UIToggle _toggle;

        public Action<bool> OnChange;

        /// <summary>
        /// UIToggle fires onChange once when the toggle is first set up. That first call is
        /// swallowed so no sound or callback fires just from opening the dialog.
        /// </summary>
        private bool _firstToggleCall = true;

        public static AdjustSendSettingDialog Create(GameObject prefab)
        {
            DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
            SystemText systemText = Data.SystemText;
            dialogBase.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialogBase.SetTitleLabel(systemText.Get("MyPage_0072"));
            dialogBase.SetText(systemText.Get("MyPage_0073"), false);
            dialogBase.SetSize(DialogBase.Size.M);
            AdjustSendSettingDialog dialog = UnityEngine.Object.Instantiate(prefab).GetComponent<AdjustSendSettingDialog>();
            dialogBase.SetObj(dialog.gameObject);
            return dialog;
        }

        private void Start()
        {
            // The toggle starts from the saved config. Storing the change is left to the OnChange
            // subscriber.
            _toggle.value = Data.Load.data._userConfig.ArrowAdjustSend;
            _toggle.onChange.Add(new EventDelegate(delegate
            {
                OnChangeToggle();
            }));
        }

        private void OnChangeToggle()
        {
            if (!_firstToggleCall)
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe((!_toggle.value) ? Se.TYPE.SYS_BTN_BACK_BATTLE_FIELD : Se.TYPE.SYS_BTN_DECIDE_BATTLE_FIELD);
                Cute.EventExtension.Call(OnChange, _toggle.value);
            }
            _firstToggleCall = false;
        }
    }
}
