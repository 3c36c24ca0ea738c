using System.Collections.Generic;
using System.Linq;
using LitJson;

/// <summary>
/// One chapter of a story as the story master gives it: its place on the map, its battle, its
/// rewards, the settings each deck class overrides, and its sub chapters.
/// </summary>
public class StoryInfoData
{
	/// <summary>
	/// One reward of the chapter.
	/// </summary>
	public class StoryReward
	{
		public int reward_type;
		public long RewardUserGoodsId;
		public int reward_number;
	}

	/// <summary>
	/// One sub chapter: its own story, clear state and button image.
	/// </summary>
	public class SubChapterData
	{
		public int SubChapterId { get; private set; }
		public int StoryId { get; private set; }
		public bool IsMaintenanceChapter { get; private set; }
		public AreaSelectUI.ChapterClearStatus ClearStatus { get; set; }
		public string BtnLoadPath { get; set; }

		public SubChapterData(JsonData data)
		{
			SubChapterId = data["sub_chapter_id"].ToInt();
			StoryId = data["story_id"].ToInt();
			IsMaintenanceChapter = data.Keys.Contains("is_maintenance_chapter") && data["is_maintenance_chapter"].ToBoolean();
			if (data.Keys.Contains("is_finish") && data["is_finish"].ToBoolean())
			{
				ClearStatus = AreaSelectUI.ChapterClearStatus.Cleared;
			}
			else if (data.Keys.Contains("is_skipped") && data["is_skipped"].ToBoolean())
			{
				ClearStatus = AreaSelectUI.ChapterClearStatus.AlreadyRead;
			}
			else
			{
				ClearStatus = AreaSelectUI.ChapterClearStatus.NotCleared;
			}
			BtnLoadPath = string.Empty;
		}
	}

	public int story_id;
	public int chara_id;
	public int chapter_id;
	public int next_chapter_id;
	public string x_coordinate;
	public string y_coordinate;
	public bool _isExistBattle;
	public int _enemyCharaId;
	public int _enemyClassId;
	public int enemy_ai_id;
	public string bg_file_name;
	public int battle3dfield_id;
	public string bgm_id;
	public bool is_released;
	public string chapter_effect_path = "";
	public string chapter_clear_text_id = "";
	public StoryReward[] reward = new StoryReward[0];

	public bool ShowCoordinate { get; set; }
	public bool ShowSubitles { get; set; }
	public bool IsEnableDragMapBG { get; set; }
	public bool IsMaintenanceChapter { get; set; }
	public AreaSelectUI.ChapterClearStatus ClearStatus { get; set; }
	public string AllReadButtonPath { get; set; }

	/// <summary>The deck classes the chapter's battle takes.</summary>
	public List<int> AvailableDeckClassList = new List<int>();

	// Settings by deck class id.
	public Dictionary<int, int> player_emotion_override = new Dictionary<int, int>();
	public Dictionary<int, int> enemy_emotion_override = new Dictionary<int, int>();
	public Dictionary<int, int> chara_id_override = new Dictionary<int, int>();
	public Dictionary<int, int> battle3dfield_id_override = new Dictionary<int, int>();
	public Dictionary<int, string> bgm_id_override = new Dictionary<int, string>();

	public List<SubChapterData> SubChapterDatas = new List<SubChapterData>();

	private readonly Dictionary<int, int> _deckSkinIdOverride = new Dictionary<int, int>();

	/// <summary>The deck skin each deck class takes in this chapter, by deck class id.</summary>
	public Dictionary<int, int> DictDeckSkinIdOverride
	{
		get { return _deckSkinIdOverride; }
	}

	public void AddDeckSkinIdOverride(int deckClassId, int skinId)
	{
		_deckSkinIdOverride[deckClassId] = skinId;
	}

	/// <summary>The class of the chapter's character (0 without one).</summary>
	public int GetClassId()
	{
		if (chara_id == 0)
		{
			return 0;
		}
		return GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(chara_id).class_id;
	}

	public bool ExistsSubChapter()
	{
		return SubChapterDatas.Count > 0;
	}

	/// <summary>The chapter is as far as its least advanced sub chapter.</summary>
	public AreaSelectUI.ChapterClearStatus GetClearStatusUsingSubChapter()
	{
		return SubChapterDatas.Min((SubChapterData data) => data.ClearStatus);
	}

	public int[] GetSubStoryIds()
	{
		return SubChapterDatas.Select((SubChapterData data) => data.StoryId).ToArray();
	}
}
