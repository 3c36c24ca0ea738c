/*
 * Sets up one story section button. It picks a left-aligned or centered label set, shows clear
 * progress, and loads off/on textures that it swaps while the button is pressed. It also wires a
 * click sound and callback, an optional maintenance plate, and a summary button that opens
 * StorySectionSummaryDialog. SetData loads the textures that OnPressImage swaps, so it must run
 * before any press.
 */
using UnityEngine;
using static Wizard.Master;
using Cute;
using Monster;
using NaughtyAttributes;

namespace Wizard
{
    using static Cute.Toolbox;
    public class StorySectionBtn : MonoBehaviour
    {
        [SerializeField] UILabel _labelSectionNo;
        [SerializeField] UILabel _labelSectionName;
        [SerializeField] UILabel _labelSectionClearClassNum;

        // ダイアログ共通設定「文字列揃え位置」が左揃え以外の場合、
        // 章タイトル用にこれらの要素を使う。
        [SerializeField] Transform _labelSectionCenterRoot;
        [SerializeField] UILabel _labelSectionNameCenter;
        [SerializeField] UILabel _labelSectionClearClassNumCenter;

        [SerializeField]
        GameObject _labelNewMark;
        /// <summary>
        /// Set from the section data in SetData, so callers can tell which section a button shows.
        /// </summary>
        public int SectionId { get; private set; }

        /// <summary>
        /// Formats applied to sectionData.ImageName: an image named "x" gives the texture names
        /// "x_off" and "x_on".
        /// </summary>
        public const string BTN_IMAGE_NAME_SUFFIX_OFF = "{0}_off";
        public const string BTN_IMAGE_NAME_SUFFIX_ON = "{0}_on";

        /// <summary>
        /// Local Y for the parent of the clear-count label: 14 when the count is shown, 0 when it
        /// is hidden.
        /// </summary>
        private const int POS_Y_NAME_LABEL = 14;
        private const int POS_Y_NAME_LABEL_COMPLETE = 0;

        /// <summary>
        /// A section with this id gets no summary button.
        /// </summary>
        private const int PROLOGUE_SECTION_ID = 0;


        [SerializeField] UITexture _textureBtnImage;
        [SerializeField] UISprite _textureCompleteImage;

        /// <summary>
        /// Cached by SetData so OnPressImage can swap textures without loading them again.
        /// </summary>
        Texture _textureNormalImage;
        Texture _texturePressImage;

        [SerializeField] UIButton _btnSectionSummary = default;

        public void SetData(StorySectionData sectionData, System.Action onClickSectionBtn, bool isLimited)
        {

            SectionId = sectionData.Id;

            // Holds whichever clear-count label the chosen layout uses, so the progress code below
            // serves both layouts.
            UILabel sectionClearClassNumLabel;
            
            // The left-aligned set is used only when the story is not limited and the alignment
            // text is exactly "Left". Limited stories always take the centered branch.
            if( !isLimited && Data.SystemText.Get("Dialog_Text_Alignment") == "Left" ) {
                _labelSectionNameCenter.gameObject.SetActive( false );
                _labelSectionClearClassNumCenter.gameObject.SetActive( false );
                _labelSectionNo.gameObject.SetActive( true );
                _labelSectionName.gameObject.SetActive( true );
                _labelSectionClearClassNum.gameObject.SetActive( true );
                _labelSectionNo.text = sectionData.NameNo;
                _labelSectionName.text = sectionData.Name;
                sectionClearClassNumLabel = _labelSectionClearClassNum;
            } else {
                _labelSectionNameCenter.gameObject.SetActive( true );
                _labelSectionClearClassNumCenter.gameObject.SetActive( true );
                _labelSectionNo.gameObject.SetActive( false );
                _labelSectionName.gameObject.SetActive( false );
                _labelSectionClearClassNum.gameObject.SetActive( false );
                // The centered set has no separate number label, so the number and name are joined
                // into one label.
                _labelSectionNameCenter.text = sectionData.NameNo + sectionData.Name;
                sectionClearClassNumLabel = _labelSectionClearClassNumCenter;
            }


            // Keeps the parent's current position so that only its Y changes below.
            var pos = sectionClearClassNumLabel.transform.parent.transform.localPosition;

            // Progress appears only when some characters are released and the section is
            // unfinished. For example, 2 finished of 5 released gives the arguments "2" and "5".
            // Zero released, or a finished section, hides the label.
            if (sectionData.ReleasedCharaCount > 0 && !sectionData.IsFinish)
            {
                //クリア必要数あり場合
                sectionClearClassNumLabel.gameObject.SetActive(true);
                sectionClearClassNumLabel.text = Data.SystemText.Get("Story_0063", new[] { sectionData.FinishedCharaCount.ToString(), sectionData.ReleasedCharaCount.ToString() });
                sectionClearClassNumLabel.transform.parent.transform.localPosition = new Vector3(pos.x, POS_Y_NAME_LABEL, pos.z);
            }
            else
            {
                //クリア必要数なしの場合
                sectionClearClassNumLabel.gameObject.SetActive(false);
                sectionClearClassNumLabel.transform.parent.transform.localPosition = new Vector3(pos.x, POS_Y_NAME_LABEL_COMPLETE, pos.z);
            }

            // Both textures load from the story UI path, and the button starts out showing the off
            // texture.
            _textureNormalImage = ResourcesManager.LoadObject(string.Format(BTN_IMAGE_NAME_SUFFIX_OFF, sectionData.ImageName).GetAssetTypePath(ResourcesManager.AssetLoadPathType.UiStory)) as Texture;
            _texturePressImage = ResourcesManager.LoadObject(string.Format(BTN_IMAGE_NAME_SUFFIX_ON, sectionData.ImageName).GetAssetTypePath(ResourcesManager.AssetLoadPathType.UiStory)) as Texture;
            _textureBtnImage.mainTexture = _textureNormalImage;

            if (sectionData.IsFinish)
            {
                _textureCompleteImage.gameObject.SetActive(true);
            }
            else
            {
                _textureCompleteImage.gameObject.SetActive(false);
            }

            // On click, the common button sound plays before the caller's callback runs.
            UIEventListener.Get(gameObject).onClick += (g) =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
                onClickSectionBtn.Call();
            };

