/*
 * Shows the player's master ranking for one format, Rotation or Unlimited: the current season's
 * name, term, master points and rank drawn as digit sprites, and grand master results for three
 * earlier seasons. Create wires the buttons and picks the starting format. LoadAndSet preloads the
 * symbol texture and rank icons. Open waits for GetGrandMasterTask before Init fills the views and
 * the fade-in plays. Data.CurrentFormat is shared state: Init reads it, Create and ChangeFormat
 * set it, and PastMasterRanking writes it too. When both formats have a master rank, a horizontal
 * drag or the arrows switch format through a fade that re-runs Init.
 */
using Cute;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Scripts.Network.Data.TableData.Ranking;
using Wizard.UI.Ranking;


namespace Wizard.UI.Profile {


    public class MasterMenu : MonoBehaviour {

        /// <summary>
        /// Blocks taps while the panel animates. Open shows it and hides it again after the
        /// background fade duration, and Close shows it as the panel fades out.
        /// </summary>
        [SerializeField] GameObject _obj_preventTouch;
        [SerializeField] GameObject _obj_backgroundBtn;                         /**<背景ボタン */
        [SerializeField] GameObject _obj_backgroundEffect;                      /**<拡大時出る背景エフェクト */
        [SerializeField] UITexture _tex_symbolLeft;                             /**<マスターレベルシンボル左 */
        [SerializeField] UITexture _tex_symbolRight;                            /**<マスターレベルシンボル右 */
        [SerializeField] TweenScale _tweenScale_line;                           /**<カーブの線分 */
        [SerializeField] UILabel _label_seasonName;                             /**<シーズン名 */
        [SerializeField] UILabel _label_seasonTerm;                             /**<シーズン期間 */
        [SerializeField] UIGrid _grid_rankingOrder;                             /**<順位のグリッド */
        [SerializeField] GameObject _partsRankingOrderSprite;                   /**<順位のスプライト */
        [SerializeField] UILabel _label_masterPoint;                            /**<マスターポイント */
        [SerializeField] GameObject _obj_pastRankingBtn;                        /**<過去ランキングのボタン */
        [SerializeField] GameObject _obj_rankingBtn;                            /**<ランキングへ遷移するボタン */
        [SerializeField] GameObject _obj_okBtn;                                 /**<okボタン */
        [SerializeField] PastMasterRanking _pastMasterRanking;                  /**<過去ランキング */
        [SerializeField] GameObject _objAnimeTarget;
        [SerializeField] UILabel _labelFormat;                                  /**<フォーマットのラベル */

        /// <summary>
        /// These three arrays are read in parallel by index. Open reads entry i of the duration and
        /// delay lists for tween i, entry 0 for the background fade, and entry 2 for the line
        /// scale, so the lists need at least as many entries as there are tweens, and never fewer
        /// than three.
        /// </summary>
        [SerializeField] TweenAlpha[] _tweenAlphaList_appearAnim;               /**<拡大アニメーションで使うalphaTween */
        [SerializeField] float[] _durationList_appearAnim;                      /**<拡大時のduration */
        [SerializeField] float[] _delayList_appearAnim;                         /**<拡大時のdelay */
        [SerializeField] GameObject _formatChangeObjectRoot;

        /// <summary>
        /// GrandMasterMenuInit indexes entries 0 to GRAND_MASTER_SEASON_MAX - 1, so the list must
        /// hold at least that many columns.
        /// </summary>
        [SerializeField] List<SeasonInfoObject> _seasonInfoObj = new List<SeasonInfoObject>();

        const string SYMBOL_TEX_NAME = "bg_master_menu";

        /// <summary>
        /// The number of earlier seasons shown, and the number of entries read from each
        /// grandMasterData array.
        /// </summary>
        const int GRAND_MASTER_SEASON_MAX = 3;

        /// <summary>
        /// Index into RankInfoList where the master ranks begin. LoadAndSet preloads an icon for
        /// each entry from here to the end, and SetRank compares against this entry's RankId to
        /// decide whether a season gets an icon.
        /// </summary>
        const int MASTER_RANK_START_INDEX = 24;

