/*
 * Shows the battle pass reward track one page at a time, with a normal row and a premium row of
 * rewards drawn for the same page. Initialize works out the starting page from the player's level,
 * hands the card pool to both rows, and wires the buttons, the drag area and the card-pool input
 * to Paging. Paging uses _isPaging to block overlapping transitions and runs a fixed sequence:
 * slide the old page out, hide the pooled cards, redraw both rows for the new index, wait a frame,
 * then slide the new page in before unlocking.
 */
using System.Collections;
using UnityEngine;

namespace Wizard
{
    public class BattlePassContents : MonoBehaviour
    {
        [SerializeField]
        BattlePassUnitData _normalBattlePassUnitData;

        [SerializeField]
        BattlePassUnitData _premumBattlePassUnitData;

        [SerializeField]
        Transform _pageObject;

        [SerializeField]
        UIButton _nextPageButton;
        [SerializeField]
        UIButton _prevPageButton;

        [SerializeField]
        UILabel _pageHeadlineLabel;

        [SerializeField]
        UILabel _pageNumberLabel;

        [SerializeField]
        GameObject _dragArea;

        //ページ数
        int _pageIndex;

        /// <summary>
        /// Both page indexes are 1-based, and _pageIndex stays within 1.._pageIndexMax.
        /// </summary>
        int _pageIndexMax;


        /// <summary>
        /// Both tweens are taken from _pageObject in Initialize, and StartPageMoveTween
        /// reconfigures and replays them for each half of a page turn.
        /// </summary>
        TweenPosition _pageMoveTweenPosition;
        TweenAlpha _pageMoveTweenAlpha;


        /// <summary>
        /// Resting local position of the page, captured in Initialize; both halves of a page turn
        /// are offsets from it along x.
        /// </summary>
        Vector3 _pageCenterPosition = Vector3.zero;

        //1ページあたりの表示数
        public static readonly int ItemNumPerPage = 7;

        /// <summary>
        /// Page p covers levels START_LEVEL + (p-1)*7 through START_LEVEL + p*7 - 1, so page 2
        /// covers levels 9 to 15.
        /// </summary>
        public static readonly int START_LEVEL = 2;

        //ページ遷移 ページを隠している時間
        const float PAGE_DISAPPEAR_TIME = 0.1f;
        //ページ遷移 ページが移動する距離
        const float PAGE_MOVE_DISTANCE = 700f;
        //ページ遷移 ページが表示される時間
        const float PAGE_APPEAR_TIME = 0.3f;

        //フリックを有効にする移動距離
        const float FLICK_MARGIN = 70f;

        /// <summary>
        /// Set for the whole out-and-in transition and cleared only by the appear tween's finish
        /// callback, so any paging input during a turn is dropped.
        /// </summary>
        bool _isPaging = false;

        BattlePassCardPool _cardPool;

        public void Initialize(BattlePassInfoTask battlePassInfoTask, BattlePassCardPool cardPool)
        {
            _cardPool = cardPool;

            // Integer division picks the page that holds the current level: level 8 gives
            // (8-2)/7+1 = 1 and level 9 gives 2. A level below START_LEVEL, such as 1, gives -1/7
            // = 0 in C#, which is still page 1.
            _pageIndex = (battlePassInfoTask.BattlePassGaugeInfo.CurrentLevel - START_LEVEL) / ItemNumPerPage + 1;

            int max = battlePassInfoTask.MaxLevel;
            // The same formula applied to the maximum level: a max of 100 gives 98/7+1 = 15 pages.
            _pageIndexMax = (max - START_LEVEL) / ItemNumPerPage + 1;

            _pageHeadlineLabel.text = Data.SystemText.Get("Profile_0016");
            _pageNumberLabel.text = string.Format(Data.SystemText.Get("Nt_battlepass_001", _pageIndex.ToString(), _pageIndexMax.ToString()));

            // The page object must carry both a TweenPosition and a TweenAlpha. Initialize must
            // run before any paging, because the tweens and the center position are read here.
            _pageMoveTweenPosition = _pageObject.GetComponent<TweenPosition>();
            _pageMoveTweenAlpha = _pageObject.GetComponent<TweenAlpha>();
            _pageCenterPosition = _pageObject.localPosition;

            _normalBattlePassUnitData.Initialize(battlePassInfoTask, BattlePassType.Normal, cardPool);
            _normalBattlePassUnitData.SetViewUI(_pageIndex);

            _premumBattlePassUnitData.Initialize(battlePassInfoTask, BattlePassType.Premium, cardPool);
            _premumBattlePassUnitData.SetViewUI(_pageIndex);

            EventDelegate.Add(_nextPageButton.onClick, () =>
            {
                Paging(true);
            });
            EventDelegate.Add(_prevPageButton.onClick, () =>
            {
                Paging(false);
            });

            // Each button is hidden at its end of the range, so with a single page both buttons
            // are hidden.
            _prevPageButton.gameObject.SetActive(_pageIndex != 1);
            _nextPageButton.gameObject.SetActive(_pageIndex != _pageIndexMax);

            SetObjectAsFlicker(_dragArea);

            // Drag and scroll events from the card pool go to the same handlers as the drag area,
            // so flicking over a card also turns the page.
            _cardPool.SetUIEvent(OnDragEvent, OnScrollEvent);
        }

