/*
 * Holds the story sections and looks one up by id. Each section carries its display, progress,
 * skip and spoiler fields.
 */
using System.Collections.Generic;

public class StorySection : HeaderData
{
	public bool IsLimitedStory = false;
	public List<StorySectionData> DataList { get { return _dataList; } }
	public List<StorySectionData> _dataList = new List<StorySectionData>();


	
	public StorySectionData GetSectionData( int sectionId )
	{
		// This is a linear scan, so the first section with a matching Id wins if there are
		// duplicates.
		foreach ( StorySectionData sectionData in _dataList )
		{
			if ( sectionData.Id == sectionId )
			{
				return sectionData;
			}
		}

		// When no section matches, including when the list is empty, a new section with Id 1 and
		// BackGroundId 1 is returned instead of null. It is a fresh object that is not added to
		// the list.
		StorySectionData storySectionData = new StorySectionData();
		storySectionData.Id = 1;
		storySectionData.BackGroundId = 1;
		return storySectionData;
	}
}

public class StorySectionData
{
	public int Id { get; set; }
	public string NameNo { get; set; }
	public string Name { get; set; }
	public string ImageName { get; set; }
	public bool IsLeaderSelect { get; set; } //リーダー選択章か
	public bool IsFinish { get; set; } //最終章か
	public bool IsUnderMaintenance { get; set; } //メンテナンス中か
	public int ReleasedCharaCount { get; set; } //開放済みキャラ数
	public int FinishedCharaCount { get; set; } //完走済みキャラ数
	public int BackGroundId { get; set; } // バックグラウンド画像
	public bool IsEnableSkip { get; set; } // スキップ可能
	public bool IsNew { get; set; } // NEWラベル表示するかどうか
	public bool IsSpoiler { get; set; } // ネタバレ配慮
	public string SpoilerMessage { get; set; } // ネタバレ文言

	//直接は章番号扱いしない
	public const int WAZAWAI_SECTION_ID = 1; //「ワザワイと戦う章」
	private const int WAZAWAI_FINAL_SECTION_ID = 2; // 拡張ワザワイの「Story D」
 
	// 拡張ストーリーの背景画像判定
	public bool IsExistExtraBackGround() 
	{
		// Returns true only for Id 2. For example, section 1 (WAZAWAI_SECTION_ID) returns false.
		return Id == WAZAWAI_FINAL_SECTION_ID;
	}
}