        ProfileUI _mainScript = null;
        DialogBase _dummyDialog;
        /// <summary>
        /// Screen position where the current drag was measured from. It is reset on press, on
        /// release, and when a format change starts.
        /// </summary>
        Vector3 _touchPoint;
        bool _isAnimatingNow = false, _isMasterRankBothFormat = false;
        /// <summary>
        /// Cleared when a format change starts, so one long drag triggers only one change. Update
        /// sets it again only once the fade is over and the button is released.
        /// OnClickPastRankingBtn checks it too.
        /// </summary>
        bool _isPermissionSlide = true;

        /// <summary>
        /// Digit sprites made by Init. The next Init destroys them first, so repeated calls never
        /// stack digits in the grid.
        /// </summary>
        private List<UISprite> _rankingSpriteList = new List<UISprite>();

        private void Awake()
        {
            // This is a template. Init clones it under the grid with NGUITools.AddChild and
            // activates each clone.
            _partsRankingOrderSprite.SetActive(false);
            // On this layout both arrows move inward. The left arrow gets offsets of 64 and 92,
            // and the right arrow gets the mirrored offsets of -92 and -64.
            if (UIManager.IsIphoneX)
            {
                var ofsLeft = 64;
                var ofsRight = 92;
                var arrow = _formatChangeObjectRoot.transform.Find("LeftArrow").GetComponent<UISprite>();
                arrow.leftAnchor.absolute = ofsLeft;
                arrow.rightAnchor.absolute = ofsRight;

                arrow = _formatChangeObjectRoot.transform.Find("RightArrow").GetComponent<UISprite>();
                arrow.leftAnchor.absolute = -ofsRight;
                arrow.rightAnchor.absolute = -ofsLeft;
            }
        }

        /// <summary>
        /// 作成
        /// </summary>
        /// <param name="mainScript"></param>
        public void Create(ProfileUI mainScript) {

            _mainScript = mainScript;

            // A tap on the background does the same thing as the OK button.
            UIEventListener.Get(_obj_backgroundBtn).onClick = OnClickOkBtn;

            UIEventListener.Get(_obj_pastRankingBtn).onClick = OnClickPastRankingBtn;

            UIEventListener.Get(_obj_rankingBtn).onClick = OnClickRankingBtn;

            UIEventListener.Get(_obj_okBtn).onClick = OnClickOkBtn;

            // 初期表示のフォーマットは、回転を優先的にしますが、回転が存在しない場合は無制限にします。
            if(PlayerStaticData.IsMasterRank(Format.Rotation))
            {
                Data.CurrentFormat = Format.Rotation;
            }
            else
            {
                Data.CurrentFormat = Format.Unlimited;
            }

            // グランドマスターが、回転、無制限ともに存在する場合、フォーマットを変えられるようにする。
            if (PlayerStaticData.IsMasterRank(Format.Rotation) && PlayerStaticData.IsMasterRank(Format.Unlimited))
            {
                _isMasterRankBothFormat = true;

                // Update checks the same flag before it allows a swipe, so the arrows and swiping
                // are both enabled only when both formats exist.
                _formatChangeObjectRoot.SetActive(true);
            }
            else
            {
                _formatChangeObjectRoot.SetActive(false);
            }
        }

