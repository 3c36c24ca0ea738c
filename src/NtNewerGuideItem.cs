/*
 * Fills one training mission box from its item data: reward icon and text, a progress gauge,
 * either a completion label or a guide button, and a row of stars. The guide button opens task
 * guidance for the mission through DialogTaskMgr, passing the two guide objects.
 */
using UnityEngine;
using Zenvalor;
using Wizard;

public class NtNewerGuideItem : MonoBehaviour
{
	[SerializeField]
	UISprite icon;
	[SerializeField]
	UILabel	description;
	[SerializeField]
	UILabel rewardText;

	[SerializeField]
	UISprite gaugeFg;
	[SerializeField]
	UILabel	gaugeText;

	[SerializeField]
	UIButton guideBtn;
	[SerializeField]
	UIGrid starParent;
	[SerializeField]
	UISprite starIcon;

	[SerializeField]
	UILabel	completeText;

	//ガイドするためのダイアログを保持する
    [SerializeField]
    private GameObject m_taskGuideObj1;
    [SerializeField]
    private GameObject m_taskGuideObj2;
    
	public void Init(ZenvalorNewerGuideItemData data)
	{
        name = data.misson_id.ToString();

		icon.spriteName =  UserGoods.GetUserGoodsImageName((UserGoods.Type)data.reward_type, 0);

		description.text = data.title;
		rewardText.text = string.Format("{0}*{1}",UserGoods.getUserGoodsName((UserGoods.Type)data.reward_type, data.reward_id) , data.reward_number);

		// The fill ratio is the count over the requirement; for example, 3 of 4 gives 0.75.
		gaugeFg.fillAmount = (float) data.total_count / (float)data.require_number;
		gaugeText.text = string.Format("{0}/{1}", data.total_count, data.require_number);

		//すでに完了したものの場合、完了文字を表示するように、直接星を満たすように
		if(data.is_complete)
		{
			// Complete boxes show the completion text and hide the guide button; others bind the
			// button to this mission's data.
			completeText.gameObject.SetActive(true);
			guideBtn.gameObject.SetActive(false);
		}else{
			guideBtn.onClick.Clear();
			guideBtn.onClick.Add(new EventDelegate(() => {
				OnClickGuideButton(data);
			}));
		}

		//すでに完了したもの
		if(data.is_complete)
		{
			// Stars are added under starParent on every call, so Init is meant for a freshly
			// created box, as NtNewerGuide uses it. Complete missions get every star filled.
			for(int i = 0; i<data.total_star_number; i++)
			{
				GameObject go = NGUITools.AddChild(starParent.gameObject, starIcon.gameObject);
				go.GetComponent<UISprite>().spriteName = "achievement_star_02";
				go.SetActive(true);
			}
		}else{

			for(int i = 0; i<data.total_star_number;i++)
			{
				GameObject go = NGUITools.AddChild(starParent.gameObject, starIcon.gameObject);
				if(data.have_star_number == 0)
				{
					go.GetComponent<UISprite>().spriteName = "achievement_star_01";
				}else{
					// The first have_star_number stars are filled: 2 of 5 gives two filled stars
					// and three empty ones.
					if(i < (data.have_star_number))
					{
						go.GetComponent<UISprite>().spriteName = "achievement_star_02";
					}else{
						go.GetComponent<UISprite>().spriteName = "achievement_star_01";
					}
				}
				go.SetActive(true);
			}
		}
		starParent.repositionNow = true;
	}

	void OnClickGuideButton(ZenvalorNewerGuideItemData data)
	{
		DialogTaskMgr.GetInstance().OpenByMissionId(data.misson_id, m_taskGuideObj1, m_taskGuideObj2);
	}
}