            // Every press event starts OnPressImage, whatever its pressed flag is.
            UIEventListener.Get(gameObject).onPress += (g, b) =>
            {
                StartCoroutine(OnPressImage());
            };

            // A section under maintenance gets a greyed image and a maintenance plate prefab added
            // as a child. The plate's depth is one above the section name label so it draws on top
            // of that label.
            if (sectionData.IsUnderMaintenance)
            {
                SetDisableBtn(true);
                GameMgr.GetIns().GetPrefabMgr().Load("Prefab/UI/Menu/CardPanelMaintenancePlate");
                GameObject maintenanceObj = GameMgr.GetIns().GetPrefabMgr().Get("Prefab/UI/Menu/CardPanelMaintenancePlate");
                NGUITools.AddChild(gameObject, maintenanceObj).GetComponent<CardPanelMaintenancePlate>().SetDepth(_labelSectionName.depth + 1);
            }
            // The handler list is cleared before adding, so a reused button keeps a single
            // delegate. The lambda captures sectionData, so the summary opens for this section's
            // id.
            if( sectionData.Id != PROLOGUE_SECTION_ID && ! isLimited) {
                _btnSectionSummary.gameObject.SetActive (true);
                _btnSectionSummary.onClick.Clear ();
                _btnSectionSummary.onClick.Add (new EventDelegate (() => OnClickSectionSummaryBtn (sectionData.Id)));
            } else {
                _btnSectionSummary.gameObject.SetActive(false);
            }

            // The new mark starts hidden, and callers turn it on afterwards through DispNewMark.
            DispNewMark(false);

            // The limited-layout adjustments run last so they override the positions set above.
            if( isLimited ) {
                LimitedStoryAjustPosition();
            }
        }

        /// <summary>
        /// Gives the complete mark a fixed X, moves the centered label root to its parent's origin,
        /// and fixes the size of the centered name label.
        /// </summary>
        private void LimitedStoryAjustPosition() {
            _textureCompleteImage.transform.localPosition = new Vector3( 178f, _textureCompleteImage.transform.localPosition.y, _textureCompleteImage.transform.localPosition.z );
            _labelSectionCenterRoot.transform.localPosition = Vector3.zero;
            _labelSectionNameCenter.width = 280;
            _labelSectionNameCenter.height = 60;
        }

        public void SetDisableBtn(bool isDisable)
        {
            // Greys out only the button image object, not the labels.
            UIManager.SetObjectToGrey(_textureBtnImage.gameObject, isDisable, true);
        }

        /// <summary>
        /// Shows the pressed texture and waits one frame at a time while the left mouse button is
        /// held, then puts back the normal texture.
        /// </summary>
        System.Collections.IEnumerator OnPressImage()
        {
            _textureBtnImage.mainTexture = _texturePressImage;
            while (Input.GetMouseButton(0))
            {
                yield return null;
            }
            _textureBtnImage.mainTexture = _textureNormalImage;
        }

        /// <summary>
        /// Plays the toggle sound, then opens the summary dialog for the given section.
        /// </summary>
        void OnClickSectionSummaryBtn( int sectionId ) {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
            StorySectionSummaryDialog.Create( sectionId );
        }

        public void DispNewMark(bool inDisp)
        {
            _labelNewMark.SetActive(inDisp);
        }
    }
}
