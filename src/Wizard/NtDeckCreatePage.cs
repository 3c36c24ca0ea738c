/*
 * Runs the class-selection screen for starting a new deck, and offers three other ways to start
 * one: a deck code, a copy of an existing deck, or a QR-code scan. A static entry method stores an
 * optional convention deck list and switches to this view. On open, Init wires the buttons and
 * starts a coroutine that loads each class's button, character and background assets, then builds
 * the class buttons and selects the first class not marked as used. Selecting a class sets the
 * shared class and skin ids, which the decide button hands to the deck editor. Short deck codes
 * are looked up on the server and long ones are converted locally; both then pass the same
 * forbidden-class check before a success dialog switches to the editor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;

namespace Wizard
{
    /// <summary>
    /// Each open rebuilds everything through Init and each close tears it down through Final. Final
    /// destroys the cloned class buttons and releases the loaded assets, so the two must stay
    /// paired or clones and assets pile up across visits.
    /// </summary>
    public class NtDeckCreatePage : UIBase
    {
        
        [SerializeField] ClassInfoParts _selectClassInfo;
        [SerializeField] UILabel _selectClassDescriptionLabel;
        [SerializeField] UITexture _selectCharaTexture;
        [SerializeField] UISprite _selectMarkSprite;
        [SerializeField] UIGrid _classButtonGrid;
        [SerializeField] ClassSelectionButton _classButtonParts;
        [SerializeField] UIButton _decideButton;
        [SerializeField] UIButton _deckCodeButton;
        [SerializeField] UIButton _deckCopyButton;
        [SerializeField] UIButton _deckQRCodeButton;
        [SerializeField] DeckCopyDialog _deckCopyDialogPrefab;
        [SerializeField] UITexture _selectClassBgTexture;
        [SerializeField] UIPanel _selectCharaTexturePanel;
        /// <summary>
        /// Each time a class is selected, the character panel is placed back at this start position
        /// and tweened to _charaMoveEndPos over _charaMoveTime seconds. The slide therefore replays
        /// on every selection.
        /// </summary>
        [SerializeField] Vector3 _charaMoveStartPos = new Vector3( 252.0f, 20.0f, 0 );
        [SerializeField] Vector3 _charaMoveEndPos = new Vector3( 298.0f, 20.0f, 0 );
        [SerializeField] iTween.EaseType _charaMoveEaseType = iTween.EaseType.linear;
        [SerializeField] float _charaMoveTime = 0.1f;
        /// <summary>
        /// A selected skin whose id is in this list uses the tall anchor pair below; any other skin
        /// uses the short pair.
        /// </summary>
        List<int> m_tallSkinIds = new List<int>(){105, 107};
        /// <summary>
        /// These are not x/y positions. In SelectClass the x value goes to the texture's top anchor
        /// offset and the y value goes to its bottom anchor offset.
        /// </summary>
        [SerializeField] Vector2 _charaTallAnchorPos = new Vector2(94,-234);
        [SerializeField] Vector2 _charaShortAnchorPos = new Vector2(142, -125);
        /// <summary>
        /// A value of 0 means no class is selected. SelectClass ignores a click on the already
        /// selected id, so Final resets this to 0; that lets the first class be selected again on
        /// the next open.
        /// </summary>
        private int _selectClassId = 0;
        private int _selectSkinId = 0;
        private TweenAlpha _selectMarkTweenAlpha;
        private const int DECK_CODE_LENGTH_MIN = 4;
        private const string OpenUrlPrefix = "ex_url:";
        /// <summary>
        /// Static, so it outlives the page instance and the deck list given to ShowDeckCreatePage
        /// is still there once the new view opens. Null means no restriction. When it is set, deck
        /// codes and copy candidates whose class is in its class list are refused.
        /// </summary>
        private static ConventionDeckList _conventionDeckList = null;
        /// <summary>
        /// Loaded from Resources on the first click of the extra deck-code button and then reused.
        /// </summary>
        private GameObject _deckIntroductionPrefab = null;

        [SerializeField]
        private GameObject _deckCodeInputPrefab = null;
        /// <summary>
        /// Assigned only by OnClickDeckCodeNew. OnApplicationFocus uses it to refresh the paste
        /// button's grey state.
        /// </summary>
        private NguiObjs _deckCodeInput = null;

        /// <summary>
        /// This list and _classCharacterMasterDatas are filled together in InitClassSelection, so
        /// index i in one matches index i in the other.
        /// </summary>
        List<int> _classIdList = new List<int>();
        List<ClassCharacterMasterData> _classCharacterMasterDatas = new List<ClassCharacterMasterData>();
        /// <summary>
        /// Three paths are added per class: the button image, the base character image and the
        /// background. They are loaded as one group and released as that group in Final.
        /// </summary>
        List<string> _loadPathList = new List<string>();
        /// <summary>
        /// Class ids that get a used state on their buttons and are never picked as the first
        /// selection. This page only reads the list and clears it in Final; other code fills it
        /// through the public setter.
        /// </summary>
        private static List<int> _usedClassIdList = new List<int>();
        public static List<int> UsedClassIdList
        {
            get { return _usedClassIdList; }
            set { _usedClassIdList = value; }
        }

        /// <summary>
        /// Stores deckList, which may be null, and switches to this page. If isBattleEnd is true,
        /// the view change waits for the fast battle-end callback, and story parameters are reset
        /// first when the battle type was Story. Otherwise the view changes at once.
        /// </summary>
        public static void ShowDeckCreatePage( ConventionDeckList deckList, bool isBattleEnd = false )
        {
            NtDeckCreatePage._conventionDeckList = deckList;

            GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_CANCEL_TRANS );
            UIManager.ChangeViewSceneParam viewSceneParam = new UIManager.ChangeViewSceneParam();
            // The same menu index and card-motion flag that InitTopBar passes when it builds its
            // own back navigation.
            viewSceneParam.MyPageMenuIndex = 4;
            viewSceneParam.IsCutCardMotion = true;

            if( isBattleEnd == true )
            {
                GameMgr.GetIns().GetBattleCtrl().BattleEndOCFast( () =>
                {
                    if( GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.Story )
                    {
                        AreaSelectUI.ResetStoryParameters();
                    }

                    UIManager.GetInstance().ChangeViewScene( UIManager.ViewScene.NtDeckCreatePage, viewSceneParam );
                } );
            }
            else
            {
                UIManager.GetInstance().ChangeViewScene( UIManager.ViewScene.NtDeckCreatePage, viewSceneParam );
            }
        }
        
        public override bool IsUseCommonBackground()
        {
            return false;
        }

        public override void onFirstStart()
        {
            IsShowFooterMenu = true;
            base.onFirstStart();
        }

        protected override void onOpen()
        {
            base.onOpen();

            Init();
        }

        protected override void onClose()
        {
            Final();

            base.onClose();
        }

        private void Init()
        {
            // 選択肢のボタン
            _classButtonParts.gameObject.SetActive( false );

            // The mark's tween is cached here because SelectClass replays it on every selection.
            _selectMarkTweenAlpha = _selectMarkSprite.GetComponent<TweenAlpha>();

            InitTopBar();
            InitFooter();

            // The decide button is not wired here. InitClassSelection wires it only after the
            // assets load and a first class is selected, so it cannot fire before then.
            UIEventListener.Get( _deckCodeButton.gameObject ).onClick = OnClickDeckCode;
            UIEventListener.Get( _deckCopyButton.gameObject ).onClick = OnClickCopy;
            UIEventListener.Get( _deckQRCodeButton.gameObject ).onClick = OnClickDeckQRCode;

            // The QR button is shown or hidden by the open flag; its click handler is attached
            // either way.
            MonoUtils.SetActive( _deckQRCodeButton, Zenvalor.OpenFlagMgr.IsEnabled( Zenvalor.OpenFlagType.QRCODE_SCAN_FLAG ) );

            StartCoroutine( this.InitClassSelection() );

            // iPhone X gets a fixed layout: the background is scaled by 1.2, the button anchor is
            // offset by -96, the grid moves to x -450, class info moves 96 right, and the divider
            // line and decide button move to x 432.
            if ( UIManager.IsIphoneX )
            {
                _selectClassBgTexture.transform.localScale = Vector3.one * 1.2f;
                var tAnchor = _deckCodeButton.transform.parent.parent.GetComponent<UIAnchor>();
                if ( tAnchor != null )
                {
                    tAnchor.pixelOffset = new Vector2( -96, 0 );
                    tAnchor.enabled = true;
                }

                _classButtonGrid.transform.localPosition = new Vector3( -450, _classButtonGrid.transform.localPosition.y, _classButtonGrid.transform.localPosition.z );
                _selectClassInfo.transform.localPosition = 96f * Vector3.right;
                Transform line = transform.Find( "ClassSelectionRoot/LineSprite" );
                line.localPosition = new Vector3( 432f, line.localPosition.y, line.localPosition.z );
                _decideButton.transform.localPosition = new Vector3( 432f, _decideButton.transform.localPosition.y, _decideButton.transform.localPosition.z );
            }
        }

        private void Final()
        {
            // Releases the same path list that InitClassSelection loaded, then empties it so the
            // next open starts with a fresh list.
            Cute.Toolbox.ResourcesManager.RemoveAssetGroup( _loadPathList );
            _loadPathList.Clear();
            UsedClassIdList.Clear();
            _classIdList.Clear();
            _classCharacterMasterDatas.Clear();
            // Every clone added under the grid is destroyed. The template is skipped in case it
            // sits under the grid too, because Init and CreateClassButton still need it.
            foreach( Transform child in _classButtonGrid.GetChildList() )
            {
                if( child != _classButtonParts.transform )
                {
                    UnityEngine.Object.Destroy( child.gameObject );
                }
            }
            _selectClassId = 0;
        }

        private void InitTopBar()
        {
            UIManager.ChangeViewSceneParam viewSceneParam = new UIManager.ChangeViewSceneParam();
            viewSceneParam.MyPageMenuIndex = 4;
            viewSceneParam.IsCutCardMotion = true;
            // The top bar's back target is NtDeckPage, not the scene this page was opened from.
            UIManager.GetInstance().CreateTopBar( this.gameObject, this.GetTopBarText(), UIManager.ViewScene.NtDeckPage, false, viewSceneParam );
        }

        private string GetTopBarText()
        {
            return Data.SystemText.Get( "Card_0118" );
        }

        private void InitFooter()
        {
            UIManager.GetInstance().ShowFooterMenu( false );
        }

        /// <summary>
        /// Coroutine started from Init. It fills class ids 1 to 8, because the loop stops before 9,
        /// together with their master data. It builds the asset paths and waits for the whole group
        /// to load before creating buttons. That order matters because CreateClassButton and
        /// SelectClass fetch these textures by path and rely on them being loaded.
        /// </summary>
        private IEnumerator InitClassSelection()
        {
            for( int i = 1; i < 9; ++i )
            {
                _classIdList.Add( i );
                _classCharacterMasterDatas.Add( GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId( i, true ) );
            }

            Cute.ResourcesManager resManager = Cute.Toolbox.ResourcesManager;
            for( int i = 0; i < _classIdList.Count; ++i )
            {
                string skinIdStr = this.GetSkinId( _classIdList[i] ).ToString();
                _loadPathList.Add( resManager.GetAssetTypePath( skinIdStr, Cute.ResourcesManager.AssetLoadPathType.NtDeckClassCharaButton ) );
                _loadPathList.Add( resManager.GetAssetTypePath( skinIdStr, Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase ) );
                // The background names are indexed by classId - 1, so class 1 reads index 0 and
                // class 8 reads index 7.
                _loadPathList.Add( resManager.GetAssetTypePath( Global.ClassBgImageNames[ _classIdList[i] - 1 ], Cute.ResourcesManager.AssetLoadPathType.StoryBackground ) );
            }

            yield return StartCoroutine( resManager.LoadAssetGroupAsync( _loadPathList ) );

            this.CreateClassButton();
            
            // Wired after CreateClassButton, by which time _selectClassId holds the first unused
            // class when one exists.
            UIEventListener.Get( _decideButton.gameObject ).onClick = this.OnDecideButtonClick;

            // Signals that the view is ready. OnFinishFadeIn does nothing.
            UIManager.GetInstance().OnReadyViewScene( true, null, this.OnFinishFadeIn );
        }

        private ClassCharacterMasterData GetCharaPrmByClassId( int classId )
        {
            return GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId( classId, true );
        }

        /// <summary>
        /// Looks up the master data again on each call instead of reading
        /// _classCharacterMasterDatas.
        /// </summary>
        private int GetSkinId( int classId )
        {
            return this.GetCharaPrmByClassId( classId ).skin_id;
        }

        /// <summary>
        /// Clones the hidden template once per class into the grid and initialises each clone with
        /// its texture, master data and used flag. It then selects the first unused class in list
        /// order. For example, if classes 1 and 2 are used, class 3 is selected. If all eight are
        /// used, the mark is hidden, nothing is selected and _selectClassId stays 0.
        /// </summary>
        private void CreateClassButton()
        {
            Cute.ResourcesManager resManager = Cute.Toolbox.ResourcesManager;
            GameObject firstButtonObj = null;
            int firstClassId = 0;

            // 選択ボタンの生成
            for( int i = 0, iMax = _classIdList.Count; i < iMax; ++i )
            {
                // classId is declared inside the loop, so each click lambda captures its own value
                // instead of the final loop value.
                int classId = _classIdList[ i ];
                ClassCharacterMasterData prm = _classCharacterMasterDatas[ i ];
                bool isUsed = NtDeckCreatePage.UsedClassIdList.Contains( classId );
                GameObject classButtonObj = NGUITools.AddChild( _classButtonGrid.gameObject, _classButtonParts.gameObject );
                classButtonObj.SetActive( true );

                classButtonObj.GetComponent<ClassSelectionButton>()
                    .Init( prm, resManager.LoadObject<Texture>( resManager.GetAssetTypePath( this.GetSkinId( classId ).ToString(), Cute.ResourcesManager.AssetLoadPathType.NtDeckClassCharaButton, true ), true, false ), ( ClassSelectionButton g ) =>
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_TOGGLE_ON );
                    // g is the clicked button's own GameObject, which is the clone root under the
                    // grid. SelectClass's dark-mask test matches on that.
                    this.SelectClass( g.gameObject, classId );
                }, false, isUsed, false );

                classButtonObj.GetComponent<ClassInfoParts>().InitBySkinId( this.GetSkinId( classId ), classId );
                
                if( firstButtonObj == null && isUsed == false )
                {
                    firstButtonObj = classButtonObj;
                    firstClassId = classId;
                }
            }

            // Called once after all clones are added, so the grid lays them out in one pass.
            _classButtonGrid.Reposition();

            _selectMarkSprite.gameObject.SetActive( firstButtonObj != null );

            if( firstButtonObj != null )
            {
                this.SelectClass( firstButtonObj, firstClassId );
            }

            // 説明文ラベルを触ると、ポップアップを表示するための処理。
            UIEventListener.Get( _selectClassDescriptionLabel.gameObject ).onClick = ( GameObject obj ) => { onClickDescriptionLabel(); };
            //　説明文ラベルに下線を付けて、触れることを明確に示す。
            Battle.View.BattlePlayerView.SetKeyWordColor(_selectClassDescriptionLabel.gameObject);
        }


        /// <summary>
        /// Does nothing when the class is already selected. Otherwise it updates the ids, moves and
        /// replays the mark, refreshes the info, description, character texture and anchors,
        /// restarts the slide-in, swaps the background and darkens every other button.
        /// </summary>
        private void SelectClass( GameObject classButton, int classId )
        {
            int before = _selectClassId;
            int after = classId;
            if( before == after )
            {
                return;
            }

            _selectClassId = after;
            _selectSkinId = GetSkinId( _selectClassId );

            _selectMarkSprite.transform.position = classButton.transform.position;
            _selectMarkTweenAlpha.PlayPingPong( false );

            _selectClassInfo.InitBySkinId( _selectSkinId, _selectClassId );

            // The key pads the class id to four digits, so class 3 reads "Class_Selection_0003".
            // onClickDescriptionLabel builds the same key.
            _selectClassDescriptionLabel.text = Data.SystemText.Get( string.Format( "Class_Selection_{0}", _selectClassId.ToString("D4") ) );

            Cute.ResourcesManager resManager = Cute.Toolbox.ResourcesManager;
            _selectCharaTexture.mainTexture = resManager.LoadObject<Texture>( resManager.GetAssetTypePath( _selectSkinId.ToString(), Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase, true ), true, false );

            bool isTall = m_tallSkinIds.IndexOf(_selectSkinId) == -1 ? false : true;
            // The top anchor gets the pair's x and the bottom anchor gets its y. ResetAnchors and
            // UpdateAnchors then apply the new offsets right away.
            _selectCharaTexture.topAnchor.absolute = (int)( isTall ? _charaTallAnchorPos.x : _charaShortAnchorPos.x);
            _selectCharaTexture.bottomAnchor.absolute = (int)( isTall ? _charaTallAnchorPos.y : _charaShortAnchorPos.y );
            _selectCharaTexture.ResetAnchors();
            _selectCharaTexture.UpdateAnchors();

            GameObject charaObj = _selectCharaTexturePanel.gameObject;
            // Stops any running slide first, so fast repeated clicks restart from the start
            // position instead of stacking tweens.
            iTween.Stop( charaObj );
            charaObj.transform.localPosition = _charaMoveStartPos;
            iTween.MoveTo( charaObj
                          , iTween.Hash(
                                "position", _charaMoveEndPos
                                , "time", _charaMoveTime
                                , "islocal", true
                                , "easetype", _charaMoveEaseType )
                        );
            
            _selectClassBgTexture.mainTexture = resManager.LoadObject<Texture>( resManager.GetAssetTypePath( Global.ClassBgImageNames[ _selectClassId - 1 ], Cute.ResourcesManager.AssetLoadPathType.StoryBackground, true ), true, false ); 

            foreach( Transform child in _classButtonGrid.GetChildList() )
            {
                ClassSelectionButton button = child.GetComponent<ClassSelectionButton>();
                if( button == null )
                {
                    continue;
                }
                // The selected button stays undarkened whether the given object is the grid child
                // itself or a direct child of it. Every other button gets the dark mask.
                button.SetDarkMaskVisible( classButton.transform.parent != child && classButton.transform != child );
            }
        }

        // 説明文ラベルクリック時のポップアップ表示設定
        private void onClickDescriptionLabel()
        {
            // Shows the same description text in an info panel attached to the label.
            Battle.View.BattlePlayerView.CreateInfoPanelNT("Nt_Story_007", Data.SystemText.Get(string.Format("Class_Selection_{0}", _selectClassId.ToString("D4"))),  _selectClassDescriptionLabel);
        }


        /// <summary>
        /// Hands the selection to the deck editor through static fields and switches to it. The
        /// cast to ClanType relies on class ids 1 to 8 matching that enum's values. The footer
        /// texture update is requested only outside offline convention mode.
        /// </summary>
        private void OnDecideButtonClick( GameObject g )
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE_TRANS );
            DeckCardEdit.DeckCardEditUI.CurrentClassType = (CardBasePrm.ClanType)_selectClassId;            
            UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
            if( !Convention.Offline.IsConventionMode )
            {
                param.IsUpdateFooterMenuTexture = true;
            }

            DeckCardEdit.DeckCardEditUI.CurrentDeckName = null;
            UIManager.GetInstance().ChangeViewScene( UIManager.ViewScene.DeckCardEdit, param );
        }

        private StoryLeaderSelectData GetStoryLeaderSelectDataByClassID( int classId )
        {
            // Returns null when no entry has a matching ClassId.
            return Data.StoryLeaderSelect.DataList.Find( ( StoryLeaderSelectData data ) => { return data.ClassId == classId; } );
        }

        /// <summary>
        /// Lists the practice entries for the selected class in a drum-roll dialog. The default is
        /// the first entry not under maintenance, or 0 if all are; for example, with entries
        /// [maintenance, open, open] the default is 1. It returns early if there are no entries.
        /// </summary>
        private void ShowSelectDifficultyDialog()
        {
            int enemyClassId = _selectClassId;

            List<PracticeData> practiceDataList = Data.PracticeDataMgr.GetClassDataList( enemyClassId );
            if( 0 >= practiceDataList.Count )
                return;

            int tutorSelectNo = -1;
            List<string> choicesTexts = new List<string>();
            for( var i = 0; i < practiceDataList.Count; i++ )
            {
                choicesTexts.Add( practiceDataList[ i ].Text );
                if( 0 > tutorSelectNo && practiceDataList[ i ].IsMaintenance == false )
                {
                    tutorSelectNo = i;
                }
            }

            if( 0 > tutorSelectNo )
            {
                tutorSelectNo = 0;
            }

            DialogBase dia = null;

            int selectIndex = tutorSelectNo;
            // Runs on each scroll of the drum roll and greys the decide button while a maintenance
            // entry is highlighted.
            System.Action<int> listChangeHandelr = ( int selectIdx ) =>
            {
                selectIndex = selectIdx;

                UIManager.SetObjectToGrey( dia.button1.gameObject, practiceDataList[ selectIndex ].IsMaintenance );
            };

            dia = DrumrollDialog.Create( choicesTexts, tutorSelectNo, listChangeHandelr );

            dia.SetTitleLabel( Data.SystemText.Get( "Story_0022" ) );
            dia.SetButtonLayout( DialogBase.ButtonLayout.DecisionBtn );

            // Sets up the enemy class and the chosen difficulty before starting the practice
            // request. The callback switches to the battle view whatever result code it receives.
            dia.onPushButton1 = () =>
            {
                DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
                dataMgr.Load();

                dataMgr.SetEnemyCharaId( enemyClassId );

                PracticeData practice = practiceDataList[ selectIndex ];
                dataMgr.LoadEnemyClassData();
                dataMgr.PracticeDifficultyDegreeId = practice.DegreeId;

                dia.CloseWithoutSelect();

                PracticeStartTask task = new PracticeStartTask();
                StartCoroutine( Toolbox.NetworkManager.Connect( task, ( NetworkTask.ResultCode ret ) =>
                {
                    UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                    param.IsShow_CardIntroduction = true;
                    UIManager.GetInstance().ChangeViewScene( UIManager.ViewScene.Battle, param );
                }, null, null, true, false ) );
            };

            dia.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE_TRANS;
        }

        private void OnFinishFadeIn()
        {
        }

        /// <summary>
        /// Opens the deck-code input dialog. The decide button stays disabled until the input is
        /// non-empty. When the deck-code open flag is on, an extra blue button opens the deck
        /// introduction view.
        /// </summary>
        private void OnClickDeckCode(GameObject g)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
            DialogBase nameEditDialog = InputDialog.Create(150, 150, UIInput.KeyboardType.EmailAddress);

            nameEditDialog.InputAreaObjs.labels[2].text = Data.SystemText.Get("Card_0110"); // 下の説明文を設定.

            nameEditDialog.InputAreaObjs.labels[3].text = ""; // デッキコードラベルを初期として空白.

            nameEditDialog.SetTitleLabel(Data.SystemText.Get("Card_0111")); // ポップアップ上部のタイトルを設定.

            // Codes of 16 characters or fewer are looked up on the server; longer ones go to
            // OpenDeckLongCode. A 10-character code is therefore fetched, and a 40-character code
            // is converted locally.
            System.Action OnClickButton = () =>
            {
                string value = nameEditDialog.InputAreaObjs.labels[0].text;
                if (value.Length <= 16)
                {
                    GetDeckDataFromCodeTask task = new GetDeckDataFromCodeTask();
                    task.SetParameter(value);
                    // The same handler name is given for both failure callbacks. It resolves to
                    // the ResultCode overload or the int overload to fit each callback's
                    // signature.
                    UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(task, OnSuccessDeckCodeInfo, OnFailedDeckCodeInfo, OnFailedDeckCodeInfo, false, false));
                }
                else
                {
                    // 長いデッキコードの場合はロングコードURLを開く.
                    OpenDeckLongCode(value);
                }
            };

            if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.DECK_CODE_INTERFACE))
            {
                string urlLongCode = Data.SystemText.Get("Nt_DeckEdit_050");
                string urlMakeDeck = Data.SystemText.Get("Nt_Url_013");

                nameEditDialog.AddButton(DialogBase.ButtonType.Blue, true, urlLongCode);
                nameEditDialog.SetButtonDelegate(OnClickButton, () =>
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                    if (_deckIntroductionPrefab == null)
                    {
                        _deckIntroductionPrefab = Resources.Load("UI/layoutParts/MyPage/DeckIntroduction") as GameObject;
                    }
                    DeckIntroduction.Create(_deckIntroductionPrefab, gameObject, -1, Format.Rotation, true);
                });
            }
            else
            {
                nameEditDialog.SetButtonDelegate(OnClickButton);
            }

            nameEditDialog.SetPanelDepth(2000);

            // Deck Code未入力の場合、Decideボタンをグレーアウト
            nameEditDialog.SetButtonDisable(true, false, false, false);
            // Re-evaluated on each edit: an empty input disables the decide button and any text
            // enables it.
            UIInput deckCodeInput = nameEditDialog.GetComponentInChildren<UIInput>();
            if (deckCodeInput != null)
            {
                deckCodeInput.onChange.Add(new EventDelegate(() =>
                {
                    nameEditDialog.SetButtonDisable(deckCodeInput.value.Length == 0, false, false, false);
                }));
            }

            DeckCardEdit.DeckCardEditUI.CurrentDeckName = null;
        }

        /// <summary>
        /// Runs after a successful code lookup and reads the deck's class from
        /// Data.DeckDataFromDeckCode. In convention mode, a class found in the convention class
        /// list gets an error dialog instead of the success dialog. OpenDeckLongCode applies the
        /// same check to long codes.
        /// </summary>
        void OnSuccessDeckCodeInfo( Cute.NetworkTask.ResultCode errorcode )
        {
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose( false );
            bool isForbiddenClass = false;
            if( _conventionDeckList != null )
            {
                List<int> classList = _conventionDeckList.GetConventionDeckClassList();
                for( int i = 0; i < classList.Count; i++ )
                {
                    if( classList[i] == Data.DeckDataFromDeckCode.clan_id )
                    {
                        isForbiddenClass = true;
                        break;
                    }
                }
            }

            if( isForbiddenClass )
            {
                dialog.SetTitleLabel( Data.SystemText.Get( "ErrorHeader_10002" ) );
                dialog.SetText( Data.SystemText.Get( "Arena_0067" ), false );
                dialog.SetButtonLayout( DialogBase.ButtonLayout.OkBtn );
                dialog.SetPanelDepth( 2000 );
                dialog.SetSize( DialogBase.Size.M );
                dialog.OnClose = () =>
                {
                    DeckCardEdit.DeckCardEditUI.CurrentDeckName = null;
                };
            }
            else
            {
                showCreateDeckSuccess( dialog );
            }
        }

        /// <summary>
        /// Both failure overloads only clear the pending deck name; neither shows a dialog.
        /// </summary>
        void OnFailedDeckCodeInfo( Cute.NetworkTask.ResultCode errorcode )
        {
            DeckCardEdit.DeckCardEditUI.CurrentDeckName = null;
        }

        void OnFailedDeckCodeInfo( int errorcode )
        {
            DeckCardEdit.DeckCardEditUI.CurrentDeckName = null;
        }

        /// <summary>
        /// Called when the success dialog starts closing. It builds a complete Max-format deck from
        /// the fetched class and card ids, with an empty name and a fixed sleeve id. It passes that
        /// deck with the custom deck found at CurrentDeckId and the current format to the editor,
        /// then switches view.
        /// </summary>
        void ChangeViewFromDeckCode()
        {
            DeckData deck = new DeckData( Format.Max, DeckAttributeType.Invalid );

            deck.SetDeckClassID( Data.DeckDataFromDeckCode.clan_id );
            deck.SetDeckName( "" );
            deck.SetDeckSleeveID( 3000011 );
            deck.SetDeckIsComplete( true );
            // ToList gives the deck its own list instead of sharing the array held in
            // Data.DeckDataFromDeckCode.
            deck.SetCardIdList( Data.DeckDataFromDeckCode.card_ids.ToList(), false );

            DeckData oldDeck = GameMgr.GetIns().GetDataMgr().CurrentDeckListParamData.GetDeckByAttribute( DeckAttributeType.CustomDeck,
                DeckCardEdit.DeckCardEditUI.CurrentDeckId, Data.CurrentFormat );
            DeckCardEdit.DeckCardEditUI.SetBuildDeckEditParameter( deck, null, oldDeck );
            UIManager.GetInstance().ChangeViewScene( UIManager.ViewScene.DeckCardEdit );
        }

        /// <summary>
        /// Fetches the player's decks in all formats and shows them for copying. In convention mode
        /// the list gets DeckSelectHandler, which marks forbidden-class decks as not selectable.
        /// Otherwise no handler is given and a different first flag is passed.
        /// </summary>
        public void OnClickCopy( GameObject g )
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_COMMON_BUTTON );

            // ManageからDeckCodeのページを開いた場合の対策
            GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.None;

            DialogBase dialog = null;
            DeckInfoTask task = new DeckInfoTask();
            task.SetParameter( Format.All );

            UIManager.GetInstance().StartCoroutine( Toolbox.NetworkManager.Connect( task, ( NetworkTask.ResultCode result ) =>
            {
                if( _conventionDeckList != null )
                {
                    DeckListDialog dialogDeckList = DeckListDialog.CreateDeckDialogAllFormat(task.DisplayDeckListParamData, returnDeckSelect, Data.SystemText.Get("Card_0109"), null, DeckSelectHandler, false, false, false);
                    dialog = dialogDeckList.Dialog;
                }
                else
                {
                    DeckListDialog dialogDeckList = DeckListDialog.CreateDeckDialogAllFormat(task.DisplayDeckListParamData, returnDeckSelect, Data.SystemText.Get("Card_0109"), null, null, true, false, false);
                    dialog = dialogDeckList.Dialog;
                }
                // Called on whichever dialog branch ran, so both deck lists get the same depth.
                dialog.SetPanelDepth( 12 );

                // コピーデッキの場合は名前は始めから入っている
                DeckCardEdit.DeckCardEditUI.CurrentDeckName = null;
            }, null, null, true, false) );
        }
        /// <summary>
        /// Only handed to the deck list when _conventionDeckList is non-null, which is what lets
        /// this method read it without a null check. A deck whose class is in the convention list
        /// gets a label and _notSelect set. Any other deck gets a default customisation.
        /// </summary>
        public DeckListMenuUI.DeckFrameCustomise DeckSelectHandler( DeckData deck )
        {
            DeckListMenuUI.DeckFrameCustomise deckFrameCustomise;
            deckFrameCustomise = new DeckListMenuUI.DeckFrameCustomise();

            bool isForbiddenClass = false;
            List<int> classList = _conventionDeckList.GetConventionDeckClassList();

            for( int i = 0; i < classList.Count; i++ )
            {
                if( classList[i] == deck.GetDeckClassID() )
                {
                    isForbiddenClass = true;
                    break;
                }
            }
            if( isForbiddenClass )
            {
                deckFrameCustomise.SetText(Data.SystemText.Get("RoomBattle_0085"), LabelDefine.TEXT_COLOR_NORMAL);
                deckFrameCustomise._notSelect = true;
                return deckFrameCustomise;
            }

            return deckFrameCustomise;
        }


        /// <summary>
        /// Called with the chosen deck. It shows a copy confirmation that embeds a DeckCopyDialog
        /// with the deck's name. Confirming sets the copy source and the skin/sleeve preference,
        /// closes the list dialog and opens the editor with the builder and auto-create flags
        /// cleared.
        /// </summary>
        private void returnDeckSelect(DialogBase dialogDeckList,  DeckData deck )
        {
            SystemText sysText = Data.SystemText;

            DeckCopyDialog deckCopyDialog = GameObject.Instantiate( _deckCopyDialogPrefab.gameObject ).GetComponent<DeckCopyDialog>();
            deckCopyDialog.SetText( sysText.Get( "Card_0112", new string[] { deck.GetDeckName() } ) );

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose( false );
            dialog.SetTitleLabel( sysText.Get( "Card_0121" ) );
            dialog.SetObj( deckCopyDialog.gameObject );
            dialog.SetButtonLayout( DialogBase.ButtonLayout.BlueBtn_CancelBtn );
            dialog.SetButtonText( sysText.Get( "Card_0122" ) );
            dialog.onPushButton1 = () =>
            {
                DeckCardEdit.DeckCardEditUI.CopySrcDeckData = deck;
                DeckCardEdit.DeckCardEditUI.IsCopySkinAndSleeve = PlayerPrefsWrapper.GetBool( PlayerPrefsWrapper.IS_COPY_SLEEVE_AND_SKIN );
                dialogDeckList.CloseWithoutSelect();
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.DeckCardEdit);

                // コピーデッキの場合は名前は始めから入っている
                DeckCardEdit.DeckCardEditUI.CurrentDeckName = null;

                // Cleared so a copy is not treated as a builder-created deck.
                DeckCardEdit.DeckCardEditUI.IsCreatedByBuilder = false;

                // 自動作成専用
                DeckCardEdit.DeckCardEditUI.IsCreateAuto = false;
            };
            dialog.SetPanelDepth( 100 );

            dialog.name = "CopyTutorialDialog";

            // The confirmation is passed to the tutorial manager so that page can be shown over
            // this dialog.
            Tutorial.NtTutorialMgr.Instance.OpenTutorialByPageId( Tutorial.NtTutorialPageId.CopyDialongConfirm, dialog );
        }

        /// <summary>
        /// Starts the SDK's QR scan with an empty argument and clears the pending deck name.
        /// Nothing in this method reads a scan result.
        /// </summary>
        private void OnClickDeckQRCode(GameObject g)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            BrivoRix.Unity3d.SdkU3d.ntScannerQRCode("");

            DeckCardEdit.DeckCardEditUI.CurrentDeckName = null;
        }

        /// <summary>
        /// Builds a web-view input dialog from _deckCodeInputPrefab and stores its parts in
        /// _deckCodeInput for focus refreshes. Offline, it closes at once and shows an error.
        /// Online, it opens the deck-making URL after a 0.4 second delay. Its decide button applies
        /// the same 16-character rule as OnClickDeckCode.
        /// </summary>
        private void OnClickDeckCodeNew(GameObject g)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.XL);
            dialog.InputAreaObjs = NGUITools.AddChild(dialog.gameObject, _deckCodeInputPrefab.gameObject).GetComponent<NguiObjs>();
            _deckCodeInput = dialog.InputAreaObjs;

            UIInput deckCodeInput = dialog.GetComponentInChildren<UIInput>();

            UIInputWizard[] uiInputWizards = dialog.InputAreaObjs.GetComponentsInChildren<UIInputWizard>(true);
            if (uiInputWizards != null)
            {
                EventDelegate delegate2 = new EventDelegate(UIManager.GetInstance(), "OnTouchScreenKeyboardClose");
                // Every input gets the same delegate, which passes 150 to the keyboard-close
                // handler; 150 is also the character limit set on each field.
                delegate2.parameters[0].value = 150;
                for (int index = 0; index < uiInputWizards.Length; index++)
                {
                    UIInputWizard inputArea = uiInputWizards[index];
                    inputArea.keyboardType = UIInput.KeyboardType.EmailAddress;
                    inputArea.characterLimit = 150;
                    inputArea.onSubmit.Add(delegate2);
                    inputArea.onDeselect.Add(delegate2);
                }
            }

            dialog.SetTitleLabel(string.Empty);
            dialog.SetAnchors();
            dialog.SetDepthAndSortingOrder(4500, 1);
            dialog.SetBackViewLayer(LayerMask.NameToLayer("SystemUI"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.NONE);
            dialog.InputAreaObjs.objs[0].GetComponent<UIWidget>().SetAnchor(dialog.WindowSprite.gameObject);

            // webviewのDialogを設定
            UIManager.GetInstance().WebViewHelper.SetWebViewDialog(dialog);

            // Resizes the web view's touch collider to 1100 by 510, centred 40 units down, to fit
            // this dialog.
            WebViewScreen webViewScreen = Cute.WebViewManager.getInstance().m_WebViewScreen;
            webViewScreen.CurBoxCollider.size = new Vector2(1100, 510);
            webViewScreen.CurBoxCollider.center = new Vector2(0, -40.0f);

            // ネットワークチェック
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // Silences the close sound and fires the close-without-select callbacks before
                // closing, so closing here behaves like a cancel.
                dialog.CloseSe = Se.TYPE.NONE;
                dialog.onCloseWithoutSelect.Call();
                dialog.Close();

                ErrorDialog.Dialog.Create("WEBVIEW_OPEN_FAIL");
            }
            else
            {
                StartCoroutine(Timer.DelayMethod(0.4f, () =>
                {
                    // 非同期でdestroyされるので確実に起こるようにする。
                    if (UIManager.GetInstance().WebViewHelper.IsWebViewDestroyed())
                    {
                        // Skips opening the page when the web view was already destroyed during
                        // the 0.4 second wait.
                        return;
                    }

                    string openUrl = Data.SystemText.Get("Nt_Url_013");
                    // Appends a timestamp query so each open requests a distinct URL.
                    openUrl += "?v=" + TimeUtil.GetTimeStamp(true);
                    Cute.WebViewManager.getInstance().OpenWeb(openUrl);

                    dialog.Close();  // メッセージ消す
                }));
            }

            // コード入力を戻す.
            System.Action returnCodeInput = () =>
            {
                // Reads the entered code from labels[0] when the decide button is pressed, not
                // when the dialog opens.
                string value = dialog.InputAreaObjs.labels[0].text;
                if (value.Length <= 16)
                {
                    GetDeckDataFromCodeTask task = new GetDeckDataFromCodeTask();
                    task.SetParameter(value);
                    UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(task, OnSuccessDeckCodeInfo, OnFailedDeckCodeInfo, OnFailedDeckCodeInfo, false, false));
                }
                else
                {
                    // 長いデッキコードの場合はロングコードURLを開く.
                    OpenDeckLongCode(value);
                }
            };

            // Decideボタン
            dialog.InputAreaObjs.buttons[2].onClick.Add(new EventDelegate(() =>
            {
                // Submits first and closes second; the dialog's labels are read inside
                // returnCodeInput before Close runs.
                returnCodeInput();
                dialog.Close();
            }));

            dialog.SetPanelDepth(2000);

            // デフォルトのペーストボタンはグレーアウト
            UIManager.SetObjectToGrey(dialog.InputAreaObjs.buttons[1].gameObject, !CheckClipboard());

            // The decide button starts grey when the input is empty. Each edit updates it and also
            // shows labels[7] only while the input is empty.
            if (deckCodeInput != null)
            {
                // コードが未入力の場合は、Decideボタングレイアウト
                UIManager.SetObjectToGrey(dialog.InputAreaObjs.buttons[2].gameObject, deckCodeInput.value.Length == 0);
                deckCodeInput.onChange.Add(new EventDelegate(() =>
                {
                    dialog.InputAreaObjs.labels[7].gameObject.SetActive(deckCodeInput.value.Length == 0);
                    UIManager.SetObjectToGrey(dialog.InputAreaObjs.buttons[2].gameObject, deckCodeInput.value.Length == 0);
                }));

                // ペースト
                dialog.InputAreaObjs.buttons[1].onClick.Add(new EventDelegate(() =>
                {
                    // Pasting does nothing when the clipboard is empty. Otherwise it overwrites
                    // the input, which fires the onChange handler above.
                    string pasteString = BrivoRix.Unity3d.SdkU3d.GetStringFromClipboard();
                    if (!string.IsNullOrEmpty(pasteString))
                    {
                        deckCodeInput.value = pasteString;
                    }
                }));
            }

            DeckCardEdit.DeckCardEditUI.CurrentDeckName = null;
        }

        bool CheckClipboard()
        {
            // クリップボードの中身を取得.
            string pasteString = BrivoRix.Unity3d.SdkU3d.GetStringFromClipboard();

            // クリップボードから取得したデッキコードが条件を満たしているのか確認、満たしていたらペーストできる
            return CanPasteString(pasteString);
        }

        /// <summary>
        /// Pasting is allowed only for 4 to 150 characters made of letters, digits, '_' or '-'. For
        /// example, "ab" fails on length, "abc-123" passes and "abc 123" fails on the space.
        /// </summary>
        bool CanPasteString(string pasteStr)
        {
            if (string.IsNullOrEmpty(pasteStr))
            {
                // 入っていない場合はペーストできない.
                return false;
            }
            if (pasteStr.Length < 4 || pasteStr.Length > 150)
            {
                // 長さが条件を満たさなかった場合、ペーストできない.
                return false;
            }

            // 英数字以外を含まないかチェック.
            char[] chars = pasteStr.ToCharArray();
            // char.IsLetterOrDigit also accepts non-ASCII letters and digits, so those pass this
            // check too.
            foreach (char c in chars)
            {
                if (!char.IsLetterOrDigit(c) && !c.Equals('_') && !c.Equals('-'))
                {
                    // 英数字以外が含まれていた場合は、ペーストできない.
                    return false;
                }
            }
            return true;
        }

        void OnApplicationFocus(bool isFocus)
        {
            // Unity calls this when the app gains or loses focus. On regaining focus, the paste
            // button is refreshed because the clipboard may have changed while the app was in the
            // background.
            if (isFocus && _deckCodeInput != null)
            {
                // クリップボードの中身を取得.
                UIManager.SetObjectToGrey(_deckCodeInput.buttons[1].gameObject, !CheckClipboard());
            }
        }

        /// <summary>
        /// A long code must start with "AADE". Otherwise an exception is thrown, which the catch
        /// below turns into the error dialog, as it does for any exception from the conversion. The
        /// four prefix characters are cut off before the rest is used: "AADExyz" passes "xyz".
        /// </summary>
        private void OpenDeckLongCode(string deck_code)
        {
            try
            {
                if (!deck_code.StartsWith("AADE"))
                {
                    throw new System.ArgumentNullException("deck_code : " + deck_code);
                }

                BrivoRix.NtDRPF.UseDeckLongCode(deck_code.Substring(4));
                DeckBuilder.GetDeckDataFromCode result = Zenvalor.NtDeckLongCode.ConvToCardList(deck_code.Substring(4));

                Data.DeckDataFromDeckCode.clan_id = result.clan_id;
                // Fills the same shared data a server lookup would, so the check below and
                // ChangeViewFromDeckCode work the same for long codes.
                Data.DeckDataFromDeckCode.card_ids = result.card_ids;

                DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);

                bool isForbiddenClass = false;
                if (_conventionDeckList != null)
                {
                    List<int> classList = _conventionDeckList.GetConventionDeckClassList();
                    for (int i = 0; i < classList.Count; i++)
                    {
                        if (classList[i] == Data.DeckDataFromDeckCode.clan_id)
                        {
                            isForbiddenClass = true;
                            break;
                        }
                    }
                }

                if (isForbiddenClass)
                {
                    dialog.SetTitleLabel(Data.SystemText.Get("ErrorHeader_10002"));
                    dialog.SetText(Data.SystemText.Get("Arena_0067"), false);
                    dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                    dialog.SetPanelDepth(2000);
                    dialog.SetSize(DialogBase.Size.M);
                    dialog.OnClose = () =>
                    {
                        DeckCardEdit.DeckCardEditUI.CurrentDeckName = null;
                    };
                }
                else
                {
                    showCreateDeckSuccess(dialog);
                }
            }
            catch (System.Exception)
            {
                // □Dialog作成.
                DialogBase errorDialog = UIManager.GetInstance().CreateDialogClose(false);
                // Every failure in the try block, whatever its type, ends at this one error
                // dialog.
                errorDialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                errorDialog.SetTextAlignment(NGUIText.Alignment.Center);
                errorDialog.SetSize(DialogBase.Size.S);
                errorDialog.SetPanelDepth(500);

                // 表示文言の設定.
                errorDialog.SetTitleLabel(Data.SystemText.Get("Nt_DeckEdit_048"));
                errorDialog.SetText(Data.SystemText.Get("Nt_DeckEdit_049"), false);
            }
        }
        /// <summary>
        /// Turns the given dialog, or a new one if null, into the deck-created dialog. Its
        /// OnCloseStart runs ChangeViewFromDeckCode, so dismissing it opens the editor. It adds a
        /// toggle that starts from the user's foil preference and sends an update on every change.
        /// </summary>
        private void showCreateDeckSuccess(DialogBase dialog)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
            if (dialog == null)
            {
                dialog = UIManager.GetInstance().CreateDialogClose(false);
            }
            dialog.SetTitleLabel(Data.SystemText.Get("Card_0142"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.OnCloseStart = ChangeViewFromDeckCode;
            dialog.SetPanelDepth(2000);
            GameObject prefebInfo = (GameObject)Instantiate(Cute.Toolbox.ResourcesManager.LoadObject<GameObject>("UI/NtLabelToggleDialogPart", false, false));
            NguiObjs parts = prefebInfo.GetComponent<NguiObjs>();
            if (parts != null)
            {
                parts.labels[0].text = Data.SystemText.Get("Card_0115");
                parts.labels[1].text = Data.SystemText.Get("Card_0207");
                parts.toggles[0].value = Data.Load.data._userConfig.IsFoilPreferred;
                parts.toggles[0].onChange.Add(new EventDelegate(() => { DeckCardEdit.DeckCardEditUI.SendConfigUpdateFoilPreferred(parts.toggles[0].value); }));
            }
            dialog.SetObj(prefebInfo);
        }
    }
}
