/*
 * Shared helpers for the area-select screen: label colours by clear status, and lookups into the
 * story info data list. The chapter lookups first narrow the list to entries whose class id
 * matches, then take the first with the given chapter id. Their sub-chapter argument selects the
 * level: null means the chapter itself, int.MaxValue stands for all sub-chapters, and any other
 * value picks the sub-chapter with that id.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard;

public class AreaSelectUtility
{
	public const string BTN_IMAGE_NAME_SUFFIX_OFF = "{0}_off";
	public const string BTN_IMAGE_NAME_SUFFIX_ON = "{0}_on";
	public static readonly string ChapterSelectBtnPathPrefix = "btn_story_select";
	public static readonly Color32 CLEAR_LABEL_COLOR_CLEARD_GRADIENT_TOP = new Color32(byte.MaxValue, 245, 161, byte.MaxValue);
	public static readonly Color32 CLEAR_LABEL_COLOR_CLEARD_GRADIENT_BUTTOM = new Color32(byte.MaxValue, 209, 71, byte.MaxValue);
	public static readonly Color32 CLEAR_LABEL_COLOR_CLEARD_EFFECT_OUTLINE8 = new Color32(94, 67, 31, byte.MaxValue);
	public static readonly Color32 CLEAR_LABEL_COLOR_ALREADY_READ_GRADIENT_TOP = new Color32(245, 249, byte.MaxValue, byte.MaxValue);
	public static readonly Color32 CLEAR_LABEL_COLOR_ALREADY_READ_GRADIENT_BUTTOM = new Color32(190, 218, 242, byte.MaxValue);
	public static readonly Color32 CLEAR_LABEL_COLOR_ALREADY_READ_EFFECT_OUTLINE8 = new Color32(60, 73, 96, byte.MaxValue);

	/// <summary>
	/// Only Cleared and AlreadyRead restyle the label; any other status leaves its current colours
	/// as they are.
	/// </summary>
	public static void SetClearLabelColor(UILabel clearLabel, AreaSelectUI.ChapterClearStatus clearState)
	{
		if (clearState == AreaSelectUI.ChapterClearStatus.Cleared)
		{
			clearLabel.gradientTop = AreaSelectUtility.CLEAR_LABEL_COLOR_CLEARD_GRADIENT_TOP;
			clearLabel.gradientBottom = AreaSelectUtility.CLEAR_LABEL_COLOR_CLEARD_GRADIENT_BUTTOM;
			clearLabel.effectColor = AreaSelectUtility.CLEAR_LABEL_COLOR_CLEARD_EFFECT_OUTLINE8;
		}
		else if (clearState == AreaSelectUI.ChapterClearStatus.AlreadyRead)
		{
			clearLabel.gradientTop = AreaSelectUtility.CLEAR_LABEL_COLOR_ALREADY_READ_GRADIENT_TOP;
			clearLabel.gradientBottom = AreaSelectUtility.CLEAR_LABEL_COLOR_ALREADY_READ_GRADIENT_BUTTOM;
			clearLabel.effectColor = AreaSelectUtility.CLEAR_LABEL_COLOR_ALREADY_READ_EFFECT_OUTLINE8;
		}
	}

	public static AreaSelectUI.ChapterClearStatus GetChapterClearStatus(int classId, int chapterId, int? subChapterID)
	{
		StoryInfoData storyInfoData = Wizard.Data.StoryInfo.DataList.FindAll((StoryInfoData data) => data.GetClassId() == classId).Find((StoryInfoData data) => data.chapter_id == chapterId);
		int? num = subChapterID;
		// Both null and int.MaxValue read the chapter-level status, not a sub-chapter's.
		if ((num.GetValueOrDefault() == 2147483647 && num != null) || subChapterID == null)
		{
			return storyInfoData.ClearStatus;
		}
		return storyInfoData.SubChapterDatas.Find((StoryInfoData.SubChapterData data) => data.SubChapterId == subChapterID).ClearStatus;
	}

	public static int GetChapterFinishStoryId(int classId, int chapterId, int? subChapterID)
	{
		StoryInfoData storyInfoData = Wizard.Data.StoryInfo.DataList.FindAll((StoryInfoData data) => data.GetClassId() == classId).Find((StoryInfoData data) => data.chapter_id == chapterId);
		int? num = subChapterID;
		// As with the status lookup, null and int.MaxValue return the chapter's own story id.
		if ((num.GetValueOrDefault() == int.MaxValue && num != null) || subChapterID == null)
		{
			return storyInfoData.story_id;
		}
		return storyInfoData.SubChapterDatas.Find((StoryInfoData.SubChapterData data) => data.SubChapterId == subChapterID).StoryId;
	}

	public static int[] GetChapterStartStoryIds(int classId, int chapterId, int? subChapterID)
	{
		StoryInfoData storyInfoData = Wizard.Data.StoryInfo.DataList.FindAll((StoryInfoData data) => data.GetClassId() == classId).Find((StoryInfoData data) => data.chapter_id == chapterId);
		int? num = subChapterID;
		// Here int.MaxValue differs from null: it returns every sub-story id from GetSubStoryIds,
		// a specific id returns a one-element array holding that sub-chapter's story, and null
		// returns just the chapter's story_id.
		if (num.GetValueOrDefault() == int.MaxValue && num != null)
		{
			return storyInfoData.GetSubStoryIds();
		}
		if (subChapterID != null)
		{
			return new int[]
			{
				storyInfoData.SubChapterDatas.Find((StoryInfoData.SubChapterData data) => data.SubChapterId == subChapterID).StoryId
			};
		}
		return new int[]
		{
			storyInfoData.story_id
		};
	}

	public static bool IsCrearStatusUpdate(int classId, int chapterId, int? subChapterID)
	{
		AreaSelectUI.ChapterClearStatus chapterClearStatus = AreaSelectUtility.GetChapterClearStatus(classId, chapterId, subChapterID);
		// Chapter-level checks count only NotCleared as needing an update. Any non-null
		// sub-chapter value counts the enum's default status or AlreadyRead, and that includes
		// int.MaxValue, which reads the chapter status.
		if (subChapterID == null)
		{
			return chapterClearStatus == AreaSelectUI.ChapterClearStatus.NotCleared;
		}
		return chapterClearStatus == default(AreaSelectUI.ChapterClearStatus) || chapterClearStatus == AreaSelectUI.ChapterClearStatus.AlreadyRead;
	}

	/// <summary>
	/// Matches on chara_id rather than class id and returns the first entry with both ids, or null
	/// if none matches.
	/// </summary>
	public static StoryInfoData GetStoryDetailData(int charaId, int chapterId)
	{
		return Wizard.Data.StoryInfo.DataList.Find((StoryInfoData q) => q.chara_id == charaId && q.chapter_id == chapterId);
	}
}