        /// <summary>
        /// ファイルのロードと、ロード完了後の処理
        /// </summary>
        public void LoadAndSet() {

            // The menu must be open and its info already fetched. Init uses the same guard.
            if (!_mainScript.IsOpenMasterMenu()
                || !_mainScript.IsGotMasterMenuInfo) {
                return;
            }

            var resMgr = Cute.Toolbox.ResourcesManager;
            // This holds the symbol texture path and one small rank icon for each rank from
            // MASTER_RANK_START_INDEX on. For example, 28 ranks give icons for indices 24 to 27,
            // each named by its RankId in two-digit form, so rank 5 becomes "05".
            var _listLoad = new List<string>();

            _listLoad.Add(resMgr.GetAssetTypePath(SYMBOL_TEX_NAME, ResourcesManager.AssetLoadPathType.UiOtherTexture, false));

            //グランドマスターのアイコンをロードする。
            var rankInfoList = Data.Load.data.RankInfoList;
            for (var i = MASTER_RANK_START_INDEX; i < rankInfoList.Count; ++i)
            {
                _listLoad.Add(resMgr.GetAssetTypePath(rankInfoList[i].RankId.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S, false));
            }

            // Lock is paired with the Unlock in the load callback, so the lock covers the whole
            // asynchronous group load.
            _mainScript.Lock();
            _mainScript.AddToLoadList(_listLoad);

            // When the group load finishes, the symbol texture is fetched once and used on both
            // sides. SetRank later loads the same icon paths with LoadObject.
            resMgr.StartCoroutine_LoadAssetGroupAsync(_listLoad, () => {

                //マスターシンボルの読み込み
                var symbolTex = resMgr.LoadObject(resMgr.GetAssetTypePath(SYMBOL_TEX_NAME, ResourcesManager.AssetLoadPathType.UiOtherTexture, true), true, false) as Texture;

                _tex_symbolLeft.mainTexture = symbolTex;
                _tex_symbolRight.mainTexture = symbolTex;

                _mainScript.Unlock();
            }, true);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init() {

            if (!_mainScript.IsOpenMasterMenu()
                || !_mainScript.IsGotMasterMenuInfo) {
                return;
            }

            // Entry 0 of the current format's history is the current season. PastMasterRanking
            // lists the entries from index 1 on.
            var rankingHistory = Data.RankingMasterMyHistories[(int)Data.CurrentFormat].rankingHistories[0];

            var isCalculated = rankingHistory.isCalculated;

            _label_seasonName.text = Data.Master.GetMasterRankingSeasonText(rankingHistory.periodNum);

            _label_seasonTerm.text = ConvertTime.ToLocal(rankingHistory.beginTime, rankingHistory.endTime, ConvertTime.FORMAT.TIME_DATE_LONG);

            // The score is shown only after the season is calculated. Before that the label reads
            // "0".
            _label_masterPoint.text = isCalculated ? rankingHistory.score.ToString() : "0";

            if (_rankingSpriteList != null)
            {
                for (int i = 0; i < _rankingSpriteList.Count; ++i)
                {
                    Destroy(_rankingSpriteList[i].gameObject);
                }
                _rankingSpriteList.Clear();
            }
            // The rank is split into decimal digits, one sprite each, so rank 128 gives
            // number_master_menu_1, _2 and _8. A season that is not calculated, or has a rank of 0
            // or below, gets the single "nothing" sprite.
            if (isCalculated && rankingHistory.rank > 0)
            {
                var rankingOrder = rankingHistory.rank.ToString();
                for (int i = 0; i < rankingOrder.Length; ++i)
                {
                    var rankingSprite = NGUITools.AddChild(_grid_rankingOrder.gameObject, _partsRankingOrderSprite).GetComponent<UISprite>();

                    rankingSprite.gameObject.SetActive(true);

                    rankingSprite.spriteName = "number_master_menu_" + rankingOrder[i];
                    _rankingSpriteList.Add(rankingSprite);

                }
            }
            else
            {
                var rankingSprite = NGUITools.AddChild(_grid_rankingOrder.gameObject, _partsRankingOrderSprite).GetComponent<UISprite>();

                rankingSprite.gameObject.SetActive(true);

                rankingSprite.spriteName = "number_master_menu_nothing";
                _rankingSpriteList.Add(rankingSprite);
            }

            // Open calls Reposition after the panel is active, which lays out the digits added
            // here.
            _grid_rankingOrder.enabled = true;

            #region GrandRank

            // 回転無制限かを描画する
            if(Data.CurrentFormat == Format.Rotation)
            {
                _labelFormat.text = Data.SystemText.Get("Common_0154");
            }
            else
            {
                _labelFormat.text = Data.SystemText.Get("Common_0155");
            }

            // Fills the grand master columns for the same format that was just drawn.
            GrandMasterMenuInit();

            #endregion
        }
        private void Update()
        {
            // Swipe detection. A press or release records the position. While the button is held,
            // a move of more than 50 pixels either way starts ChangeFormat: from a press at x=300,
            // x=351 switches the format but x=350 does not. ChangeFormat clears _isPermissionSlide
            // before its first yield, so the next frame cannot start a second change.
            if (_isMasterRankBothFormat)
            {
                if (!_isAnimatingNow && !Input.GetMouseButton(0))
                {
                    _isPermissionSlide = true;
                }

                // No swipe is taken while the past ranking dialog is open.
                if (_isPermissionSlide && !_pastMasterRanking.IsOpened)
                {
                    // スワイプでフォーマットを変更する
                    if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
                    {
                        _touchPoint = Input.mousePosition;
                    }
                    else if (Input.GetMouseButton(0))
                    {
                        if (Input.mousePosition.x > _touchPoint.x + 50 || Input.mousePosition.x < _touchPoint.x - 50)
                        {
                            StartCoroutine(ChangeFormat());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 過去マスターランキングの選択ボタンの押下処理
        /// </summary>
        private void OnClickPastRankingBtn(GameObject g)
        {
            // While a format change is running or the drag that caused it is still held, the past
            // ranking button does nothing.
            if (_isPermissionSlide)
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                _pastMasterRanking.Open();
            }
        }

        private void OnClickRankingBtn(GameObject g)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            // The ranking screen opens with RANKING_TYPE.MIN saved as its starting type, and then
            // this menu closes.
            RankingUI.SaveStartRankingType(RankingUI.RANKING_TYPE.MIN);

            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Ranking, null, null);

            Close();
        }

        /// <summary>
        /// OKボタン押下処理
        /// </summary>
        void OnClickOkBtn(GameObject g)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
            Close();
        }

        /// <summary>
        /// マスターズメニュー拡大
        /// </summary>
        public IEnumerator Open()
        {
            // isTaskEnd is set whatever the result code is. Init therefore runs after a failed
            // request as well, using whatever Data holds at that point.
            var isTaskEnd = false;
            var getGrandMasterTask = new GetGrandMasterTask();
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(getGrandMasterTask, resultCode =>
            {
                isTaskEnd = true;
            }, null, null, true, false, true, true));

            while (!isTaskEnd)
            {
                yield return null;
            }

            // Init runs before the panel is activated so the labels are filled before they are
            // seen. Reposition runs after activation.
            Init();

            gameObject.SetActive(true);
            _grid_rankingOrder.Reposition();

            // Each tween fades from 0 to 1 with its own duration and delay.
            for (var i = 0; i < _tweenAlphaList_appearAnim.Length; ++i) {
                var alphaTween = _tweenAlphaList_appearAnim[i];
                alphaTween.from = 0.0f;
                alphaTween.to = 1.0f;
                alphaTween.duration = _durationList_appearAnim[i];
                alphaTween.delay = _delayList_appearAnim[i];
                alphaTween.ResetToBeginning();
                alphaTween.PlayForward();
            }

            var cover = _obj_backgroundEffect;
            cover.SetActive(true);
            // Duration entry 0 is used both for the background fade and for how long the touch
            // blocker stays up.
            var duration = _durationList_appearAnim[0];
            iTween.FadeTo(cover, iTween.Hash("alpha", 1.0f, "time", duration));

            var line = _tweenScale_line;
            // The line scales over 40% of duration entry 2. For example, 0.5 s gives 0.2 s,
            // starting after delay entry 2.
            line.duration = _durationList_appearAnim[2] * 0.4f;
            line.delay = _delayList_appearAnim[2];
            line.ResetToBeginning();
            line.PlayForward();

            ActivatePreventTouch();
            Invoke("InactivatePreventTouch", duration);

            // A hidden close dialog. Its OnCloseStart calls Close, so anything that closes this
            // dialog also closes the menu. A non-null _dummyDialog marks the menu as open.
            _dummyDialog = UIManager.GetInstance().CreateDialogClose(false);
            _dummyDialog.gameObject.SetActive(false);     // 透明にすると「戻る」の効果音が鳴らないので、せめて見えないように。
            _dummyDialog.InactiveBackView();
            _dummyDialog.OnCloseStart += () => {
                Close();
            };
        }

        /// <summary>
        /// マスターズメニュー縮小
        /// </summary>
        void Close()
        {
            // This check lets Close be called more than once: from OK, the background, the ranking
            // button and the dialog. The field is cleared before CloseWithoutSelect, so if that
            // raises OnCloseStart, the re-entrant call returns here.
            if(_dummyDialog == null)
            {
                return;
            }

            DialogBase d = _dummyDialog;
            _dummyDialog = null;
            d.CloseWithoutSelect();
            Destroy(d.gameObject);

            // Every tween fades from 1 to 0 over 0.1 s with no delay. The panel is deactivated
            // after the same 0.1 s.
            var duration = 0.1f;

            for (var i = 0; i < _tweenAlphaList_appearAnim.Length; ++i) {
                var alphaTween = _tweenAlphaList_appearAnim[i];
                alphaTween.from = 1.0f;
                alphaTween.to = 0.0f;
                alphaTween.duration = duration;
                alphaTween.delay = 0.0f;
                alphaTween.ResetToBeginning();
                alphaTween.PlayForward();
            }

            _obj_backgroundEffect.SetActive(false);

            Invoke("InacitivateMastersMenu", duration);

            ActivatePreventTouch();
        }

        /// <summary>
        /// マスターズメンバーズを見えなくする
        /// </summary>
        void InacitivateMastersMenu()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 画面タップ防止をアクティブにする
        /// </summary>
        void ActivatePreventTouch()
        {
            _obj_preventTouch.SetActive(true);
        }

        /// <summary>
        /// 画面タップ防止をインアクティブにする
        /// </summary>
        void InactivatePreventTouch()
        {
            _obj_preventTouch.SetActive(false);
        }

        #region GrandRank

        void GrandMasterMenuInit()
        {
            // The grandMasterData arrays periodNum, id, rankId and masterPoint are read in
            // parallel, one index per season column.
            var grandMasterData = Data.Load.data._userRank[(int)Data.CurrentFormat].grandMasterData;

            var myPastHistories = Data.RankingMasterMyHistories[(int)Data.CurrentFormat].rankingHistories[0];

            for(var i = 0;i< GRAND_MASTER_SEASON_MAX; ++i)
            {
                // InitializeView undoes any HideRank from an earlier Init, such as one run for the
                // other format.
                _seasonInfoObj[i].InitializeView();

                _seasonInfoObj[i].SetSeasonName(grandMasterData.periodNum[i]);

                // そのシシーズンで獲得したMasterPointを描画
                if (myPastHistories.periodId < grandMasterData.id[i] || grandMasterData.rankId[i] == 0)
                {
                    // A column shows the out-of-season text when the current season's periodId is
                    // lower than that column's id, or when its rankId is 0. For example, periodId
                    // 10 with id 11 gives the out-of-season text.
                    _seasonInfoObj[i].SetOutOfSeasonMasterPoint();
                }
                else
                {
                    _seasonInfoObj[i].SetMasterPoint(grandMasterData.masterPoint[i]);
                }

                // グランドマスターのアイコンを描画
                _seasonInfoObj[i].SetRank(grandMasterData.rankId[i]);
            }
        }

        #endregion GrandRank

        /// <summary>
        /// The arrow buttons start a format change directly. Unlike a swipe, they do not check
        /// _isPermissionSlide or _isAnimatingNow.
        /// </summary>
        public void OnClickArrowButton()
        {
            StartCoroutine(ChangeFormat());
        }

        private IEnumerator ChangeFormat()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
            // The format toggles before the fade, so the Init that runs 0.2 s later reads the new
            // format.
            if (Data.CurrentFormat == Format.Rotation)
            {
                Data.CurrentFormat = Format.Unlimited;
            }
            else
            {
                Data.CurrentFormat = Format.Rotation;
            }

            _isAnimatingNow = true;
            _isPermissionSlide = false;
            // Resetting the start point means the drag that triggered the change is measured again
            // from here.
            _touchPoint = Input.mousePosition;

            // Fades out over 0.2 s, re-runs Init while the panel is invisible, fades back in over
            // 0.2 s, and then clears the animating flag. The whole change takes about 0.4 s.
            TweenAlpha.Begin(_objAnimeTarget, 0.2f, 0.0f);

            yield return new WaitForSeconds(0.2f);

            Init();

            TweenAlpha.Begin(_objAnimeTarget, 0.2f, 1.0f);
            
            yield return new WaitForSeconds(0.2f);

            _isAnimatingNow = false;
        }

