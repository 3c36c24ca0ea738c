/*
 * Shows a story section summary dialog. Create builds the dialog shell and instantiates the
 * prefab, then Initialize fills the title and text from master keys built from the section id. It
 * sizes the frame and the detail line grid to the wrapped text's line count. The background
 * texture loads asynchronously behind a loading indicator, and its path is kept so the dialog's
 * close handler can remove the asset.
 */
using System.Collections;
using Cute;
using UnityEngine;

namespace Wizard
{
    using static Cute.Toolbox;
    public class StorySectionSummaryDialog : MonoBehaviour
    {
        /// <summary>
        /// The frame's base height, to which the text line rows are added in ResizeSummaryFrame.
        /// </summary>
        const int FRAME_DEFAULT_HEIGHT = 87;
        const int FRAME_OFFSET_HEIGHT_PER_LINE_COUNT = 28;
        const int GRID_DEFAULT_CELL_HIEGHT = 28;
        /// <summary>
        /// Keys use a two-digit id, so section 5 gives "story_section_summary_title_05".
        /// </summary>
        const string SUMMARY_TITLE_KEY_FORMAT = "story_section_summary_title_{0:D2}";
        const string SUMMARY_TEXT_KEY_FORMAT = "story_section_summary_text_{0:D2}";
        const string SUMMARTY_BG_TEXTURE_FORMAT = "bg_story_section_summary_{0:D2}";

        [SerializeField]
        UITexture _textureBackGround;
        [SerializeField]
        UISprite _spriteSummaryFrame;
        [SerializeField]
        UISprite _spriteSummaryFramePanel;
        [SerializeField]
        UILabel _labelSectionSummary;        
        [SerializeField]
        UIGrid _gridSummaryDetailLines;        
        [SerializeField]
        UISprite _spriteSummaryDetailLine;

        string _bgTexturePath;


        /// <summary>
        /// The label's configured font size, compared with finalFontSize to measure how far the
        /// text shrank.
        /// </summary>
        int SummaryDefaultFontSize
        {
            get { return _labelSectionSummary.fontSize; }
        }

        public static void Create(int sectionId)
        {
            // The dialog shell exists first, and the prefab instance is attached to it through
            // SetObj before it is initialized.
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            GameObject dialogObj = Instantiate(Resources.Load("UI/layoutParts/Dialog/StorySectionSummaryDialog")) as GameObject;
            dialog.SetObj(dialogObj);
            StorySectionSummaryDialog script = dialogObj.GetComponent<StorySectionSummaryDialog>();
            script.Initialize(dialog, sectionId);
        }

        void Initialize(DialogBase dialog, int sectionId)
        {
            string title = Data.Master.GetStorySectionTitleText(string.Format(SUMMARY_TITLE_KEY_FORMAT, sectionId));
            dialog.SetTitleLabel(title);
            dialog.SetSize(DialogBase.Size.XL);

            string text = Data.Master.GetStorySectionTitleText(string.Format(SUMMARY_TEXT_KEY_FORMAT, sectionId));
            SetSummaryText(text);

            SetFramePanelAtlas();

            // The loading indicator stays up until the background load callback closes it.
            UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
            var bgTextureName = string.Format(SUMMARTY_BG_TEXTURE_FORMAT, sectionId);
            StartCoroutine(LoadBgTexture(bgTextureName, () =>
            {
                SetBackGroundTexture(bgTextureName);

                // The unload handler is registered only after loading finishes, when
                // _bgTexturePath is already set.
                dialog.OnClose += () =>
                {
                    UnloadTexture();
                };

                UIManager.GetInstance().closeInSceneCenterLoading(true);
            }));
        }

        IEnumerator LoadBgTexture(string bgTextureName, System.Action onFinish)
        {
            _bgTexturePath = bgTextureName.GetAssetTypePath(ResourcesManager.AssetLoadPathType.UiStorySectionSummary, false);
            // onFinish runs only after the LoadAssetAsync coroutine has completed.
            yield return StartCoroutine(ResourcesManager.LoadAssetAsync(_bgTexturePath));
            onFinish.Call();
        }

        void UnloadTexture()
        {
            ResourcesManager.RemoveAsset(_bgTexturePath);
            // The path is cleared after its asset is removed.
            _bgTexturePath = null;
        }

        void SetBackGroundTexture(string bgTextureName)
        {
            Texture tex = ResourcesManager.LoadObject(bgTextureName.GetAssetTypePath(ResourcesManager.AssetLoadPathType.UiStorySectionSummary)) as Texture;
            _textureBackGround.mainTexture = tex;
        }

        void SetFramePanelAtlas()
        {
            UIManager.GetInstance().AttachAtlas(_spriteSummaryFramePanel.gameObject, false);
        }

        void SetSummaryText(string summaryText)
        {
            // The line count is read from the label's text after wrapping, not from the raw input.
            _labelSectionSummary.SetWrapText(summaryText);

            int lineCount = Global.GetTextLineCount(_labelSectionSummary.text);
            // How many points the label shrank to fit. For example, a font size of 24 with a final
            // size of 22 gives 2.
            int fontSizeDelta = SummaryDefaultFontSize - _labelSectionSummary.finalFontSize;

            SetSummaryLayout(lineCount, fontSizeDelta);
        }

        void SetSummaryLayout(int lineCount, int fontSizeDelta)
        {
            ResizeSummaryFrame(lineCount, fontSizeDelta);
            GenerateDetailLineGrid(lineCount, fontSizeDelta);
        }

        void ResizeSummaryFrame(int lineCount, int fontSizeDelta)
        {
            // Each line adds a row of the cell height minus the shrink. For 3 lines and a delta of
            // 2, the rows total (28 - 2) * 3 = 78, and the frame height is 87 + 78 = 165.
            int frameHeight = (GRID_DEFAULT_CELL_HIEGHT - fontSizeDelta) * lineCount;
            _spriteSummaryFrame.height = FRAME_DEFAULT_HEIGHT + frameHeight;
        }

        void GenerateDetailLineGrid(int lineCount, int fontSizeDelta)
        {
            // Adds lineCount - 1 copies of the detail line sprite, so one line or fewer adds none.
            for (int i = 1; i < lineCount; i++)
            {
                NGUITools.AddChild(_gridSummaryDetailLines.gameObject, _spriteSummaryDetailLine.gameObject);
            }

            // The cell height shrinks by the same delta as the font, and the grid's Y is adjusted
            // by that delta before the grid lays out again.
            _gridSummaryDetailLines.cellHeight = GRID_DEFAULT_CELL_HIEGHT - fontSizeDelta;
            UIUtil.AddPositionY(_gridSummaryDetailLines.transform, fontSizeDelta);
            _gridSummaryDetailLines.Reposition();
        }
    }
}
