/*
 * Holds leader-select entries and the count of selected leaders. GetSortedCharaIdList copies the
 * entries' CharaId values into a new ascending list, keeping duplicates. Each entry's ClassId is
 * looked up from the data manager's chara parameters on every read.
 */
using System.Collections.Generic;
using System.Linq;

public class StoryLeaderSelect : HeaderData
{
	public List<StoryLeaderSelectData> DataList { get { return _dataList; } }
	public int LeaderCount { get; set; } //選択済リーダー数

	private List<StoryLeaderSelectData> _dataList = new List<StoryLeaderSelectData>();

	public List<int> GetSortedCharaIdList()
	{
		return _dataList.Select(leader => leader.CharaId).OrderBy(charaId => charaId).ToList();
	}
}

public class StoryLeaderSelectData
{
	public int CharaId { get; set; }
	public int ClassId //クラスid
	{
		get
		{
			return GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(CharaId).class_id;
		}
	}
	public bool IsFinished { get; set; } //完走したかどうか
	public int CurrentChapter { get; set; } //現在のchapterId
	public List<StoryInfoData> StoryInfoDataList { get; set; }
}
