/*
 * Shows two independent timed overlays on a card: a text notice and a sound mark. Each Play method
 * restarts its own coroutine, which shows its root, waits the given seconds and hides it again.
 * AttachParent places the widget under a card beforehand.
 */
using System.Collections;
using UnityEngine;

namespace Zenvalor
{
	/// <summary>
	/// A short notice over a card: a line of text, or the mark that a voice is playing, shown for
	/// the time given.
	/// </summary>
	public class ZenvalorNoticeWidget : MonoBehaviour
	{
		[SerializeField]
		private GameObject _noticeRoot;
		[SerializeField]
		private UILabel _noticeLabel;
		[SerializeField]
		private GameObject _soundRoot;

		/// <summary>
		/// One coroutine per overlay, so the text and sound timers never cancel each other.
		/// </summary>
		private Coroutine _noticeCoroutine;
		private Coroutine _soundCoroutine;

		/// <summary>Puts the widget under parent, at the position given.</summary>
		public void AttachParent(Transform parent, Vector3 localPosition)
		{
			transform.parent = parent;
			transform.localPosition = localPosition;
			// Setting transform.parent keeps the world scale, so the local scale is reset to one
			// explicitly.
			transform.localScale = Vector3.one;
			if (parent != null)
			{
				gameObject.SetLayer(parent.gameObject.layer, true);
			}
		}

		public void PlayNotice(string text, float duration)
		{
			_noticeLabel.text = text;
			if (_noticeCoroutine != null)
			{
				// Stopping the earlier run stops it from hiding a newer notice too soon. A notice
				// shown at 0 s for 3 s, then another at 2 s for 3 s, stays until 5 s.
				StopCoroutine(_noticeCoroutine);
			}
			_noticeCoroutine = StartCoroutine(Show(_noticeRoot, duration));
		}

		public void PlaySound(float duration)
		{
			if (_soundCoroutine != null)
			{
				StopCoroutine(_soundCoroutine);
			}
			_soundCoroutine = StartCoroutine(Show(_soundRoot, duration));
		}

		private IEnumerator Show(GameObject target, float duration)
		{
			target.SetActive(true);
			// WaitForSeconds counts scaled time, so while Time.timeScale is 0 the overlay stays
			// visible.
			yield return new WaitForSeconds(duration);
			target.SetActive(false);
		}

		public static GameObject BuildPrefab()
		{
			GameObject root = new GameObject("Zenvalor_NoticeWidget");
			ZenvalorNoticeWidget widget = root.AddComponent<ZenvalorNoticeWidget>();
			widget._noticeRoot = PrefabBuilder.Child(root, "Notice");
			widget._noticeLabel = PrefabBuilder.Label(widget._noticeRoot, "NoticeLabel");
			widget._noticeRoot.SetActive(false);
			widget._soundRoot = PrefabBuilder.Child(root, "Sound");
			PrefabBuilder.Sprite(widget._soundRoot, "SoundIcon", 60, 60);
			widget._soundRoot.SetActive(false);
			return root;
		}
	}
}