        void Paging(bool isNext)
        {
            if (_isPaging) return;

            // Paging does not wrap here: a request past either end is ignored before the busy flag
            // is set.
            if ((_pageIndex == 1 && !isNext) || (_pageIndex == _pageIndexMax && isNext))
            {
                return;
            }

            _isPaging = true;

            _pageIndex = GetLoopPageIndex(isNext ? _pageIndex + 1 : _pageIndex - 1);

            _prevPageButton.gameObject.SetActive(_pageIndex != 1);
            _nextPageButton.gameObject.SetActive(_pageIndex != _pageIndexMax);

            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);

            _pageNumberLabel.text = string.Format(Data.SystemText.Get("Nt_battlepass_001", _pageIndex.ToString(), _pageIndexMax.ToString()));
            // The nested callbacks fix the order of steps. The page slides out, UpdateRewards
            // redraws it on UIManager's coroutine runner, the page slides in, and only then is the
            // lock released.
            StartPageMoveTween(false, isNext, () =>
            {
                UIManager.GetInstance().StartCoroutine(UpdateRewards(() =>
                {
                    StartPageMoveTween(true, isNext, () =>
                    {
                        _isPaging = false;
                    });
                }));
            });
        }

        IEnumerator UpdateRewards(System.Action onFinish = null)
        {
            _cardPool.AllCardEscapeAndHide();

            _normalBattlePassUnitData.SetViewUI(_pageIndex);
            _premumBattlePassUnitData.SetViewUI(_pageIndex);

            if (onFinish != null)
            {
                // One frame passes between the redraw and the appear tween. Without onFinish, the
                // method redraws and ends at once.
                yield return null;
                onFinish();
            }
        }

        /// <summary>
        /// 報酬ページの時間でトゥイーン実行
        /// </summary>
        /// <param name="isAppear">true=表示時間/false=非表示時間</param>
        /// <param name="isNext">true=次ページへ遷移/false=前ページへ遷移</param>
        /// <param name="onFinish">トゥイーン終了時</param>
        void StartPageMoveTween(bool isAppear, bool isNext, System.Action onFinish = null)
        {
            if (isAppear)
            {
                Vector3 moveEndPos = _pageCenterPosition;
                // When the next page appears, it starts 700 units to the right and moves to the
                // center. The previous page starts on the left instead.
                moveEndPos.x += isNext ? PAGE_MOVE_DISTANCE : -PAGE_MOVE_DISTANCE;

                _pageMoveTweenPosition.from = moveEndPos;
                _pageMoveTweenPosition.to = _pageCenterPosition;
                _pageMoveTweenPosition.duration = PAGE_APPEAR_TIME;
                _pageMoveTweenAlpha.from = 0f;
                _pageMoveTweenAlpha.to = 1f;
            }
            else
            {
                Vector3 moveEndPos = _pageCenterPosition;
                // The page leaves in the opposite direction, so with isNext the old page exits to
                // the left while the new one enters from the right.
                moveEndPos.x += isNext ? -PAGE_MOVE_DISTANCE : PAGE_MOVE_DISTANCE;

                _pageMoveTweenPosition.from = _pageCenterPosition;
                _pageMoveTweenPosition.to = moveEndPos;
                _pageMoveTweenPosition.duration = PAGE_DISAPPEAR_TIME;
                _pageMoveTweenAlpha.from = 1f;
                _pageMoveTweenAlpha.to = 0f;
            }

            if (onFinish != null)
            {
                // Only the position tween reports completion; the alpha tween runs alongside it
                // without a callback.
                _pageMoveTweenPosition.SetOnFinished(new EventDelegate(() =>
                {
                    onFinish();
                }));
            }

            // ResetToBeginning before PlayForward makes each half start from its new from values,
            // not from wherever the last play stopped.
            _pageMoveTweenPosition.ResetToBeginning();
            _pageMoveTweenPosition.PlayForward();

            _pageMoveTweenAlpha.ResetToBeginning();
            _pageMoveTweenAlpha.PlayForward();
        }

        //指定したオブジェクトにフリックイベントを付ける
        void SetObjectAsFlicker(GameObject targetObj)
        {
            UIEventListener.Get(targetObj).onDrag = OnDragEvent;
            UIEventListener.Get(targetObj).onScroll = OnScrollEvent;
        }

        void OnDragEvent(GameObject obj, Vector2 delta)
        {
            // A rightward drag of at least 70 units goes back a page, and a leftward one goes
            // forward; smaller movements do nothing.
            if (delta.x >= FLICK_MARGIN)
            {
                Paging(false);
            }
            else if (delta.x <= -FLICK_MARGIN)
            {
                Paging(true);
            }
        }

        void OnScrollEvent(GameObject obj, float delta)
        {
            // A positive scroll goes back a page, and a zero or negative scroll goes forward.
            if (delta > 0f)
            {
                Paging(false);
            }
            else
            {
                Paging(true);
            }
        }

        int GetLoopPageIndex(int pageIndex)
        {
            // Out-of-range indexes wrap: an index above the last page returns 1, and an index
            // below 1 returns the last page.
            if (pageIndex > _pageIndexMax) return 1;

            if (pageIndex < 1) return _pageIndexMax;

            return pageIndex;
        }
    }
}
