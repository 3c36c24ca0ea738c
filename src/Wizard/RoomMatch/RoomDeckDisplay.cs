/*
 * Shows one deck slot on a room match screen: the class name and icon, the deck artwork, the
 * sleeve and the deck name, or an empty placeholder when no deck is given. Callers first call
 * Initialize to attach the RoomBase. They then call Setup, which loads the textures asynchronously
 * before applying them, or SetupWithoutLoad, which applies them at once; both go through
 * SetupCommon. Button clicks wired in Start are forwarded to OnDeckChangeButton or OnDeckSelect,
 * or open the room's card list for the current deck. The select frame and ban marker may be set
 * before Start runs, and Start only hides them when no caller has set them yet.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Wizard.RoomMatch
{
    public class RoomDeckDisplay : MonoBehaviour
    {
        [SerializeField]
        private GameObject _selectDeckRoot = null;

        [SerializeField]
        private GameObject _noSelectDeckRoot = null;

        [SerializeField]
        private UILabel _deckWin = null;

        [SerializeField]
        private UISprite _deckClassIconSprite = null;
        [SerializeField]
        private UILabel _deckClassName = null;
        /// <summary>
        /// Pixel width cap for _deckClassName. In SetupCommon a label wider than this, say 140, is
        /// switched to ShrinkContent and set to 100, so the text scales down instead of spilling
        /// over.
        /// </summary>
        private const int CLASS_NAME_WIDTH_LIMIT = 100;
        /// <summary>
        /// When true, SetupCommon leaves the width and overflow mode of _deckClassName untouched.
        /// </summary>
        [SerializeField]
        private bool _disableClassNameLabelSizeChange = false;
        [SerializeField]
        private UILabel _deckClassName2 = null;
        [SerializeField]
        private UILabel _deckName = null;

        [SerializeField]
        private UIButton _deckSelectButton = null;

        /// <summary>
        /// Passed to RoomBase.EnableFlavorVoice when the card list opens, and that result decides
        /// whether the voice, flavor text and evolution buttons appear.
        /// </summary>
        public bool IsLocalPlayersDeck { get; set; } = true;

        [SerializeField]
        private UIButton _deckSelectButton2 = null;

        [SerializeField]
        private UIButton _deckViewButton = null;

        [SerializeField]
        private GameObject _deckSelectRoot = null;

        [SerializeField]
        private UITexture _deckTextureButton = null;

        [SerializeField]
        private UISprite _deckSelectFrame = null;

        [SerializeField]
        private UIButton _selectedDeckButton = null;

        [SerializeField]
        private GameObject _deckSleeve = null;

        [SerializeField]
        private UIButton _tweenButton = null;

        [SerializeField]
        private UIButton _tweenButton2 = null;

        [SerializeField]
        private UILabel _deckNumberLabel = null;

        [SerializeField]
        private GameObject _deckBanRoot = null;
        [SerializeField]
        private BoxCollider _collider = null;
        

        /// <summary>
        /// Raised with _deckIndex, which Initialize sets, when the selected-deck button is clicked.
        /// </summary>
        public Action<int> OnDeckSelect;
        /// <summary>
        /// Raised when either deck select button is clicked; while it is null, a click does
        /// nothing.
        /// </summary>
        public Action OnDeckChangeButton;

        /// <summary>戦闘用デッキ選択が可能かどうか</summary>
        private bool _isSelectable = true;
        public bool BattleDeckSelectEnable
        {
            get { return _isSelectable; }
            // The whole setter is ignored while the GameObject is inactive, so the stored flag
            // keeps its old value. Otherwise the flag is stored and the select root is greyed out
            // when selection is disabled.
            set
            {
                if (!gameObject.activeSelf)
                {
                    return;
                }

                _isSelectable = value;

                if (_deckSelectRoot != null)
                {
                    UIManager.SetObjectToGrey(_deckSelectRoot, !value, true);
                }
            }
        }

        /// <summary>
        /// The deck last passed to Setup or SetupWithoutLoad, possibly null; the card list button
        /// does nothing while it is null.
        /// </summary>
        private DeckData _currentDeckData = null;
        private int _deckIndex = 0;

        /// <summary>
        /// Assigned by Initialize. Setup uses it to record resource paths and the card list button
        /// reads it, so Initialize has to run before either.
        /// </summary>
        private RoomBase _roomUI;


        /// <summary>
        /// Write-only toggle for _collider; it has no effect when no collider is assigned.
        /// </summary>
        public bool ButtonColliderEnable
        {
            set
            {
                if (_collider != null)
                {
                    _collider.enabled = value;
                }
            }
        }

        public bool WinVisible
        {
            set
            {
                if (_deckWin != null)
                {
                    _deckWin.gameObject.SetActive(value);
                }
            }
        }

        /// <summary>
        /// Fills the system text RoomBattle_0084 with the index as a string, so 2 becomes "2".
        /// Unlike most labels here, _deckNumberLabel is not null-checked.
        /// </summary>
        public void SetDeckIndexLabel(int index)
        {
            _deckNumberLabel.text = Data.SystemText.Get("RoomBattle_0084", new[] { index.ToString() });
        }

        public bool IsSelectFrameVisible
        {
            get { return _deckSelectFrame.gameObject.activeSelf; }
        }

        public DeckData DeckData
        {
            get { return _currentDeckData; }
        }

        /// <summary>
        /// Set by SetDeckSelectFrameVisible, so that Start does not hide a frame a caller already
        /// made visible before Start ran.
        /// </summary>
        private bool _isSelectFrameVisibleSetCalled;
        public void SetDeckSelectFrameVisible(bool visible)
        {
            _isSelectFrameVisibleSetCalled = true;
            if (_deckSelectFrame != null)
            {
                _deckSelectFrame.gameObject.SetActive(visible);
            }
        }

        /// <summary>
        /// Does the same job as _isSelectFrameVisibleSetCalled, but for BanVisible; it is set even
        /// when _deckBanRoot is missing.
        /// </summary>
        private bool _isBanVisibleCalled;
        public bool BanVisible
        {
            set
            {
                _isBanVisibleCalled = true;
                if (_deckBanRoot == null)
                {
                    return;
                }
                _deckBanRoot.SetActive(value);
            }
        }

        public bool DeckViewButtonVisible
        {
            set
            {
                if (_deckViewButton != null)
                {
                    _deckViewButton.gameObject.SetActive(value);
                }
            }
        }

        /// <summary>
        /// Applies hidden defaults only to states no caller has set yet, then hooks the optional
        /// buttons to the private click handlers.
        /// </summary>
        void Start()
        {
            if (!_isSelectFrameVisibleSetCalled)
            {
                SetDeckSelectFrameVisible(false);
            }

            if (!_isBanVisibleCalled)
            {
                BanVisible = false;
            }

            if (_deckSelectButton != null)
            {
                _deckSelectButton.onClick.Add(new EventDelegate(() =>
                {
                    OnClickDeckChangeButton();
                }));
            }

            if (_deckSelectButton2 != null)
            {
                _deckSelectButton2.onClick.Add(new EventDelegate(() =>
                {
                    OnClickDeckChangeButton();
                }));
            }

            if (_deckViewButton != null)
            {
                _deckViewButton.onClick.Add(new EventDelegate(() =>
                {
                    OnClickButtonDeckCardList();
                }));
            }

            if (_selectedDeckButton != null)
            {
                _selectedDeckButton.onClick.Add(new EventDelegate(() =>
                {
                    OnClickSelectedDeckButton();
                }));
            }

            // When Cute.Certification.IsBanshuFlag is set, the win label text is replaced with the
            // system text Nt_Match_001; _deckWin is not null-checked here.
            if (Cute.Certification.IsBanshuFlag)
            {
                _deckWin.text = Data.SystemText.Get("Nt_Match_001");
            }

            // The press handler ignores the pressed flag and starts ButtonViewDeckPress on every
            // press event it receives.
            if (_tweenButton != null)
            {
                UIEventListener.Get(_tweenButton.gameObject).onPress +=
                    (GameObject g, bool b) =>
                    {
                        StartCoroutine(ButtonViewDeckPress(g));
                    };
            }

            if (_tweenButton2 != null)
            {
                UIEventListener.Get(_tweenButton2.gameObject).onPress +=
                    (GameObject g, bool b) =>
                    {
                        StartCoroutine(ButtonViewDeckPress(g));
                    };
            }
        }

        /// <summary>
        /// Plays the object's TweenScale forward, then polls once per frame until the left mouse
        /// button is no longer held, then plays the tween in reverse. An object without a
        /// TweenScale is left alone.
        /// </summary>
        private IEnumerator ButtonViewDeckPress(GameObject inTweenObject)
        {
            var tweenScaleComponent = inTweenObject.GetComponent<TweenScale>();

            if (!tweenScaleComponent)
            {
                yield break;
            }

            tweenScaleComponent.PlayForward();
            while (Input.GetMouseButton(0))
            {
                yield return null;
            }

            tweenScaleComponent.PlayReverse();
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// deckIndex is the value OnDeckSelect reports, and it defaults to 0.
        /// </summary>
        public void Initialize(RoomBase room, int deckIndex = 0)
        {
            _roomUI = room;
            _deckIndex = deckIndex;
        }

        public void ClearWin()
        {
            if (_deckWin != null)
            {
                _deckWin.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// First shows the selected-deck root and hides the placeholder; a null deck then reverses
        /// this through SetEmpty and stops. Otherwise the deck's class ID selects the clan name for
        /// both class labels and the icon sprite, and the class label width is capped. The deck
        /// artwork is then applied either after an async load or straight away.
        /// </summary>
        private void SetupCommon(DeckData deck, bool isLoadResource, bool isLocalPlayer)
        {
            _currentDeckData = deck;

            if (_noSelectDeckRoot != null)
            {
                _noSelectDeckRoot.SetActive(false);
            }

            if (_selectDeckRoot != null)
            {
                _selectDeckRoot.SetActive(true);
            }

            if (deck == null)
            {
                SetEmpty();
                return;
            }

            var classId = (CardBasePrm.ClanType)deck.GetDeckClassID();
            string clanName = GameMgr.GetIns().GetDataMgr().GetClanNameByKey((int)classId);
            if (_deckClassName != null)
            {
                _deckClassName.text = clanName;
            }

            if (_deckClassName2 != null)
            {
                _deckClassName2.text = clanName;
            }

            if (_deckClassIconSprite != null)
            {
                // The class label styling sits inside the icon branch, so it is applied only when
                // an icon sprite is assigned.
                ClassCharaPrm.SetClassLabelSetting(_deckClassName, classId);
                _deckClassIconSprite.spriteName = ClassCharaPrm.GetIconSpriteName(classId);
            }

            if (_deckClassName != null && !_disableClassNameLabelSizeChange)
            {
                if (_deckClassName.width > CLASS_NAME_WIDTH_LIMIT)
                {
                    _deckClassName.overflowMethod = UILabel.Overflow.ShrinkContent;
                    _deckClassName.width = CLASS_NAME_WIDTH_LIMIT;
                }
            }

            if (isLoadResource)
            {
                SetDeckTextureWithLoad(deck, isLocalPlayer);
            }
            else
            {
                SetDeckViewButtonTexture(deck, isLocalPlayer);
            }
        }

        /// <summary>
        /// For textures that are already loaded, for example preloaded through GetDeckTexturePath;
        /// they are applied synchronously.
        /// </summary>
        public void SetupWithoutLoad(DeckData deck, bool isLocalPlayer)
        {
            SetupCommon(deck, false, isLocalPlayer);
        }

        /// <summary>
        /// Loads the class and sleeve textures first; IsLoading stays true until the load callback
        /// runs.
        /// </summary>
        public void Setup(DeckData deck, bool isLocalPlayerData)
        {
            SetupCommon(deck, true, isLocalPlayerData);
        }

        /// <summary>
        /// Returns the same two paths that Setup loads, class artwork first and sleeve second, so a
        /// caller can preload them and then use SetupWithoutLoad. deck must not be null.
        /// </summary>
        public static List<string> GetDeckTexturePath(DeckData deck, bool isLocalPlayerData = true)
        {

            return new List<string>()
            {
                GetClassTextureForDeckPath(deck, isLocalPlayerData),
                GetSleeveTexturePath(deck.GetDeckSleeveID()),
            };
        }

        private void SetDeckTextureWithLoad(DeckData deck, bool isLocalPlayerData)
        {
            List<string> resourcePathList = new List<string>();
            resourcePathList.Add(GetClassTextureForDeckPath(deck, isLocalPlayerData));
            resourcePathList.Add(GetSleeveTexturePath(deck.GetDeckSleeveID()));
            // Appends the paths to the room's RoomResourcePathList, so _roomUI must already be set
            // by Initialize.
            _roomUI.RoomResourcePathList.AddRange(resourcePathList);

            IsLoading = true;
            // The load coroutine runs on the UIManager instance rather than on this component. Its
            // callback clears IsLoading and then applies the textures.
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(resourcePathList, () =>
            {
                IsLoading = false;
                SetDeckViewButtonTexture(deck, isLocalPlayerData);
            }));
        }

        public bool IsLoading { get; private set; }

        private void SetDeckViewButtonTexture(DeckData deck, bool isLocalPlayer)
        {
            if (_deckTextureButton != null)
            {
               // Builds the class texture path with isFetch set to true for the actual load.
               _deckTextureButton.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(
                   GetClassTextureForDeckPath(deck, isLocalPlayer, true), true);
            }

            if (_deckSleeve != null)
            {
                var uiTexture = _deckSleeve.GetComponent<UITexture>();
                UIManager.GetInstance().getUIBase_CardManager().SetSleeveTexture(uiTexture, deck.GetDeckSleeveID());
            }

            if (_deckName != null)
            {
                _deckName.text = deck.GetDeckName();
            }
        }

        /// <summary>
        /// The sleeve ID is first passed through GetExistingSleeveId, and the path is built from
        /// the ID that comes back.
        /// </summary>
        private static string GetSleeveTexturePath(long sleeveId, bool isFetch = false)
        {
            sleeveId = Cute.Toolbox.ResourcesManager.GetExistingSleeveId(sleeveId);

            return Cute.Toolbox.ResourcesManager.GetAssetTypePath(
                    sleeveId.ToString(),
                    Cute.ResourcesManager.AssetLoadPathType.SleeveTexture, isFetch);
        }

        /// <summary>
        /// Local player data uses GetSkinId; other players' data uses GetRawSkinId.
        /// </summary>
        private static int GetSkinId(DeckData deck, bool isLocalPlayerData)
        {
            if (isLocalPlayerData)
            {
                return deck.GetSkinId();
            }
            else
            {
                return deck.GetRawSkinId();
            }
        }

        /// <summary>
        /// Uses the deck's skin when character parameters exist for it. Otherwise it falls back to
        /// the skin_id of the class's character parameters, so a skin with no entry still yields a
        /// class artwork path.
        /// </summary>
        private static string GetClassTextureForDeckPath(DeckData deck, bool isLocalPlayerData, bool isFetch = false)
        {            
            int skinId;
            if (GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(GetSkinId(deck, isLocalPlayerData)) != null)
            {

                skinId = GetSkinId(deck, isLocalPlayerData);
            }
            else
            {
                skinId = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(deck.GetDeckClassID(), isLocalPlayerData).skin_id;
            }

            return Cute.Toolbox.ResourcesManager.GetAssetTypePath(
                skinId.ToString(),
                Cute.ResourcesManager.AssetLoadPathType.DeckListTexture, isFetch);
        }

        /// <summary>
        /// Unlike SetupCommon, this uses both roots without null checks.
        /// </summary>
        public void SetEmpty()
        {
            _noSelectDeckRoot.SetActive(true);
            _selectDeckRoot.SetActive(false);
        }

        private void OnClickDeckChangeButton()
        {
            if (OnDeckChangeButton != null)
            {
                OnDeckChangeButton();
            }
        }

        private void OnClickSelectedDeckButton()
        {
            if (OnDeckSelect != null)
            {
                OnDeckSelect(_deckIndex);
            }
        }

        private void OnClickButtonDeckCardList()
        {
            if (_currentDeckData == null)
            {
                return;
            }
            // A single flag from the room controls three detail buttons together: voice, flavor
            // text and evolution.
            bool isEnableFlavorVoice = _roomUI.EnableFlavorVoice(IsLocalPlayersDeck);

            _roomUI.UiCardList.CardDetail.IsShowVoiceButton = isEnableFlavorVoice;
            _roomUI.UiCardList.CardDetail.IsShowFlavorTextButton = isEnableFlavorVoice;
            _roomUI.UiCardList.CardDetail.IsShowEvolutionButton = isEnableFlavorVoice;

            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            _roomUI.DeckCardListView(_currentDeckData);
        }
    }
}
