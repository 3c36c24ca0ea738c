/*
 * Fills a chapter-selection dialog by cloning a hidden template button under a grid root. It
 * creates one "read all" button first, then one button per sub-chapter, and passes each the
 * callbacks it was given. Once every clone exists, it lays the grid out again.
 */
using System.Linq;
using UnityEngine;
using Wizard.UI.Common;

namespace Wizard
{
    /// <summary>
    /// ストーリー章選択ダイアログ
    /// </summary>
    public class StoryChapterSelectDialog : MonoBehaviour
    {
        [SerializeField]
        private GameObject _originalObject;
        [SerializeField]
        private Transform _objRoot;
        [SerializeField]
        private UILabel _descriptionText;

        public void Initialize(
            ScenarioSummary scenarioSummary,
            StoryInfoData storyInfoData,
            System.Action<StoryInfoData.SubChapterData> unitReadAction,
            System.Action allReadAction)
        {
            // The description text key gets two arguments: the selected chapter and the chapter
            // after it. For chapter 3, the arguments are "3" and "4".
            _descriptionText.text = Data.SystemText.Get("Story_0074", new[] { AreaSelectUI._selectChapter.ToString(), (AreaSelectUI._selectChapter + 1).ToString() });

            // The template is hidden so only the clones show, which means each clone must be
            // activated after Instantiate.
            _originalObject.gameObject.SetActive(false);

            // If any sub-chapter is under maintenance, the all-read button is told so.
            bool isComingSoon = storyInfoData.SubChapterDatas.Any(item => { return item.IsMaintenanceChapter; });
            {
                GameObject dupe = Instantiate(_originalObject, _objRoot);
                dupe.SetActive(true);
                dupe.GetComponent<SubChapterStorySectionBtn>().AllRead(allReadAction, storyInfoData.AllReadButtonPath, isComingSoon);
            }
            
            // Sub-chapter buttons are created in the order of SubChapterDatas, after the all-read
            // button.
            foreach (StoryInfoData.SubChapterData item in storyInfoData.SubChapterDatas)
            {
                GameObject dupe = Instantiate(_originalObject, _objRoot);
                dupe.SetActive(true);
                dupe.GetComponent<SubChapterStorySectionBtn>().UnitRead(scenarioSummary.GetData(AreaSelectUI.SelectStoryClassId, AreaSelectUI._selectChapter, item.SubChapterId), item, unitReadAction);
            }

            // Runs only after all clones are added, so the grid positions every button.
            _objRoot.GetComponent<UIGrid>().Reposition();
        }
    }
}
