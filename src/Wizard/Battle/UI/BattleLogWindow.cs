/*
 * Drives the in-battle log window, which pages through four tabs (battle, played cards, destroyed
 * cards and information) using arrow buttons, swipes and a row of radio icons. Show opens the
 * window on a given tab and animates it in. Later page changes go through ChangePage, which wraps
 * the page index and calls ChangeLogType; SetActiveLogType then shows the chosen tab's panel,
 * hides the others and lights the matching icon. The page index, the tab enum and the icon list
 * share one ordering, so each converts to the others by integer value. Hide stops the animation
 * and destroys the helper dialog that Show creates.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Wizard.Battle.UI
{
    public class BattleLogWindow : MonoBehaviour
    {
        /// <summary>
        /// Keep these values in the same order as LogScrollList. ChangePage casts the page index to
        /// this enum, and SetActiveLogType uses the enum value as an index into the radio icons.
        /// </summary>
        public enum BattleLogType
        {
            Battle,
            PlayCardLog,
            Destruction,
            Information
        }

        /// <summary>
        /// Defines the page order of the paging cycle. Max is not a page; it is the page count used
        /// for LOG_PAGE_NUM.
        /// </summary>
        private enum LogScrollList
        {
            Battle,
            PlayCardLog,

            Destruction,
            Information,

            Max
        }

        private enum MoveSide
        {
            Left,
            Right
        }

        /// <summary>
        /// On the first step of a drag, a unit direction whose absolute x is below this locks the
        /// drag as vertical. For example, a step of (30, 40) normalizes to x 0.6 and locks, while
        /// (100, 20) gives about 0.98 and may turn the page.
        /// </summary>
        private const float FLICK_ANGLE_LIMIT_X_NORMALIZE = 0.8f;
        private enum DRAG_DIRECTION
        {
            NONE,
            VERTICAL,
            HORIZONTAL
        }
        /// <summary>
        /// A single drag step's absolute horizontal delta must exceed this before a swipe turns the
        /// page.
        /// </summary>
        private const float DRAG_DEGREE = 70f;
        /// <summary>
        /// Seconds after a swipe page turn during which further swipes are ignored, so one long
        /// drag turns at most one page per interval.
        /// </summary>
        private const float DELAY_LOG_CHANGE_DRAG = 0.2f;
        private const int LOG_PAGE_NUM = (int)LogScrollList.Max;
        private static readonly Vector3 WINDOW_POS = new Vector3(360f, 0f, 0f);

        [SerializeField] public UIPanel _mainPanel = null;
        [SerializeField] public UILabel _mainPanelTitle = null;
        [SerializeField] public GameObject _backSprite;

        [SerializeField] public GameObject _battleTab;
        [SerializeField] public GameObject _destructionTab;
        [SerializeField] public GameObject _playCardLogTab;
        [SerializeField] public BattleLogTabInformation _informationTab;

        [SerializeField] public GameObject _pDestLog;
        [SerializeField] public GameObject _eDestLog;
        [SerializeField] public GameObject _pPlayCardLog;
        [SerializeField] public GameObject _ePlayCardLog;

        [SerializeField] public UIButton _closeButton = null;
        [SerializeField] public UIButton _leftArrow;
        [SerializeField] public UIButton _rightArrow;
        [SerializeField] public UIButton _BG = null;
        [SerializeField] public UISprite _line = null;
        [SerializeField] private UIGrid _radioIconGrid = null;
        [SerializeField] private UISprite _radioIconOriginal = null;
        private List<UISprite> _radioIcons = new List<UISprite>();

        public BattleLogTabBattle LogBattle;
        public BattleLogTabCardLogManager LogDestruction;
        public BattleLogTabCardLogManager PlayCardLog;

        private DialogBase _dummyDialog;

        private int _currentPage;
        private BattleLogType _battleLogType;
        private bool _isBattleLogChangeNow;

        private Vector3 _touchPoint;
        private DRAG_DIRECTION _dragDirection;

        private void Awake()
        {
            // The position is set here and again on every Show, because Show's slide-in tween
            // moves from an offset back to this spot.
            _mainPanel.transform.localPosition = WINDOW_POS;
            LogBattle = _battleTab.GetComponent<BattleLogTabBattle>();
            LogDestruction = _destructionTab.GetComponent<BattleLogTabCardLogManager>();
            PlayCardLog = _playCardLogTab.GetComponent<BattleLogTabCardLogManager>();
            LogDestruction.SetUp(this, BattleLogType.Destruction);
            PlayCardLog.SetUp(this, BattleLogType.PlayCardLog);
            _informationTab.SetUp(this);
            // The battle and destruction panels start invisible until Show picks a tab.
            SetInActiveAllLog();

            // Creates one radio icon per page, cloned from the template and laid out by the grid.
            // The list index matches the page index.
            for (int i = 0; i < LOG_PAGE_NUM; i++)
            {
                var item = Object.Instantiate(_radioIconOriginal);
                _radioIcons.Add(item);
                _radioIconGrid.AddChild(item.transform);
                item.transform.localScale = Vector3.one;
            }

            // On that device the anchor is enabled with a 44-pixel horizontal offset.
            if (UIManager.IsIphoneX)
            {
                var anchor = transform.GetComponent<UIAnchor>();
                anchor.pixelOffset = new Vector2(44f, 0f);
                anchor.enabled = true;
            }
        }

        private void Start()
        {
            UIManager.GetInstance().AttachAtlas(gameObject, true);

            // The close button and the background both call the manager's HideLog rather than Hide
            // directly.
            _closeButton.onClick.Add(new EventDelegate(BattleLogManager.GetInstance().HideLog));
            _BG.onClick.Add(new EventDelegate(BattleLogManager.GetInstance().HideLog));
            _leftArrow.onClick.Add(new EventDelegate(() => PreviousPage()));
            _rightArrow.onClick.Add(new EventDelegate(() => NextPage()));
        }

        public void LogOnDragStart(GameObject go)
        {
            // Each new drag starts unlocked and clears the cooldown flag, so a fresh drag can turn
            // the page at once even while an earlier cooldown coroutine is still running.
            _dragDirection = DRAG_DIRECTION.NONE;
            _isBattleLogChangeNow = false;
        }

        public void LogOnDrag(GameObject go, Vector2 delta)
        {
            // Once a drag is locked vertical, none of its remaining steps turn the page.
            if (_dragDirection == DRAG_DIRECTION.VERTICAL)
            {
                return;
            }
            // The vertical lock is decided only while the direction is still NONE. After a
            // horizontal page turn, steps that lean vertical no longer lock.
            if (Mathf.Abs(delta.normalized.x) < FLICK_ANGLE_LIMIT_X_NORMALIZE && _dragDirection == DRAG_DIRECTION.NONE)
            {
                _dragDirection = DRAG_DIRECTION.VERTICAL;
                return;
            }

            // Dragging right (positive x) goes to the previous page and dragging left goes to the
            // next. The coroutine then blocks further turns for DELAY_LOG_CHANGE_DRAG seconds.
            if (Mathf.Abs(delta.x) > DRAG_DEGREE && _isBattleLogChangeNow == false)
            {
                _dragDirection = DRAG_DIRECTION.HORIZONTAL;
                if (delta.x > 0f)
                {
                    SlidePage(MoveSide.Left);
                }
                else
                {
                    SlidePage(MoveSide.Right);
                }
                StartCoroutine(DelayBattleLogChangeDrag());
            }
        }

        /// <summary>
        /// Raises the cooldown flag that LogOnDrag checks and lowers it after the delay.
        /// </summary>
        private IEnumerator DelayBattleLogChangeDrag()
        {
            _isBattleLogChangeNow = true;
            yield return new WaitForSeconds(DELAY_LOG_CHANGE_DRAG);
            _isBattleLogChangeNow = false;
        }

        public void LogOnDragEnd(GameObject go)
        {
            _dragDirection = DRAG_DIRECTION.NONE;
        }

        public void Show(BattleLogType logType, bool isPlayer = true)
        {
            // Created once per opening; Hide destroys it and nulls the field, so the next Show
            // builds a new one. It stays inactive, has no background view and no close sound, and
            // when it starts closing the manager's HideLog runs.
            if (_dummyDialog == null) {
                _dummyDialog = UIManager.GetInstance().CreateDialogClose();
                _dummyDialog.gameObject.SetActive(false);
                _dummyDialog.InactiveBackView();
                _dummyDialog.CloseSe = Se.TYPE.NONE;
                _dummyDialog.OnCloseStart += () => BattleLogManager.GetInstance().HideLog();
            }

            // Show sets the type directly instead of going through ChangeLogType, so the tab is
            // shown even when it matches the previous type.
            _battleLogType = logType;
            SetActiveLogType(logType, true);
            SetActiveRadioIcons(true);
            _leftArrow.gameObject.SetActive(true);
            _rightArrow.gameObject.SetActive(true);

            // Syncing _currentPage here makes arrows and swipes page relative to the opened tab.
            switch (logType)
            {
                case BattleLogType.Battle:
                    _currentPage = (int)LogScrollList.Battle;
                    LogBattle.Show();
                    break;

                case BattleLogType.Destruction:
                    _currentPage = (int)LogScrollList.Destruction;
                    LogDestruction.Show();
                    break;

                case BattleLogType.PlayCardLog:
                    _currentPage = (int)LogScrollList.PlayCardLog;
                    PlayCardLog.Show();
                    break;

                case BattleLogType.Information:
                    _currentPage = (int)LogScrollList.Information;
                    _informationTab.Show();
                    break;

                default:
                    break;
            }

            // Fades in from transparent over 0.3 s while sliding up from 5 units below WINDOW_POS.
            // The position is reset first so an interrupted earlier slide does not shift the start
            // point.
            _mainPanel.alpha = 0;
            TweenAlpha.Begin(_mainPanel.gameObject, 0.3f, 1f);
            _mainPanel.transform.localPosition = WINDOW_POS;
            iTween.MoveFrom(_mainPanel.gameObject, iTween.Hash("y", WINDOW_POS.y - 5f, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
        }

        public void Hide()
        {
            // Stops any running slide. The field is cleared before Destroy, so a second Hide does
            // nothing.
            iTween.Stop(_mainPanel.gameObject);
            if (_dummyDialog != null) {
                var dialog = _dummyDialog;
                _dummyDialog = null;
                Destroy(dialog.gameObject);
            }
        }

        private void ChangeLogType(BattleLogType logType, bool isPlayer = true)
        {
            // Reselecting the current type does nothing, so that tab's Show is not run again.
            if (logType == _battleLogType)
            {
                return;
            }

            _battleLogType = logType;
            SetActiveLogType(_battleLogType, false);
            SetActiveLogType(logType, true);

            switch (logType)
            {
                case BattleLogType.Battle:
                    LogBattle.Show();
                    break;

                case BattleLogType.Destruction:
                    LogDestruction.Show();
                    break;

                case BattleLogType.PlayCardLog:
                    PlayCardLog.Show();
                    break;

                case BattleLogType.Information:
                    _informationTab.Show();
                    break;

                default:
                    break;
            }
        }

        private bool ChangePage(int page)
        {
            // The index wraps in both directions. With four pages, 4 becomes 0 (Battle) and -1
            // becomes 3 (Information); any other value is used as it is.
            const int end = LOG_PAGE_NUM;
            if (page == end)
            {
                _currentPage = (int)LogScrollList.Battle;
            }
            else if (page < 0)
            {
                _currentPage = end - 1;
            }
            else
            {
                _currentPage = page;
            }

            // Depends on BattleLogType and LogScrollList sharing numeric values; for example, page
            // 2 is Destruction in both.
            var nextLog = (BattleLogType)System.Enum.ToObject(typeof(BattleLogType), _currentPage);
            var log = BattleLogManager.GetInstance();
            // Any log item clicked on the old page is told to unclick before the switch.
            if (log._clickLogItem != null)
            {
                log._clickLogItem.OnUnClickLog();
            }
            ChangeLogType(nextLog);
            // Always returns true, so both arrow handlers always play the slide sound.
            return true;
        }

        private void PreviousPage()
        {
            if (ChangePage(_currentPage - 1))
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
            }
        }

        private void NextPage()
        {
            if(ChangePage(_currentPage + 1)) {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
            } 

        }

        /// <summary>
        /// Left maps to the previous page and anything else to the next.
        /// </summary>
        private void SlidePage(MoveSide move)
        {
            if (move == MoveSide.Left)
            {
                PreviousPage();
            }
            else
            {
                NextPage();
            }
        }

        /// <summary>
        /// The battle, destruction and play-card tabs supply panels from their objects, while the
        /// information tab exposes its own Panel. If the type matches no case, nowLog stays null,
        /// Remove finds nothing and all four panels are hidden.
        /// </summary>
        private void SetActiveLogType(BattleLogType logType, bool isActive)
        {
            UIPanel pLog = _battleTab.GetComponent<UIPanel>();
            UIPanel DLog = _destructionTab.GetComponent<UIPanel>();
            UIPanel PCLog = _playCardLogTab.GetComponent<UIPanel>();
            UIPanel nowLog = null;
            switch (logType)
            {
                case BattleLogType.Battle:
                    nowLog = pLog;
                    break;

                case BattleLogType.Destruction:
                    nowLog = DLog;
                    break;

                case BattleLogType.PlayCardLog:
                    nowLog = PCLog;
                    break;

                case BattleLogType.Information:
                    nowLog = _informationTab.Panel;
                    break;
            }
            if (nowLog != null)
            {
                nowLog.alpha = 1;
                nowLog.enabled = true;
            }

            List<UIPanel> inActiveLogs = new List<UIPanel>() { pLog, PCLog, DLog, _informationTab.Panel };
            inActiveLogs.Remove(nowLog);
            foreach (UIPanel log in inActiveLogs)
            {
                log.alpha = 0;
                log.enabled = false;
            }

            // Switches icon sprites between their "_on" and "_off" names by text replacement, and
            // a name containing neither marker stays unchanged. Icon i is lit when i equals
            // logType's enum value.
            for (int i=0; i< LOG_PAGE_NUM; i++) {
                if (i == (int)logType) {
                    _radioIcons[i].spriteName = _radioIcons[i].spriteName.Replace("_off", "_on");
                } else {
                    _radioIcons[i].spriteName = _radioIcons[i].spriteName.Replace("_on", "_off");
                }
            }
        }

        public void SetInActiveAllLog()
        {
            // Hides the battle and destruction panels and leaves the play-card and information
            // panels as they are.
            UIPanel pLog = _battleTab.GetComponent<UIPanel>();
            UIPanel dLog = _destructionTab.GetComponent<UIPanel>();
            dLog.alpha = 0;
            dLog.enabled = false;
            pLog.alpha = 0;
            pLog.enabled = false;
        }

        private void SetActiveRadioIcons(bool isActive)
        {
            for (int i = 0; i < _radioIcons.Count; i++)
            {
                _radioIcons[i].gameObject.SetActive(isActive);
            }
        }
        /// <summary>
        /// Assigning replaces any earlier handlers on the back sprite, so calling this twice does
        /// not register them twice.
        /// </summary>
        public void SetSwipeEvent() {
            UIEventListener.Get(_backSprite).onDragStart = LogOnDragStart;
            UIEventListener.Get(_backSprite).onDrag = LogOnDrag;
            UIEventListener.Get(_backSprite).onDragEnd = LogOnDragEnd;
        }

        public void RemoveSwipeEvent() {
            UIEventListener.Get(_backSprite).onPress = null;
        }

        public void Clear()
        {
            // Empties the list; the icon objects instantiated in Awake stay in the grid.
            _radioIcons.Clear();
        }
    }
}
