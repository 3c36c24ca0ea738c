/*
 * Gives backgrounds an animated motion by reparenting the background root under a motion object
 * chosen per background. Init creates one inactive instance for each bg id whose back sprite's
 * name is listed in _infos and records null for the rest, so every id from the table has an entry.
 * Change activates the id's instance and wraps _target in it, and Clear undoes that. Destroy
 * clears first, so _target is back under its own parent before the instances are destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Wizard
{
	/// <summary>
	/// シナリオ背景モーション
	/// </summary>
	public class ScenarioBackgroundMotion : MonoBehaviour
	{
		#region Field
		[System.Serializable]
		private class Info
		{
			public GameObject MotionPrefab; // 再生するモーションのプレハブ

			public string[] BgNames; // 再生対象となる背景名
		}

		// 背景素材名から再生すべき動きの対応情報
		[SerializeField]
		private Info[] _infos;

		[SerializeField]
		private Transform _target; // 背景ルートの親

		/// <summary>
		/// Keyed by bg id; Add throws on a repeated key, so a second Init needs Destroy in between.
		/// </summary>
		private Dictionary<string, Transform> _motions = new Dictionary<string, Transform>();

		private Transform _currentMotion;
		#endregion


		#region Method
		public void Init(Dictionary<string, ScenarioData.BgData> bgDataList)
		{
			this.CreateMotions(bgDataList);
		}

		public void Destroy()
		{
			this.Clear();
			this.DestroyMotions();
		}

		private void CreateMotions(Dictionary<string, ScenarioData.BgData> bgDataList)
		{
			foreach (var kvp in bgDataList)
			{
				var bg = kvp.Value.BackSprite;

				if (bg != null)
				{
					var prefab = this.FindMotionPrefab(bg.name);

					if (prefab != null)
					{
						var obj = NGUITools.AddChild(this.gameObject, prefab).transform;
						obj.gameObject.SetActive(false);
						this._motions.Add(kvp.Key, obj);
						continue;
					}
				}

				this._motions.Add(kvp.Key, null);
			}
		}

		private GameObject FindMotionPrefab(string bgName)
		{
			foreach (var info in this._infos)
			{
				// The first match wins when a name appears in several entries.
				if (info.BgNames.Contains(bgName))
				{
					return info.MotionPrefab;
				}
			}

			return null;
		}

		private void DestroyMotions()
		{
			foreach (var obj in this._motions.Values.Where(x => x != null))
			{
				Destroy(obj.gameObject);
			}

			this._motions.Clear();
		}

		public void Change(string bgId)
		{
			this.Clear();

			this._currentMotion = this._motions[bgId]; // モーションの再生

			if (this._currentMotion != null)
			{
				// The motion takes _target's place in the hierarchy and _target becomes its child
				// at zero offset, so the motion's movement carries the background.
				this._currentMotion.parent = this._target.parent;
				this._target.parent = this._currentMotion;
				this._target.localPosition = Vector3.zero;
				this._currentMotion.gameObject.SetActive(true);
			}
		}

		public void Clear()
		{
			if (this._currentMotion != null)
			{
				this._target.parent = this._currentMotion.parent;
				this._currentMotion.parent = this.transform;
				this._target.localPosition = Vector3.zero;
				this._currentMotion.gameObject.SetActive(false);
				this._currentMotion = null;
			}
		}
		#endregion
	}
}
