using UnityEngine;
using Wizard;
using Wizard.Lottery;
using Wizard.Scripts.Network.Data.TableData;

/// <summary>
/// A row of the mission and reward lists: the mission's name and its progress, the reward and
/// its icon, the period, the guide button, the line under the row. It shows a mission, a lottery
/// campaign's mission, or a reward received.
/// </summary>
public class AchievementWindowBase : MonoBehaviour
{
	[SerializeField]
	private UILabel _labelMissionName;
	[SerializeField]
	public UILabel _labelMissionPeriod;
	[SerializeField]
	private UILabel _labelProgress;
	[SerializeField]
	private UIProgressBar _gauge;
	[SerializeField]
	private GameObject _gaugeRoot;
	[SerializeField]
	private UILabel _labelReward;
	[SerializeField]
	private UITexture _textureReward;
	[SerializeField]
	private GameObject _clearMark;
	[SerializeField]
	private GameObject _guideBtn;
	[SerializeField]
	private GameObject _line;

	/// <summary>
	/// A mission: its progress of require_number, its reward; the period, the line under the row
	/// and the guide button as asked.
	/// </summary>
	public void SetMission(UserMission mission, ResourceHandler handler, bool isShowPeriod, bool isShowLine, bool isShowGuideBtn)
	{
		_labelMissionName.text = mission.mission_name;
		int progress = Mathf.Min(mission.total_count, mission.require_number);
		SetProgress(progress, mission.require_number);
		SetReward(mission.reward_type, mission.RewardUserGoodsId, mission.reward_number, handler);
		_clearMark.SetActive(mission.total_count >= mission.require_number);
		_labelMissionPeriod.gameObject.SetActive(isShowPeriod);
		_line.SetActive(isShowLine);
		SetGuideBtnVisible(isShowGuideBtn);
	}

	/// <summary>A lottery campaign's mission: its progress, its reward and the time left.</summary>
	public void SetLottery(LotteryMissionData data, bool isShowLine)
	{
		_labelMissionName.text = data.MissionTitle;
		SetProgress(data.MissionCurrent, data.MissionMax);
		SetReward((int)data.UserGoodsType, data.ItemId, data.ItemCount, null);
		_clearMark.SetActive(data.IsCleared);
		_labelMissionPeriod.gameObject.SetActive(data.EndTime != null && !data.IsTimeOver);
		if (data.EndTime != null)
		{
			_labelMissionPeriod.text = data.EndTime.GetShowText();
		}
		_line.SetActive(isShowLine);
		SetGuideBtnVisible(false);
	}

	/// <summary>A reward received: the goods, their number, the message and the date.</summary>
	public void SetHistoryItem(ItemAcquireHistory history, bool isShowLine, ResourceHandler handler)
	{
		_labelMissionName.text = history.Message;
		_labelMissionPeriod.gameObject.SetActive(true);
		_labelMissionPeriod.text = history.CreateTime;
		SetActiveGaugeUI(false);
		SetReward((int)history.RewardType, history.RewardUserGoodsId, history.RewardNumber, handler);
		_clearMark.SetActive(false);
		_line.SetActive(isShowLine);
		SetGuideBtnVisible(false);
	}

	public void SetActiveGaugeUI(bool isActive)
	{
		_gaugeRoot.SetActive(isActive);
		_labelProgress.gameObject.SetActive(isActive);
	}

	public void SetGuideBtnVisible(bool isVisible)
	{
		_guideBtn.SetActive(isVisible);
	}

	public void SetGuideBtnPosX(float x)
	{
		Vector3 position = _guideBtn.transform.localPosition;
		_guideBtn.transform.localPosition = new Vector3(x, position.y, position.z);
	}

	private void SetProgress(int current, int max)
	{
		_labelProgress.text = current + "/" + max;
		_gauge.value = max > 0 ? Mathf.Clamp01((float)current / max) : 0f;
	}

	/// <summary>The reward's name and number, and its icon once loaded (at once without a handler).</summary>
	private void SetReward(int type, long id, int num, ResourceHandler handler)
	{
		string numText;
		string nameText;
		ShopCommonUtility.GetRewardNames(type, id, num, out numText, out nameText);
		_labelReward.text = nameText + " " + numText;
		ShopCommonRewardInfo info = new ShopCommonRewardInfo();
		info.Type = type;
		info.UserGoodsId = id;
		info.Num = num;
		string path = ShopCommonUtility.GetRewardImagePath(info);
		System.Action attach = () =>
		{
			if (_textureReward != null)
			{
				_textureReward.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(ShopCommonUtility.GetRewardImagePath(info, true), true, false);
			}
		};
		if (handler != null)
		{
			handler.Add(path, attach);
		}
		else
		{
			attach();
		}
	}
}
