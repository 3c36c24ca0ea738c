/*
 * Holds story info entries in a list exposed through a getter-only property, along with deck-type
 * and battle-done flags.
 */
using System.Collections.Generic;

public class StoryInfo : HeaderData
{
	public List<StoryInfoData> DataList { get { return _dataList; } }
	public bool IsPreBuildDeck { get; set; }
	public bool IsTrialDeck { get; set; }
	public bool IsStoryBattleDone { get; set; }

	private List<StoryInfoData> _dataList = new List<StoryInfoData>();
}
