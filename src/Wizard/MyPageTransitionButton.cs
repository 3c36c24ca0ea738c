/*
 * Base for transition buttons that attach their own click listener in Awake, play a configurable
 * sound effect on click and then call the subclass's ButtonClickCallback. Each time the object is
 * enabled it checks whether any configured maintenance type is in the current maintenance code
 * list and shows or hides a maintenance plate over the button to match.
 */
using UnityEngine;

namespace Wizard {
    public abstract class MyPageTransitionButton : MonoBehaviour {
        [SerializeField] private UIButton _button;
        [SerializeField] private NetworkDefine.MAINTENANCE_TYPE[] _maintenanceTypeList;
        [SerializeField] private Se.TYPE _buttonClickSe = Se.TYPE.SYS_BTN_DECIDE_TRANS;
        [SerializeField] private int _maintenancePlateDepth = 10;

        private CardPanelMaintenancePlate _maintenancePlate;

        protected abstract void ButtonClickCallback();

        protected virtual void Awake()
        {
            // Assigning onClick replaces whatever listener was already on the button's object
            // instead of adding another one.
            UIEventListener.Get(_button.gameObject).onClick = OnClickButton;
        }

        protected virtual void OnEnable()
        {
            this.CheckMaintenance();
        }

        private void CheckMaintenance() {
            bool isMaintenance = false;
            // An empty or unmatched list leaves isMaintenance false, so the plate is asked to be
            // hidden.
            for (var i = 0; i < this._maintenanceTypeList.Length; i++) {
                if (Data.MaintenanceCodeList.Contains(this._maintenanceTypeList[i])) {
                    isMaintenance = true;
                    break;
                }
            }

            // The returned plate is stored and handed back on the next enable, so
            // SetMaintenanceVisible always receives what it returned last time.
            this._maintenancePlate = MyPageItem.SetMaintenanceVisible(isMaintenance, this._button, this._maintenancePlate, this._maintenancePlateDepth);
        }

        private void OnClickButton(GameObject clickedObject)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(_buttonClickSe);
            ButtonClickCallback();
            return;
        }

    }
}
