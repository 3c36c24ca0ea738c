/*
 * Tracks whether a profile page is active and sends each change to callbacks supplied by a
 * subclass. SetCallback stores the three delegates and at once calls the inactive one with false,
 * 0, 0. SetActive always calls the execute callback first.
 */
using UnityEngine;


namespace Wizard.UI.Profile {
	public class Page : MonoBehaviour {

		public delegate void DelegatePage(bool isAnimate, int beforeClassId, int afterClassId);

		private DelegatePage _onChangeActive = null;
		private DelegatePage _onChangeInactive = null;
		private DelegatePage _onExecuteSetActive = null;
		private bool _isActive = false;

		protected void SetCallback(DelegatePage onChangeActive, DelegatePage onChangeInactive, DelegatePage onExecuteSetActive) {
			_onChangeActive = onChangeActive;
			_onChangeInactive = onChangeInactive;
			_onExecuteSetActive = onExecuteSetActive;
			if (_onChangeInactive != null) {
				_onChangeInactive(false, 0, 0);
			}
		}

		public void SetActive(bool isActive, bool isAnimate, int beforeClassId, int afterClassId) {
			if (_onExecuteSetActive != null) {
				_onExecuteSetActive(isAnimate, beforeClassId, afterClassId);
			}
			// The active or inactive callback runs only when the state actually flips. Repeated
			// calls with the same value fire only the execute callback.
			if (_isActive != isActive) {
				_isActive = isActive;
				if (_isActive) {
					if (_onChangeActive != null) {
						_onChangeActive(isAnimate, beforeClassId, afterClassId);
					}
				} else {
					if (_onChangeInactive != null) {
						_onChangeInactive(isAnimate, beforeClassId, afterClassId);
					}
				}
			}
		}
	}
};
