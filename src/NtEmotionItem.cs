/*
 * Shows one emotion stamp with its name and reports the stamp id through OnClickCallBack when the
 * send object is clicked. SetEmotionData stores the data and starts a coroutine that waits, one
 * frame at a time, until the stamp's small-image path appears in the supplied load list, then
 * assigns the texture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Cute;

public class NtEmotionItem : UIBase
{
	[SerializeField]
	private UITexture	emotionTex;

	[SerializeField]
	private UILabel		emotionName;

	[SerializeField]
	private GameObject	sendObj;

	public System.Action<int> OnClickCallBack;

	ZenvalorEmotionData currentData;

	List<string> LoadFileList;
	
	void Awake()
	{
		UIEventListener.Get(sendObj).onClick = delegate (GameObject go)
		{
			// Clicks before SetEmotionData, or with no listener set, are ignored.
			if (OnClickCallBack != null && currentData != null) {
				OnClickCallBack(currentData.stamp_id);
			}
		};
	}

	public void SetEmotionData(ZenvalorEmotionData in_data, List<string> loadList)
	{
		currentData = in_data;
		emotionName.text = Data.Master.ZenvalorEmotionConfigTextDic[in_data.stamp_description];

		LoadFileList = loadList;

		StartCoroutine(Co_SetEmotion());
	}

	IEnumerator Co_SetEmotion()
	{
		emotionTex.mainTexture = null;

		// The stamp id is padded to four digits, for example 7 becomes 0007.
		string emotion_file_name = Toolbox.ResourcesManager.GetAssetTypePath(NtFriendMailView.EmotionPathWrapper(currentData.stamp_id.ToString("0000"), true), ResourcesManager.AssetLoadPathType.NtEmotion_S, false);

		// If the path never appears in the list, the coroutine keeps waiting and the texture stays
		// empty.
		while (true)
		{
			if ( LoadFileList.Contains(emotion_file_name) ) break;

			yield return null;
		}

		emotion_file_name = Toolbox.ResourcesManager.GetAssetTypePath(NtFriendMailView.EmotionPathWrapper(currentData.stamp_id.ToString("0000"), true), ResourcesManager.AssetLoadPathType.NtEmotion_S, true);

		emotionTex.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(emotion_file_name, true);
		MonoUtils.SetActive(emotionTex, false);
		MonoUtils.SetActive(emotionTex, true);
	}
}
