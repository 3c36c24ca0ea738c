/*
 * Plays a notification animation on the MyPage scene and then destroys itself. Show waits in
 * half-second steps until no fade or web view dialog is active, then runs the animation. While the
 * animation plays, Update destroys the object if a web view dialog opens or the scene leaves
 * MyPage. Disabling the object also destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard {
	public class MyPageMaintenanceNotification : MonoBehaviour {
		[SerializeField]
		private NotificatonAnimation _notificationAnimationPrefab;

		private NotificatonAnimation _notificationAnimation;
		private bool _isShow;

		private const float WAIT_TIME = 0.5f;

		void Awake () {
			_notificationAnimation = NGUITools.AddChild(gameObject, _notificationAnimationPrefab.gameObject).GetComponent<NotificatonAnimation>();
			_isShow = false;
		}

		void Update () {
			if (_isShow) {
				if (UIManager.GetInstance().WebViewHelper.IsOpenWebViewDialog() || UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.MyPage) {
					Destroy(gameObject);
				}
			}
		}

		public IEnumerator Show (List<NotificatonAnimation.Param> paramList) {
			var waitCount = 0;
			// Because of the waitCount check, the loop always waits at least one WAIT_TIME, even
			// when nothing is fading or open.
			while (UIManager.GetInstance().isFading() || UIManager.GetInstance().WebViewHelper.IsOpenWebViewDialog() || waitCount <= 0) {
				yield return new WaitForSeconds(WAIT_TIME);
				waitCount++;
			}

			_isShow = true;
			yield return StartCoroutine(_notificationAnimation.Exec(paramList));
			_isShow = false;

			Destroy(this.gameObject);
		}

		private void OnDisable () {
			Destroy(gameObject);
		}

	}
}
