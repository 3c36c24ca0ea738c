using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// Shows notices one after another in a band: each fades in, stays, and fades out.
	/// </summary>
	public class NotificatonAnimation : MonoBehaviour
	{
		public class Param
		{
			public enum Type
			{
				Result,
				MaintenanceOnHome,
				MaintenanceOnResult,
				GatheringMatching,
			}

			public Type NotificationType { get; private set; }
			public string Message { get; private set; }

			public Param(Type type, string message)
			{
				NotificationType = type;
				Message = message;
			}
		}

		// フェードと表示の時間 (秒)
		private const float FADE_TIME = 0.3f;
		private const float SHOW_TIME = 2.0f;

		[SerializeField]
		private UIWidget _band;
		[SerializeField]
		private UILabel _label;

		/// <summary>
		/// Plays the notices in order; ends when the last has faded out.
		/// </summary>
		public IEnumerator Exec(List<Param> paramList)
		{
			foreach (Param param in paramList)
			{
				_label.text = param.Message;
				yield return Fade(0f, 1f);
				yield return new WaitForSeconds(SHOW_TIME);
				yield return Fade(1f, 0f);
			}
			_band.alpha = 0f;
		}

		private IEnumerator Fade(float from, float to)
		{
			float time = 0f;
			while (time < FADE_TIME)
			{
				_band.alpha = Mathf.Lerp(from, to, time / FADE_TIME);
				time += Time.deltaTime;
				yield return null;
			}
			_band.alpha = to;
		}

		/// <summary>
		/// The plainest prefab: the band with the label of the notice.
		/// </summary>
		public static GameObject BuildPrefab()
		{
			GameObject root = new GameObject("NotificatonAnimation");
			NotificatonAnimation animation = root.AddComponent<NotificatonAnimation>();
			UIWidget band = PrefabBuilder.Child<UIWidget>(root, "Band");
			band.alpha = 0f;
			PrefabBuilder.Set(animation, "_band", band);
			PrefabBuilder.Set(animation, "_label", PrefabBuilder.Label(band.gameObject, "Label"));
			return root;
		}
	}
}
