/*
 * Builds a list of chapter display data from the story info table for the chosen character, or for
 * all characters.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard;

public class ChapterInfoCreater
{
        /// <summary>
        /// 穎蒸送 曳芝CharaIdごとの繍尓斤竃口勸
        /// </summary>
        List<AreaSelectUI.ChapterData> _chapterDataList;

        public ChapterInfoCreater()
        {
            _chapterDataList = new List<AreaSelectUI.ChapterData>( 8 );
            AreaSelectUI.ChapterData chapterData = null;
            foreach (StoryInfoData stageData in Data.StoryInfo.DataList)
            {
                // A selected character id of 0 keeps every chapter; any other value keeps only
                // that character's chapters, in table order.
                if (AreaSelectUI._selectCharaId == 0 || AreaSelectUI._selectCharaId == stageData.chara_id)
                {
                    chapterData = new AreaSelectUI.ChapterData();

                    chapterData.ChapterID = stageData.chapter_id;
                    // The background file name and map coordinates are parsed as numbers, so
                    // non-numeric table text throws a FormatException from the constructor.
                    chapterData.ChapterBGID = int.Parse(stageData.bg_file_name);
                    chapterData.ChapterEffectPath = stageData.chapter_effect_path;
                    chapterData.MapIconPos.x = float.Parse(stageData.x_coordinate);
                    chapterData.MapIconPos.y = float.Parse(stageData.y_coordinate);
                    chapterData.IsVisibleMapIcon = stageData.ShowCoordinate;
                    chapterData.IsEnableDragMapBG = stageData.IsEnableDragMapBG;
                    chapterData.Reward = stageData.reward;
                    chapterData.IsUnderMaintenance = stageData.IsMaintenanceChapter;
                    chapterData._isExistStoryBattle = stageData._isExistBattle;
                    chapterData.ShowSubtitles = stageData.ShowSubitles;
                    chapterData.IsOpen = stageData.is_released;
                    chapterData.ClearState = stageData.ClearStatus;
                    _chapterDataList.Add(chapterData);
                }
            }
        }

        /// <summary>
        /// もつけづり繍尓勸を柊す
        /// </summary>
        public List<AreaSelectUI.ChapterData> GetChapterData()
        {
            // Returns the list built in the constructor rather than a copy, so callers' changes
            // affect later calls.
            return _chapterDataList;
        }
}