        /// <summary>
        /// One column for one earlier season. It is serializable so each entry in _seasonInfoObj is
        /// set up in the inspector.
        /// </summary>
        [System.Serializable]
        private class SeasonInfoObject
        {
            [SerializeField] UILabel _labelSeasonName;
            [SerializeField] UILabel _labelSeasonMasterPoint;
            [SerializeField] UITexture _textureSeasonRankIcon;
            [SerializeField] UILabel _labelSeasonRank;
            [SerializeField] UISprite _spriteSeparator;
            [SerializeField] UISprite _spriteLine;

            private readonly Vector2 LINE_DEFAULT_LOCAL_POSITION = new Vector2(-2.0f, -83.0f);

            /// <summary>
            /// When the rank is hidden, the line moves from y -83 to y -47, 36 units higher.
            /// </summary>
            private readonly Vector2 LINE_HIDE_RANK_LOCAL_POSITION = new Vector2(-2.0f, -47.0f);

            /// <summary>
            /// シーズンの名前を設定する。
            /// </summary>
            /// <param name="key"></param>
            public void SetSeasonName(int key)
            {
                _labelSeasonName.text = Data.Master.GetMasterRankingSeasonText(key);
            }

            /// <summary>
            /// シーズンのマスターポイントを設定する。
            /// </summary>
            /// <param name="point"></param>
            public void SetMasterPoint(int point)
            {
                _labelSeasonMasterPoint.text = point.ToString();
            }

