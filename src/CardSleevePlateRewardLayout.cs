/*
 * Places reward items into a fixed set of slot objects, one item per slot in list order.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardSleevePlateRewardLayout : MonoBehaviour
{
	/// <summary>
	/// 贈与オブジェクトの設置場所
	/// </summary>
	[SerializeField]
	private GameObject[] _rewardLayoutObjs;

	/// <summary>
	/// 贈与を設置する
	/// </summary>
	public void SetRewardObjs(List<Wizard.CardSleeveRewardItem> rewardList)
	{
		// A list whose length differs from the slot count is ignored, leaving every item unmoved.
		if (_rewardLayoutObjs.Length != rewardList.Count)
		{
			return;
		}
		for (int i = 0; i < rewardList.Count; i++)
		{
			rewardList[i].transform.parent = _rewardLayoutObjs[i].transform;
			rewardList[i].transform.localEulerAngles = Vector3.zero;
			rewardList[i].transform.localPosition = Vector3.zero;
		}
	}
}
