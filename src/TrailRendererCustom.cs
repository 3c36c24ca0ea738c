/*
 * Draws a fading trail through an added LineRenderer. Each frame the current position enters a
 * four-entry history. When the object moved between the two previous frames, cubic Bezier points
 * spanning that step are put at the front of posList, each with a lifetime of time seconds.
 * Expired points are cut from the back, and DrawLine copies posList into the renderer.
 */
using UnityEngine;
using UnityEngine.Rendering;

using System.Collections;
using System.Collections.Generic;

public class TrailRendererCustom : MonoBehaviour
{
	public Material[] materials = new Material[1];
	public float time = 5.0f;
	public float startWidth = 1;
	public float endWidth = 1;
	public Color startColor = Color.white;
	public Color endColor = Color.white;

	LineRenderer lineObj;
	IList<Vector3> posList;
	IList<float> timeList;


	IList<Vector3> posPrevList;
	float maxDist;
	bool isActive;

	void Start (){
		lineObj = gameObject.AddComponent<LineRenderer> ();
		lineObj.startWidth = startWidth;
		lineObj.endWidth = endWidth;
		lineObj.startColor = startColor;
		lineObj.endColor = endColor;
		lineObj.materials = materials;
		lineObj.shadowCastingMode = ShadowCastingMode.Off;
		lineObj.receiveShadows = false;
		lineObj.lightProbeUsage = LightProbeUsage.Off;
		posList = new List<Vector3> ();
		timeList = new List<float> ();

		// History, newest at index 0, always four entries because Update inserts one and removes
		// one.
		posPrevList = new List<Vector3> () {
			Vector3.zero,
			Vector3.zero,
			Vector3.zero,
			Vector3.zero
		};

		maxDist = 0.0f;
		isActive = false;
	}

	void Update () {


		posPrevList.Insert (0, this.transform.position);

		posPrevList.RemoveAt (posPrevList.Count - 1);

		//速度計算
		maxDist = Mathf.Max (maxDist, Vector3.Distance (posPrevList [0], posPrevList [1]));


		//停止してたら非アクティブにする
		if (posPrevList [1] == posPrevList [2] && posPrevList [2] == posPrevList [3]) {
			isActive = false;
		} else {
			// The first moving frame after a stop only reactivates and adds no points.
			if (!isActive) {
				isActive = true;
				return;
			}
		}

		//有効データではなかったらベジエ計算することはない
		if (posPrevList [1] != posPrevList [2]) {

			//移動ベクトル
			Vector3 p1 = (posPrevList [2] - posPrevList [3]) * 0.1f + posPrevList [2];
			// Control points continue the step from [3] to [2] past [2], and extend past [1] away
			// from [0], each by 10%.
			Vector3 p2 = (posPrevList [1] - posPrevList [0]) * 0.1f + posPrevList [1];

			//3次ベジエクリエイト
			Vector3[] vecs;
			// A step half as long as maxDist gives 25, so 27 points are requested.
			int sampleCount = (int)((Vector3.Distance (posPrevList [1], posPrevList [2]) / maxDist) * 50.0f);
			vecs = MotionUtils.GetBezierCubic (posPrevList [2], p1, p2, posPrevList [1], 
				sampleCount + 2);


			// Index 0 is skipped; inserting the rest at the front leaves posList ordered newest
			// first.
			for (int i = 1; i < vecs.Length; i++) {
				posList.Insert (0, vecs [i]);
				timeList.Insert (0, this.time);
			}
		}


		for (int i = 0; i < timeList.Count; i++) {
			timeList [i] -= Time.deltaTime;
			// Lifetimes only shrink toward the back, so once one expires every later point is
			// older and is removed with it.
			if (timeList [i] < 0.0f) {
				while (i < timeList.Count) {
					timeList.RemoveAt (i);
					posList.RemoveAt (i);
				}
				break;
			}
		}

		DrawLine ();
	}

	void DrawLine ()
	{
		lineObj.positionCount = posList.Count;

		for (int i = 0; i < posList.Count; i++) {
			lineObj.SetPosition (i, posList [i]);
		}
	}

	/// <summary>
	/// Filling the history with the current position makes the next frames see no movement, so no
	/// curve joins the old and new places; null checks cover calls before Start.
	/// </summary>
	public void ResetPosition ()
	{
		if (posList != null) {
			posList.Clear ();
			timeList.Clear ();
			DrawLine ();
		}

		if (posPrevList != null) {
			for (int i = 0; i < posPrevList.Count; i++) {
				posPrevList [i] = this.transform.position;
			}
		}
	}
}
