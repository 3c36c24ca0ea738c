using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The content of the quest's mission dialog: every mission of the quest with its progress
	/// and points, cleared ones marked.
	/// </summary>
	public class QuestAllConfirmDialog : MonoBehaviour
	{
		[SerializeField] private UITable _table;
		[SerializeField] private UILabel _missionLabelOriginal;

		public void CreateQuestAllConfirmDialog()
		{
			_missionLabelOriginal.gameObject.SetActive(false);
			if (Data.QuestMissionInfo == null)
			{
				return;
			}
			foreach (var mission in Data.QuestMissionInfo.MissionDataList)
			{
				var label = NGUITools.AddChild(_table.gameObject, _missionLabelOriginal.gameObject).GetComponent<UILabel>();
				label.gameObject.SetActive(true);
				string progress = mission.IsClear ? SystemText.Get("Quest_0006") : mission.CurrentNum + "/" + mission.TargetNum;
				label.text = mission.Name + "  " + progress + "  " + mission.Point + "pt";
			}
			_table.repositionNow = true;
		}
	}
}