            /// <summary>
            /// シーズン外を描画
            /// </summary>
            public void SetOutOfSeasonMasterPoint()
            {
                _labelSeasonMasterPoint.text = Data.SystemText.Get("Profile_0033");
            }

            /// <summary>
            /// シーズンのランク、ランクアイコンを設定する。
            /// </summary>
            /// <param name="rankId"></param>
            public void SetRank(int rankId)
            {
                // Ranks at or above the first master RankId get an icon, named by the two-digit
                // rankId, and a rank name taken from the matching RankInfoList entry. Lower ranks
                // hide the icon row.
                if (rankId >= Data.Load.data.RankInfoList[MASTER_RANK_START_INDEX].RankId)
                {
                    var resMgr = Cute.Toolbox.ResourcesManager;
                    var assetName = resMgr.GetAssetTypePath(rankId.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S, true);
                    _textureSeasonRankIcon.mainTexture = resMgr.LoadObject<Texture>(assetName, true, false);

                    var rankNameId = Data.Load.data.RankInfoList.Find(x => x.RankId == rankId).rank_name;
                    _labelSeasonRank.text = Data.SystemText.Get(rankNameId);
                }
                else
                {
                    HideRank();
                }
            }

            public void InitializeView()
            {
                _textureSeasonRankIcon.gameObject.SetActive(true);
                _labelSeasonRank.gameObject.SetActive(true);
                _spriteSeparator.gameObject.SetActive(true);
                _spriteLine.transform.localPosition = LINE_DEFAULT_LOCAL_POSITION;
            }

            private void HideRank()
            {
                _textureSeasonRankIcon.gameObject.SetActive(false);
                _labelSeasonRank.gameObject.SetActive(false);
                _spriteSeparator.gameObject.SetActive(false);
                _spriteLine.transform.localPosition = LINE_HIDE_RANK_LOCAL_POSITION;
            }
        }
    }
}
