/*
 * Drives the two-pick draft flow inside a room. It fades the room panel out and resets the deck on
 * the server through the own player controller. It then instantiates a class selector and a card
 * selector from prefabs and parents them under this object. The class selector calls back into
 * ClassDecide, which resolves a skin id and switches to the card selector, and BackRoomScene
 * reverses the layout and fades the room back in. Watch mode is set when the own controller is not
 * a PlayerControllerForOwn; it disables the buttons and the card list. DeckCreateFlag marks the
 * span from starting the flow to returning, and the exit handlers use it to decide whether to
 * abort.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.RoomMatch
{
    public class OCFastRoomTwoPickDeckSelect : MonoBehaviour
    {
        /// <summary>
        /// Set true when either move-to-select method starts and false in BackRoomScene;
        /// OnMyExitRoom acts only while it is true, and OnEnemyExitRoom aborts the draft only while
        /// it is true.
        /// </summary>
        [HideInInspector]
        public bool DeckCreateFlag = false;
        /// <summary>部屋シーンクラス</summary>
        [SerializeField]
        protected RoomSingleDeckUIBase _roomUIClass;

        /// <summary> クラス選択プレハブ </summary>
        [SerializeField]
        protected GameObject _classSelectPrefab;

        /// <summary> カード選択プレハブ </summary>
        [SerializeField]
        protected GameObject _cardSelectPrefab;

        //  カードデッキリストオブジェクト
        [SerializeField]
        protected GameObject _RootObject;


        /// <summary>
        /// Indicator objects for each player; SetAliveCheck stacks them vertically and returns
        /// early if either reference is missing.
        /// </summary>
        [SerializeField]
        protected GameObject _mineAliveCheck;
        [SerializeField]
        protected GameObject _enemyAliveCheck;

        /// <summary> 再構築ボタン </summary>
        [SerializeField]
        private UIButton _twoPickDeckReCreateButton;

        /// <summary> ドラフトセレクタのハンドル </summary>
        protected RoomClassSelect _classSelectClass;

        /// <summary> カードセレクタのハンドル </summary>
        protected RoomCardSelect _cardSelectClass;

        /// <summary> 選択したクラスID </summary>
        [HideInInspector]
        public int SelectClassId { get; set; }

        /// <summary> 選択したスキンID </summary>
        [HideInInspector]
        public int SelectSkinId { get; set; }


        //  ルートポジション
        [SerializeField]
        protected GameObject _topAnchorObject;

        /// <summary>
        /// True from CreateGameObject until DestroyTwoPickObject runs.
        /// </summary>
        public bool IsCreateObject { get; private set; }

        /// <summary> 観戦モード </summary>
        protected bool _isWatch;

        /// <summary>
        /// Local position the room ID object takes under the top anchor while the draft screens are
        /// shown; BackRoomScene restores the room UI's default position instead.
        /// </summary>
        protected static readonly Vector3 ROOM_ID_POSITION = new Vector3(447, -256, 0);

        /// <summary>
        /// 初期化コルーチン
        /// </summary>
        private Coroutine _initCoroutine = null;
        /// <summary>
        /// Seconds used for every alpha tween in this class and for the wait before the room panel
        /// is deactivated.
        /// </summary>
        protected const float IN_FADE_TIME = 0.5f;

        /// <summary>
        /// Local Y of an alive-check indicator when it is shown alone, or of the lower one when
        /// both are shown; the upper one of a pair uses the value below.
        /// </summary>
        protected const float ALIVE_CHECK_OBJECT_DEFAULT_Y = -280;
        protected const float ALIVE_CHECK_OBJECT_UP_Y = -213;
        public enum ePlayer
        {
            Mine,
            Enemy,
        };

        /// <summary>
        /// Runs once per MoveFromRoomToClassSelect call. For a playing client without recovery
        /// data, it chains two server requests and waits on each by polling a shared flag once per
        /// frame, then builds the selection objects. When recovery data is passed, both server
        /// steps are skipped and the class candidates come from that data.
        /// </summary>
        private IEnumerator InitCoroutine(OpenRoomBattleGetRecoveryParamTask recoveryRoom = null)
        {
            // 通知中のフレームに表示した時の絵面が気持ち悪いので一旦非表示にする
            UIManager.GetInstance().createInSceneCenterLoading(false, false, true);

            RoomBase.StartDialogLoading();
            UIManager.GetInstance().ShowFooterMenu(false);
            // Shared by both requests below; each wait loop exits only after the matching success
            // callback sets it, and StopInit is the way to end the coroutine from outside while it
            // waits.
            bool taskSuccesFlag = false;
            PlayerControllerForOwn PlayerOwn = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
            if ( PlayerOwn != null && recoveryRoom == null )
            {
                // On failure only the dialog loading is closed; the flag is not set.
                System.Action OnFailed = () =>
                {
                    RoomBase.FinishDiloagLoading();
                };

                //	deckのリセットを行わせます
                PlayerOwn.SendDeckReset(
                    SuccessFunction: () =>
                {
                    taskSuccesFlag = true;
                },
                    onFailed: OnFailed
                    );

                // Replaced while the reset request is in flight, so later reads of
                // Data.RoomTwoPickInfo in this flow see the new object.
                Data.RoomTwoPickInfo = new RoomTwoPickInfo();

                while ( taskSuccesFlag == false ) yield return null;

                // Cleared before reuse; without it the second wait loop would exit at once on the
                // first request's success.
                taskSuccesFlag = false;

                //	初期化だと下で起動した瞬間のconnectIDが0になって、サーバ側のデータとして増えないから、
                //	今make_deckが積立てたパケットを送信します

                PlayerOwn.Send2PickBeginDeckCreateAPIAfterEmit(
                    SuccessFunction: () => { taskSuccesFlag = true; },
                    onFailed: OnFailed
                    );

                while ( taskSuccesFlag == false ) yield return null;
            }

            UIManager.GetInstance().createInSceneCenterLoading(false, false, true);

            // Cleared so values from an earlier draft do not linger until ClassDecide sets them
            // again.
            SelectClassId = 0;
            SelectSkinId = 0;

            // エミット送信
            if(RoomBase.ConnectController != null)
            {
                //JOBデータ再設定	APIではなく、エミットを送る。
                RoomBase.ConnectController.OwnCtrl.SelectDeckOpen();
            }

            // Runs for both fresh and recovery starts; a non-null recoveryRoom overrides the class
            // candidates.
            CreateGameObject(recoveryRoom);

            RoomBase.FinishDiloagLoading();

            // The caller fades the room panel to zero alpha over the same duration, so the panel
            // is deactivated only once that fade has had time to finish.
            yield return new WaitForSeconds(IN_FADE_TIME);
            _roomUIClass.RoomBasePanel.gameObject.SetActive(false);

            UIManager.GetInstance().closeInSceneCenterLoading(true);
        }

        /// <summary>
        /// クラス・カード選択オブジェクト生成
        /// </summary>
        private void CreateGameObject(OpenRoomBattleGetRecoveryParamTask recoveryRoom = null)
        {

            // Removes the selectors of any earlier run before new ones are made, so repeated calls
            // do not stack objects.
            DestroyTwoPickObject();

            IsCreateObject = true;

            // Any own controller that is not a PlayerControllerForOwn is treated as spectating.
            if ( RoomBase.ConnectController.OwnCtrl is PlayerControllerForOwn )
            {
                _isWatch = false;
            }
            else
            {
                _isWatch = true;
            }

            //	RoomIDが非同期抽選（タグの補充）中にoffonすると、プレハブの初期値に戻ってしまいます。
            //	なのでRoomIDを2Pick画面で使うための下準備です
            _roomUIClass.RoomIDBaseObject.transform.parent = _topAnchorObject.transform;
            _roomUIClass.RoomIDBaseObject.transform.localPosition = ROOM_ID_POSITION;
            _roomUIClass.RoomIDBaseObject.SetActive(false);
            _roomUIClass.RoomIDBaseObject.SetActive(true);

            // The selector component is added at runtime to the instantiated prefab, placed at
            // zero offset with unit scale, and wired to ClassDecide as its decision callback.
            GameObject classSelectObject = GameObject.Instantiate(_classSelectPrefab);
            _classSelectClass = classSelectObject.AddComponent<RoomClassSelect>();
            _classSelectClass.transform.parent = this.transform;
            _classSelectClass.transform.localPosition = Vector3.zero;
            _classSelectClass.transform.localScale = Vector3.one;
            _classSelectClass.ParentObject = this._roomUIClass.gameObject;
            _classSelectClass.LoadAssetList = _roomUIClass.RoomResourcePathList;
            _classSelectClass.DecideAction = this.ClassDecide;
            _classSelectClass.isWatch = _isWatch;
            _classSelectClass.UIBase = _roomUIClass.UIBase;
            _classSelectClass.Init(_roomUIClass.TopBar);
            _roomUIClass.UiCardList.RemoveData();

            // Candidates already held in Data are applied first; in chaos format the chaos
            // character data is used instead of the class id list.
            if (Data.RoomTwoPickInfo.candidateClassIds != null)
            {
                if ( RoomBase.ConnectController.IsChaosFormat )
                {
                    _classSelectClass.SetChaosChara(Data.RoomTwoPickInfo.CandidateChaos.CharaData);
                }
                else
                {
                    _classSelectClass.setClass(Data.RoomTwoPickInfo.candidateClassIds);
                }
            }

            // Applied after the block above, so recovery candidates win: three class ids when
            // CandidateClass is present, otherwise the chaos characters.
            if ( recoveryRoom != null )
            {
                if ( recoveryRoom.CandidateClass != null )
                {
                    int[] classIds =
                    {
                        recoveryRoom.CandidateClass.classId1
                        , recoveryRoom.CandidateClass.classId2
                        , recoveryRoom.CandidateClass.classId3
                    };
                    _classSelectClass.setClass(classIds);
                }
                else if ( recoveryRoom.CandidateChaos != null )
                {
                    _classSelectClass.SetChaosChara( recoveryRoom.CandidateChaos.CharaData );
                }
            }

            // 30枚表示する
            _roomUIClass.UiCardList.SetMaxCardNum(30);

            // The card selector is built now but kept inactive until CardSelectInit activates it
            // after a class is decided.
            GameObject cardSelectObject = GameObject.Instantiate(_cardSelectPrefab);
            _cardSelectClass = cardSelectObject.AddComponent<RoomCardSelect>();
            _cardSelectClass.transform.parent = this.transform;
            _cardSelectClass.transform.localPosition = Vector3.zero;
            _cardSelectClass.transform.localScale = Vector3.one;
            _cardSelectClass.UiCardList = _roomUIClass.UiCardList;
            _cardSelectClass.UiCardDetail = _roomUIClass.CardDetail;

            cardSelectObject.gameObject.SetActive(false);

            // Spectators get the same objects, but with the card list, card detail, buttons and
            // titles switched off.
            if (_isWatch == true)
            {
                _roomUIClass.UiCardList.SetActive(false);
                _roomUIClass.CardDetail.gameObject.SetActive(false);
                _classSelectClass.IsButtonEnable = false;
                _classSelectClass.TitleObjectEnable(false);
                _cardSelectClass.isWatch = true;
                _cardSelectClass.IsButtonEnable = false;
                _cardSelectClass.IsTitleEnable = false; // タイトル表示しない
            }

            TweenAlpha.Begin(_RootObject, IN_FADE_TIME, 1.0f);
        }

        /// <summary> 2Pickバトルボタン押したとき </summary>
        [SerializeField]
        protected void OnClickTwoPickDeckButton()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            MoveFromRoomToClassSelect();
        }

        /// <summary> 状態遷移:部屋→クラス選択 </summary>
        public void MoveFromRoomToClassSelect(OpenRoomBattleGetRecoveryParamTask recoveryRoom = null)
        {
            // ルームシーン非表示
            TweenAlpha.Begin(_roomUIClass.RoomBasePanel.gameObject, IN_FADE_TIME, 0.0f);

            // Set before the coroutine starts, so an exit event that arrives during initialisation
            // is handled as an abort.
            DeckCreateFlag = true;
            // The handle is kept so StopInit can stop this coroutine.
            _initCoroutine = StartCoroutine(InitCoroutine(recoveryRoom));
        }

        /// <summary>
        /// エクストラの選択状態から復帰:２P用
        /// </summary>
        public void MoveFromRoomToCardSelect(int inClassId)
        {
            // 悪いと思いながら似たようなコードを放り込んでいく。
            UIManager.GetInstance().ShowFooterMenu(false);
            // ルームシーン非表示
            TweenAlpha.Begin(_roomUIClass.RoomBasePanel.gameObject, IN_FADE_TIME, 0.0f);

            DeckCreateFlag = true;

            // Skips the server requests and the class choice: the selectors are built and
            // ClassDecide is called directly with the stored chaos id, which picks the chaos skin
            // when that id is not zero.
            CreateGameObject();
            ClassDecide(inClassId, Data.RoomTwoPickInfo.CandidateChaos.SelectedChaosId);
        }

        /// <summary> 状態遷移:クラス選択だけ </summary>
        public void MoveFromClassToCardSelect()
        {
            _classSelectClass.GotoCardSelect();
        }

        /// <summary> 次のカードを表示する　ピックを反映させる </summary>
        public void NextCardSelect( TwoPickCardSelectBase.PICK_SIDE inPickSide )
        {
            _cardSelectClass.NextCardSelect(inPickSide);
        }

        /// <summary>
        /// Forwards the card selector's own flag, so CreateGameObject must have run first.
        /// </summary>
        public bool IsFirstCardDisp()
        {
            return _cardSelectClass.IsFirstCardDisp;
        }

        /// <summary>
        /// クラス・カード選択完了
        /// </summary>
        public void DeckSelectComplete()
        {
            BackRoomScene();
        }

        /// <summary>
        /// 相手が部屋から居なくなった
        /// </summary>
        public void OnEnemyExitRoom()
        {
            // Nothing is done without a connection, and outside the two-pick format both steps
            // below are skipped.
            if (RoomBase.ConnectController == null)
            {
                return;
            }

            // ２ピック
            if (RoomBase.ConnectController.IsTwoPick)
            {
                // Only during a draft: the init coroutine is stopped, open dialogs are replaced by
                // a notice built from system text keys, and the room is restored.
                if (DeckCreateFlag)
                {
                    // 初期化中
                    StopInit();

                    _roomUIClass.CloseAllDialog();
                    _roomUIClass.CreateDialog(Data.SystemText.Get("Common_0021"), Data.SystemText.Get("RoomBattle_0048"));

                    BackRoomScene();
                }

                //	相手がいなくなる時も、プレビューが表示されているかもしれない
                _roomUIClass.CardDetail.Hide();
                _roomUIClass.DeckViewClose();
            }
        }

        /// <summary>
        /// 自分が部屋から居なくなった
        /// </summary>
        public void OnMyExitRoom()
        {
            // Unlike OnEnemyExitRoom, this does nothing unless a draft is in progress.
            if (DeckCreateFlag)
            {
                // 初期化中
                StopInit();

                // 非アクティブにしないとカードデータが切り替わっているところを見える可能性がある
                if (_cardSelectClass != null)
                {
                    _cardSelectClass.UiCardList.SetActive(false);

                    if (_cardSelectClass.UiCardDetail != null)
                    {
                        _cardSelectClass.UiCardDetail.gameObject.SetActive(false);
                    }
                }

                BackRoomScene();
            }
        }

        /// <summary>
        /// ルームシーンに戻る
        /// </summary>
        private void BackRoomScene()
        {
            // Undoes CreateGameObject: the selectors are removed and the room ID object goes back
            // under the room UI at its default position.
            DestroyTwoPickObject();

            _roomUIClass.RoomIDBaseObject.transform.parent = _roomUIClass.transform;
            _roomUIClass.RoomIDBaseObject.transform.localPosition = _roomUIClass.RoomIDBaseObjectDefaultPosition;

            // Toggled off and on after the reparenting, as in CreateGameObject.
            _roomUIClass.RoomIDBaseObject.SetActive(false);
            _roomUIClass.RoomIDBaseObject.SetActive(true);

            // The panel was deactivated at the end of InitCoroutine, so it has to be active again
            // before the fade-in can show it.
            _roomUIClass.RoomBasePanel.gameObject.SetActive(true);

            TweenAlpha.Begin(_roomUIClass.RoomBasePanel.gameObject, IN_FADE_TIME, 1.0f);
            TweenAlpha.Begin(_RootObject, IN_FADE_TIME, 0.0f);

            UIManager.GetInstance().ShowFooterMenu(true);

            DeckCreateFlag = false;

            // Only the handle is dropped here; callers that need the coroutine halted call
            // StopInit first.
            _initCoroutine = null;
        }

        /// <summary>
        /// 2Pick用オブジェクト削除
        /// </summary>
        private void DestroyTwoPickObject()
        {
            IsCreateObject = false;

            if (_classSelectClass != null)
            {
                _roomUIClass.UiCardList.SetActive(false);
                if (_roomUIClass.CardDetail != null)
                {
                    _roomUIClass.CardDetail.Hide();
                }

                // The class selector is destroyed directly, while the card selector is given its
                // own StartDestory call.
                GameObject.Destroy(_classSelectClass.gameObject);
            }

            if (_cardSelectClass != null)
            {
                _cardSelectClass.StartDestory();
            }
        }

        /// <summary> ドラフトクラス決定コールバック </summary>
        protected void ClassDecide(int classId, int chaosId)
        {
            // Skin id source by case: a player picking with chaosId 0 gets the skin from that
            // class's character parameters, a chaos pick uses the selected chaos character, and a
            // spectator uses the character recorded in Data.TwoPickInfo.
            SelectClassId = classId;

            if (_isWatch == true)
            {
                int selectedCharaId = Data.TwoPickInfo.classInfo.selectedCharacterId;
                SelectSkinId = GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(selectedCharaId).skin_id;
            }
            else
            {
                if ( chaosId != 0 )
                {
                    var candidateChao = Data.RoomTwoPickInfo.CandidateChaos;
                    SelectSkinId = GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(candidateChao.SelectedCharaId).skin_id;
                }
                else
                {
                    SelectSkinId = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(SelectClassId).skin_id;
                }
            }

            CardSelectInit();
        }

        /// <summary> ドラフトカード選択初期化 </summary>
        public void CardSelectInit()
        {
            // Swaps the visible selector, and Init runs only after the card selector is active.
            _classSelectClass.gameObject.SetActive(false);
            _cardSelectClass.gameObject.SetActive(true);
            _cardSelectClass.Init();

            if (RoomBase.ConnectController.IsChaosFormat)
            {
                int selectedChaosId = Data.RoomTwoPickInfo.CandidateChaos.SelectedChaosId;
                // A selected chaos id of 0 leaves the deck name untouched.
                if (selectedChaosId != 0)
                {
                    string deckName = ChaosUtil.GetDeckName(selectedChaosId);
                    _cardSelectClass.SetDeckTypeName(deckName);
                    _roomUIClass.UiCardList.SetClassName(deckName);
                }
            }
        }

        /// <summary>
        /// 生存確認表示の設定
        /// </summary>
        /// <param name="inPlayer"></param>
        /// <param name="inDisp"></param>
        public void SetAliveCheck(ePlayer inPlayer, bool inDisp)
        {
            if (_mineAliveCheck == null ||
                _enemyAliveCheck == null)
            {
                return;
            }

            // Example: with the enemy indicator shown, showing Mine places Mine at -213 above the
            // enemy, which stays at -280; hiding Mine afterwards moves the enemy to -280. An
            // indicator shown alone sits at -280.
            if (inPlayer == ePlayer.Mine)
            {
                _mineAliveCheck.SetActive(inDisp);
                if (_enemyAliveCheck.activeSelf == false)
                {
                    _mineAliveCheck.transform.localPosition = new Vector3(0, ALIVE_CHECK_OBJECT_DEFAULT_Y, 0);
                }
                else
                {
                    if (inDisp == false)
                    {
                        _enemyAliveCheck.transform.localPosition = new Vector3(0, ALIVE_CHECK_OBJECT_DEFAULT_Y, 0);
                    }
                    _mineAliveCheck.transform.localPosition = new Vector3(0, ALIVE_CHECK_OBJECT_UP_Y, 0);
                }
            }
            else
            {
                // Mirror of the branch above with the two roles swapped.
                _enemyAliveCheck.SetActive(inDisp);
                if (_mineAliveCheck.activeSelf == false)
                {
                    _enemyAliveCheck.transform.localPosition = new Vector3(0, ALIVE_CHECK_OBJECT_DEFAULT_Y, 0);
                }
                else
                {
                    if (inDisp == false)
                    {
                        _mineAliveCheck.transform.localPosition = new Vector3(0, ALIVE_CHECK_OBJECT_DEFAULT_Y, 0);
                    }
                    _enemyAliveCheck.transform.localPosition = new Vector3(0, ALIVE_CHECK_OBJECT_UP_Y, 0);
                }

            }
        }

        /// <summary>
        /// Does nothing when no init coroutine is held; otherwise it also closes the centre loading
        /// that InitCoroutine opened.
        /// </summary>
        private void StopInit()
        {
            if (_initCoroutine != null)
            {
                StopCoroutine(_initCoroutine);
                _initCoroutine = null;
                UIManager.GetInstance().closeInSceneCenterLoading(true);
            }
        }

        public void EmitDeckCreateNumber( int inNumber ) {}


        public void Set2PickWatchDeckButton( bool inDisp )
        {
            if ( inDisp == false )
            {
                _roomUIClass.UiCardList.SetActive(false);
                _roomUIClass.CardDetail.gameObject.SetActive(false);
            }
        }

        /// <summary> 観戦モードでデータが来たので表示する　あんな時やこんな時も観戦時のカードロードに関するコールバックに流される</summary>
        public void CardLoad( List<int> inCardList, bool isUiCardSet )
        {
             // Started on this component, so the card load stops if this object is disabled or
             // destroyed.
             StartCoroutine( _cardSelectClass.CardLoad( inCardList, isUiCardSet ) );
        }

        /// <summary> 観戦　５ターンが完了した </summary>
        public void OnFinishDeckCreateForWatch()
        {
            // Sets a flag on the card selector, which must already exist.
            _cardSelectClass.FinishDeckCreateForWatch = true;
        }
    }
}
