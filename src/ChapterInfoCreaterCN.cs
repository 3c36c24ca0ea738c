/*
 * Builds, from the story leader list in Wizard.Data, a per-character table of chapter display data
 * and a per-character leader record, then answers lookups against them. The constructor turns
 * every story info entry into a ChapterData, grouped under its chara_id in source order.
 * GetChapterData treats chapterId as a zero-based list index, while GetLoadChapterDataList treats
 * the leader's CurrentChapter as one-based.
 */
using UnityEngine;
using static AreaSelectUI;

/// <summary>「ストーリー」シーンにてスマホ上で表示する章情報のコレクターを生成する。</summary>
public class ChapterInfoCreaterCN
{
    #region Memberss

    /// <summary>
    /// Chapter lists keyed by each story info entry's chara_id; list order is the order entries
    /// appear in the leader data, and the getters index by that position.
    /// </summary>
    private System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<AreaSelectUI.ChapterData>> _chapterDataDic;
    /// <summary>
    /// One leader record per CharaId; when the source repeats a CharaId, the ContainsKey check
    /// keeps only the first.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, StoryLeaderSelectData> _leaderDataDic;
    #endregion

    #region Constructors

    public ChapterInfoCreaterCN()
    {
        _chapterDataDic = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<ChapterData>>();
        _leaderDataDic = new System.Collections.Generic.Dictionary<int, StoryLeaderSelectData>();
        ChapterData chapterData = null;
        foreach (var leaderData in Wizard.Data.StoryLeaderSelect.DataList)
        {
            if (!_leaderDataDic.ContainsKey(leaderData.CharaId))
            {
                _leaderDataDic.Add(leaderData.CharaId, leaderData);
            }
            foreach (var info in leaderData.StoryInfoDataList)
            {
                if (!_chapterDataDic.ContainsKey(info.chara_id))
                {
                    _chapterDataDic.Add(info.chara_id,new System.Collections.Generic.List<ChapterData>());
                }
                chapterData = new ChapterData();
                chapterData.ChapterID = info.chapter_id;
                // bg_file_name and both coordinate strings must be numeric text; int.Parse and
                // float.Parse throw FormatException otherwise, which aborts the whole
                // construction.
                chapterData.ChapterBGID = int.Parse(info.bg_file_name);
                chapterData.ChapterEffectPath = info.chapter_effect_path;
                chapterData.MapIconPos.x = float.Parse(info.x_coordinate);
                chapterData.MapIconPos.y = float.Parse(info.y_coordinate);
                chapterData.IsVisibleMapIcon = info.ShowCoordinate;
                chapterData.IsEnableDragMapBG = info.IsEnableDragMapBG;
                chapterData.Reward = info.reward;
                chapterData.IsUnderMaintenance = info.IsMaintenanceChapter;
                chapterData._isExistStoryBattle = info._isExistBattle;
                chapterData.ShowSubtitles = info.ShowSubitles;
                chapterData.IsOpen = info.is_released;
                chapterData.ClearState = info.ClearStatus;
                _chapterDataDic[info.chara_id].Add(chapterData);
            }
        }
    }

    #endregion

    /// <summary>指定した章情報を返す。</summary>
    /// <returns>指定した章情報。</returns>
    public ChapterData GetChapterData(int charaId, int chapterId)
    {
        ChapterData ret = null;
        // Returns null when the character is unknown or chapterId is not below the count; with 3
        // chapters, chapterId 2 gives the third entry and 3 gives null.
        if (_chapterDataDic != null && _chapterDataDic.ContainsKey(charaId) && _chapterDataDic[charaId] != null && _chapterDataDic[charaId].Count > chapterId)
        {
            ret = _chapterDataDic[charaId][chapterId];
        }
        return ret;
    }

    public System.Collections.Generic.List<ChapterData> GetChapterDataList(int charaId)
    {
        System.Collections.Generic.List<ChapterData> ret = null;
        if (_chapterDataDic != null && _chapterDataDic.ContainsKey(charaId) && _chapterDataDic[charaId] != null)
        {
            ret = _chapterDataDic[charaId];
        }
        return ret;
    }

      /// <summary>読込用の章リストを取得する。</summary>
    /// <returns>読込用の章リスト。</returns>
    public System.Collections.Generic.List<ChapterData> GetLoadChapterDataList()
    {
        // 最初に表示するチャンプ
        System.Collections.Generic.List<ChapterData> chapterDataList = new System.Collections.Generic.List<ChapterData>();
        foreach (var charaId in _chapterDataDic.Keys)
        {
            // Picks one chapter per character: the leader's CurrentChapter while the story is
            // unfinished, otherwise the last chapter.
            int currentStoryChapterId = 0;
             if (_leaderDataDic.ContainsKey(charaId) && !_leaderDataDic[charaId].IsFinished)
            {
                currentStoryChapterId = _leaderDataDic[charaId].CurrentChapter;
            }
            int maxStroyChapterId = getMaxChapterNum(charaId);
            // Zero or less covers a finished story, a character with no leader record, or a stored
            // chapter of 0; all fall back to the count. Example: 5 chapters and finished gives 5,
            // so index 4; unfinished at chapter 3 gives index 2.
            if (0 >= currentStoryChapterId)
            {
                currentStoryChapterId = maxStroyChapterId;
            }
            // The -1 turns the one-based chapter number into a list index, so CurrentChapter must
            // lie between 1 and the list count.
            chapterDataList.Add(_chapterDataDic[charaId][currentStoryChapterId - 1]);
        }
        return chapterDataList;
    }

    /// <summary>
    /// Chapter count for a character, or 0 when it has no list.
    /// </summary>
    private int getMaxChapterNum(int charaId)
    {
        int ret = 0;
        if (_chapterDataDic.ContainsKey(charaId) && _chapterDataDic[charaId] != null)
        {
            ret = _chapterDataDic[charaId].Count;
        }
        return ret;
    }
}
