/*
 * Draws an animated arrow from one object to another as a quadratic Bezier curve of DivideCnt
 * particles, with the head placed on the target. Start clones the serialized particle to fill the
 * list, builds the index order list and hides everything. ShowArrow stores the endpoints and
 * enables per-frame updates, and HideArrow disables them. Each frame SetArrowLine runs a
 * one-second timer, rotates the index order when it expires, and places each particle between two
 * consecutive curve points.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrowControl : MonoBehaviour
{

	[SerializeField]
	private GameObject ArrowHead;
	// 矢印のパーティクルオブジェクト
	[SerializeField]
	private GameObject ArrowEfc;
	// 進化時に呼ばれる処理
	[SerializeField]
	private bool isEvo = false;
	private IList<GameObject> ArrowEfcList;

	// 分割数
	[SerializeField]
	private int DivideCnt = 10;

	private GameObject FromObj = null;
	private GameObject ToObj = null;

	// フラグ
	private bool isOn = false;
	private bool _isTargettingEnemy = false;

	// タイマー
	private float ChangeTime = 0;
	// 順番(Listのインデックス(0~9(DivideCnt)))
	private IList<int> ArrowTarList;

	// Use this for initialization
	void Start ()
	{
		ArrowEfcList = new List<GameObject>();
		ArrowEfcList.Add(ArrowEfc);
		// Starts at 1 because slot 0 is the serialized particle itself; clones are parented to
		// this object.
		for (int i = 1; i < DivideCnt;i++)
		{
			GameObject ArrowEfcTmp = GameObject.Instantiate(ArrowEfc);
			if (null == ArrowEfcTmp) continue;
			ArrowEfcTmp.transform.parent = transform;
			ArrowEfcList.Add(ArrowEfcTmp);
		}

		// The initial order is 0 to DivideCnt-1; each rotation moves the first entry to the end,
		// so with 10 entries [0..9] becomes [1..9,0].
		ArrowTarList = new List<int>();
		for (int i = 0; i < DivideCnt; i++)
		{
			ArrowTarList.Add(i);
		}

		HideArrow();
	}

	// Update is called once per frame
	void Update ()
	{
		if (isOn) SetArrowLine();
	}

	/// <summary>
	///  矢印表示メソッド
	/// </summary>
	/// <param name="fromObj">開始オブジェクトのゲームオブジェクト</param>
	/// <param name="toObj">到達点オブジェクトのゲームオブジェクト</param>
	/// <param name="isTargettingEnemy">ターゲットが敵であるか</param>
	public void ShowArrow(GameObject fromObj, GameObject toObj, bool isTargettingEnemy)
	{
		FromObj = fromObj;
		ToObj = toObj;
		_isTargettingEnemy = isTargettingEnemy;
		isOn = true;
		gameObject.SetActive(true);
	}

	public void HideArrow()
	{
		isOn = false;
		for (int i = 0; i < DivideCnt;i++)
		{
			ArrowEfcList[i].SetActive(false);
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 矢印設定処理
	/// </summary>
	private void SetArrowLine()
	{
		if (isEvo)
		{
			// With isEvo set, the timer runs five times faster, so one cycle takes 0.2 seconds
			// instead of 1.
			ChangeTime -= Time.deltaTime * 5;
		}
		else
		{
			ChangeTime -= Time.deltaTime;
		}

		if (ChangeTime <= 0)
		{
			ChangeTime = 1;
			ArrowTarList.Add(ArrowTarList[0]);
			ArrowTarList.RemoveAt(0);
		}

		ArrowHead.transform.position = ToObj.transform.position;

		Vector3 FromPosition = FromObj.transform.position;
		Vector3 ToPosition = ToObj.transform.position;
		Vector3 ControlPosition = _isTargettingEnemy ? FromPosition : ToPosition;
		// The control point sits at the start when targeting an enemy and at the end otherwise,
		// then is pushed along -Z by the distance.
		ControlPosition += Vector3.back * Vector3.Distance(FromPosition, ToPosition);
		// Down times -0.5 raises the control point by half the distance.
		ControlPosition += Vector3.down * Vector3.Distance(FromPosition, ToPosition) * -0.5f;
		Vector3[] PosList = new Vector3[DivideCnt];
		PosList = MotionUtils.GetBezierQuad(FromPosition, ControlPosition, ToPosition, DivideCnt);

		for (int i = 0;i < PosList.Length;i++)
		{
			// Runs from 0 to 1 as ChangeTime counts down from 1.
			float ProgressTime = 1 - ChangeTime;
			// Index 0 has no previous point, so that particle is hidden at the start.
			if (0 != ArrowTarList[i])
			{
				// 通常の場合
				ArrowEfcList[i].SetActive(true);
				// With index 3 and ProgressTime 0.25, the particle sits a quarter of the way from
				// PosList[2] to PosList[3].
				ArrowEfcList[i].transform.position = (PosList[ArrowTarList[i]] - PosList[ArrowTarList[i] - 1]) * ProgressTime + PosList[ArrowTarList[i] - 1];
			}
			else
			{
				//最初の時
				ArrowEfcList[i].SetActive(false);
				ArrowEfcList[i].transform.position = PosList[0];
			}
		}
	}

}
