/*
 * Builds and drives a horizontally paged tournament bracket. Setup clones a round template for
 * each round and gives each its own vertical scroll bar. After one frame it links cell lines,
 * syncs scrolling and selects the round holding the current cell. Changing rounds, by buttons or a
 * horizontal drag, slides the rounds root and tweens every cell's y between two positions stored
 * in _cellPosBank, so the chosen round and its neighbours line up. All rounds share one vertical
 * scroll: whichever round moves is copied to the others by PropagateScrollValue, and
 * RestrictWithinBounds clamps against the combined bounds of the rounds next to the selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard
{
    // トーナメント制御クラス.
    public class TournamentController : MonoBehaviour
    {
        [SerializeField]
        private GameObject _tournamentRoot;
        [SerializeField]
        private Transform _roundsRoot;
        /// <summary>
        /// Template round. Setup activates it only while cloning, so the clones start active, and
        /// hides it again afterwards.
        /// </summary>
        [SerializeField]
        private GameObject _originalRound;
        [SerializeField]
        private UIDragMultiScrollView _dragMultiScrollView;
        [SerializeField]
        private UIButton _prevButton;
        [SerializeField]
        private UIButton _nextButton;
        [SerializeField]
        private UIPanel _panel;
        [SerializeField]
        private UISprite _leftCurtainSprite;
        [SerializeField]
        private UISprite _rightCurtainSprite;
        [SerializeField]
        private Transform _scrollBarRoot;
        [SerializeField]
        private GameObject _originalScrollBarObj;
        [SerializeField]
        private UIGrid _radioIconGrid;
        [SerializeField]
        private GameObject _originalRadioIconObj;
        
        /// <summary>
        /// Round views in the same order as TournamentData.Rounds; indices also match _radioIcons
        /// and _cellPosBank.
        /// </summary>
        private List<TournamentRound> _rounds;
        
        private int _selectRoundIndex;
        
        /// <summary>
        /// For each round and cell, Item1 is the cell's y when a change starts and Item2 its target
        /// y. ApplyCellPosition lerps between them by the tween factor.
        /// </summary>
        private (float, float)[][] _cellPosBank;

        /// <summary>
        /// Spring currently pulling the scroll target back inside bounds; StopSpring ends it before
        /// a new one starts.
        /// </summary>
        private SpringPanelWithUpdate _currentSpring;

        private List<UISprite> _radioIcons;

        /// <summary>
        /// Set to false while a slide tween runs and back to true in the tween's onFinished. Every
        /// round-change entry point checks it.
        /// </summary>
        bool _isChangeableSelectRound = true;

        /// <summary>
        /// The rounds root is placed at -index * ROUND_WIDTH + ROUND_OFFSET_X, and rounds sit
        /// ROUND_WIDTH apart.
        /// </summary>
        private const float ROUND_OFFSET_X = -16;
        private const float ROUND_WIDTH = 240;
        /// <summary>
        /// Vertical gap between cells of the anchor round chosen by SetupCellPosition; every
        /// earlier round halves it.
        /// </summary>
        private const float PARENT_CELL_INTERVAL = 200;
        /// <summary>
        /// Thresholds compared against a single drag event's delta, not the total drag distance.
        /// </summary>
        private const float CHANGE_SELECT_ROUND_DRAG_THRESHOLD_X = 45.5f;
        private const float CHANGE_SELECT_ROUND_DRAG_NG_THRESHOLD_Y = 16.25f;
        private const float CHANGE_SELECT_ROUND_DURATION = 0.15f;
        private const float CURTAIN_ALPHA_MAX = 0.5f;

        private void Start()
        {
            _originalRound.SetActive(false);

            // Drags on the shared scroll view can also change rounds; the buttons call the same
            // step methods.
            UIEventListener.Get(_dragMultiScrollView.gameObject).onDrag += OnDrag;
            _prevButton.onClick.Add(new EventDelegate(ChangeSelectRoundToPrevious));
            _nextButton.onClick.Add(new EventDelegate(ChangeSelectRoundToNext));
        }

        /// <summary>
        /// セットアップ.
        /// </summary>
        /// <param name="data">データ.</param>
        /// <param name="currentCell">現在位置とするセル.</param>
        /// <param name="info">トーナメント試合の種類.</param>
        /// <param name="isVisible">表示有否.</param>
        /// <returns>完了通知</returns>
        public IEnumerator Setup(TournamentData data, TournamentCellData currentCell, GatheringInfo info, bool isVisible)
        {
            var roundCount = data.Rounds.Count;
            _rounds = new List<TournamentRound>(roundCount);
            _radioIcons = new List<UISprite>(roundCount);

            // Templates are active while cloning so the clones come out active; they are hidden
            // again once the loop ends.
            _originalRound.SetActive(true);
            _originalRadioIconObj.SetActive(true);
            _originalScrollBarObj.SetActive(true);
            
            var originalScrollBarPos = _originalScrollBarObj.transform.localPosition;

            var currentRound = 0;
            for (var i = 0; i < roundCount; i++)
            {
                var roundData = data.Rounds[i];

                var tournamentRound = NGUITools.AddChild(_roundsRoot.gameObject, _originalRound).GetComponent<TournamentRound>();
                var scrollBar = NGUITools.AddChild(_scrollBarRoot.gameObject, _originalScrollBarObj).GetComponent<UIScrollBar>();
                // Every cloned bar is put at the template's position, so all bars overlap in one
                // spot and SetScrollBarEnable decides which one is used.
                scrollBar.transform.localPosition = originalScrollBarPos;
                
                tournamentRound.ScrollView.verticalScrollBar = scrollBar;
                tournamentRound.ScrollBarPanel = scrollBar.GetComponent<UIPanel>();
                tournamentRound.ScrollBarCollider = scrollBar.backgroundWidget.GetComponent<BoxCollider>();
                
                tournamentRound.Setup(roundData, info);

                // Rounds are laid out left to right, ROUND_WIDTH apart; for example, round 2 sits
                // at x 480.
                tournamentRound.transform.localPosition = new Vector3(ROUND_WIDTH * i, 0, 0);
                
                _dragMultiScrollView.AddScrollView(tournamentRound.ScrollView);
                _rounds.Add(tournamentRound);
                
                _radioIcons.Add(NGUITools.AddChild(_radioIconGrid.gameObject, _originalRadioIconObj).GetComponent<UISprite>());

                // If several rounds contain the cell, the last one wins. With a null cell or no
                // match, round 0 is selected.
                if (currentCell != null && roundData.Cells.Contains(currentCell))
                {
                    currentRound = i;
                }
            }

            _originalRound.SetActive(false);
            _originalRadioIconObj.SetActive(false);
            _originalScrollBarObj.SetActive(false);
            
            _radioIconGrid.Reposition();

            // Sized to each round's cell count and zeroed; SetupCellPosition fills it on each
            // round change.
            _cellPosBank = new (float, float)[_rounds.Count][];
            for (var i = 0; i < _cellPosBank.Length; i++)
            {
                (float, float)[] cellPos = new (float, float)[_rounds[i].Cells.Count];

                for (var j = 0; j < cellPos.Length; j++)
                {
                    cellPos[j] = (0, 0);
                }

                _cellPosBank[i] = cellPos;
            }

            _dragMultiScrollView.OnPressCallback = OnPressScrollView;
            _dragMultiScrollView.OnScrollCallback = OnScrollWheel;
            if (roundCount > 0)
            {
                // Momentum end is hooked on round 0 only; it re-clamps the shared scroll.
                _rounds[0].ScrollView.onMomentumMove = OnMomentumMove;
            }
            // The panel stays transparent while the layout settles over the next frames and
            // becomes opaque after the second yield.
            _panel.alpha = 0;
            
            yield return null;
            
            AppendScrollBarEvent();
            foreach (TournamentRound tournamentRound in _rounds)
            {
                tournamentRound.SetCellEnable(true);
            }

            // Line ends are linked first so that UpdateLine inside ChangeSelectRoundIndex has
            // targets. The selection is then made immediately and silently, the focus cell is
            // centred, and the scroll is clamped without a spring.
            SetupCellLineEnd();
            PropagateScrollValue(currentRound);
            ChangeSelectRoundIndex(currentRound, true, false);
            ChangeFocusCellImmediate(currentCell);
            RestrictWithinBounds(true);
            SetVisible(isVisible);
            
            // The you mark is shown only when the bracket is visible and the current cell belongs
            // to the viewer.
            if (isVisible && currentCell != null && currentCell.ViewerId == PlayerStaticData.UserViewerID)
            {
                var cell = GetTournamentCell(currentCell);
                if (cell != null)
                {
                    cell.SetYouMarkVisible(true);
                }
            }
            
            yield return null;
            
            _panel.alpha = 1;
        }

        /// <summary>
        /// ドラッグ時の処理.
        /// </summary>
        /// <param name="obj">ドラッグ対象.</param>
        /// <param name="delta">差分.</param>
        private void OnDrag(GameObject obj, Vector2 delta)
        {
            // An event whose vertical delta is beyond ±16.25 counts as vertical scrolling and
            // never changes round. Otherwise an x delta above 45.5 (a drag to the right) goes to
            // the previous round, and one below -45.5 goes to the next.
            if (delta.y > CHANGE_SELECT_ROUND_DRAG_NG_THRESHOLD_Y || delta.y < -CHANGE_SELECT_ROUND_DRAG_NG_THRESHOLD_Y)
            {
                return;
            }

            if (delta.x > CHANGE_SELECT_ROUND_DRAG_THRESHOLD_X)
            {
                ChangeSelectRoundToPrevious();
            }
            else if (delta.x < -CHANGE_SELECT_ROUND_DRAG_THRESHOLD_X)
            {
                ChangeSelectRoundToNext();
            }
        }
        
        /// <summary>
        /// 選択している試合ラウンドを1つ前に切替.
        /// </summary>
        private void ChangeSelectRoundToPrevious()
        {
            if (!_isChangeableSelectRound)
            {
                return;
            }

            // Round 0 has no previous round; the call is ignored there.
            if (_selectRoundIndex <= 0)
            {
                return;
            }
            
            ChangeSelectRoundIndex(_selectRoundIndex - 1);
        }

        /// <summary>
        /// 選択している試合ラウンドを1つ後へ切替.
        /// </summary>
        private void ChangeSelectRoundToNext()
        {
            if (!_isChangeableSelectRound)
            {
                return;
            }

            // The last round has no next round; the call is ignored there.
            if (_selectRoundIndex >= _rounds.Count - 1)
            {
                return;
            }
            
            ChangeSelectRoundIndex(_selectRoundIndex + 1);
        }

        /// <summary>
        /// 選択している試合ラウンドを切替.
        /// </summary>
        /// <param name="isImmediate">即時切替有否.</param>
        /// <param name="isPlaySe">効果音再生有否.</param>
        private void ChangeSelectRoundIndex(int index, bool isImmediate = false, bool isPlaySe = true)
        {
            if (!_isChangeableSelectRound)
            {
                return;
            }

            // Records each cell's current y as the start point and computes the target layout for
            // the new index.
            SetupCellPosition(index);

            // For example, index 2 moves the root to x = -2 * 240 - 16 = -496.
            var afterRoundsPos = new Vector3(-index * ROUND_WIDTH + ROUND_OFFSET_X, 0, 0);

            if (isImmediate)
            {
                // Jumps to the final state: factor 1 applies the targets and the new alphas.
                // _selectRoundIndex still holds the old index here, which the alpha methods lerp
                // away from.
                _roundsRoot.localPosition = afterRoundsPos;
                ApplyCellPosition(1);
                UpdateCellLine();
                UpdateWatchPosition();
                UpdateRoundAlpha(_selectRoundIndex, index, 1);
                UpdateCurtainAlpha(_selectRoundIndex, index, 1);
                UpdateScrollViewBounds();
                _panel.SetDirty();
            }
            else
            {
                // AdjustCellPositionToFocusCell must run before _selectRoundIndex is overwritten,
                // because it measures the step from the old index.
                _isChangeableSelectRound = false;
                AdjustCellPositionToFocusCell(index);
                // Passing -1 matches no round, so every round's watch toggle is disabled during
                // the slide.
                UpdateRoundWatchEnable(-1);
                // Captured because _selectRoundIndex is overwritten before the tween callbacks
                // run.
                var beforeIndex = _selectRoundIndex;
                // Runs every tween frame with an eased factor going from 0 to 1. Each frame it
                // re-lerps cell y, redraws lines, fades rounds and curtains, flags bounds, and
                // clamps immediately so the shared scroll never leaves bounds mid-slide.
                var tweenPos = TweenPositionWithUpdate.Begin(_roundsRoot.gameObject, CHANGE_SELECT_ROUND_DURATION, afterRoundsPos, (factor) =>
                {
                    ApplyCellPosition(factor);
                    UpdateCellLine();
                    UpdateWatchPosition();
                    UpdateRoundAlpha(beforeIndex, index, factor);
                    UpdateCurtainAlpha(beforeIndex, index, factor);
                    UpdateScrollViewBounds();
                    RestrictWithinBounds(true);
                    _panel.SetDirty();
                });
                tweenPos.method = UITweener.Method.EaseOut;
                // Unlocks round changes and ends with a spring clamp instead of a jump.
                tweenPos.onFinished.Add(new EventDelegate(() =>
                {
                    _isChangeableSelectRound = true;
                    RestrictWithinBounds(false);
                }));
            }
            
            // Committed at once, even while the tween runs, so the watch toggle, scroll bar, radio
            // icons and arrows reflect the new round right away.
            _selectRoundIndex = index;
            UpdateRoundWatchEnable(index);
            ChangeScrollBarController();
            UpdateRadioIcon();
            UpdateArrowButton();

            if (isPlaySe)
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
            }
        }

        /// <summary>
        /// 指定のセルを画面の中心へ移動（即時）.
        /// </summary>
        /// <param name="focusCell">対象セル</param>
        private void ChangeFocusCellImmediate(TournamentCellData focusCell)
        {
            if (focusCell == null)
            {
                return;
            }
            
            // The cell is looked up in the selected round only; a cell outside that round leaves
            // the scroll unchanged.
            var currentRound = _rounds[_selectRoundIndex];
            var tournamentCell = currentRound.Cells.FirstOrDefault(c => c != null && c.Data == focusCell);
            if (tournamentCell == null)
            {
                return;
            }
            
            var panelTransform = currentRound.ScrollView.panel.transform;
            // The cell's position in panel space, negated, is the move that brings it to the
            // panel's origin vertically. x is replaced by the panel's own local x.
            var roundsLocalPos = panelTransform.transform.InverseTransformPoint(tournamentCell.transform.position) * -1;
            roundsLocalPos.x = panelTransform.localPosition.x;
            currentRound.ScrollView.MoveRelative(roundsLocalPos);
            
            // The moved round's scroll is copied to the others so they stay in step.
            PropagateScrollValue(_selectRoundIndex);
        }

        /// <summary>
        /// 選択しているトーナメントのラジオアイコンを更新.
        /// </summary>
        private void UpdateRadioIcon()
        {
            for (var i = 0; i < _radioIcons.Count; i++)
            {
                _radioIcons[i].spriteName = i == _selectRoundIndex ? "carousel_marker_on" : "carousel_marker_off";
            }
        }

        /// <summary>
        /// 矢印ボタンの表示状態を更新.
        /// </summary>
        private void UpdateArrowButton()
        {
            // Each arrow is hidden at its end of the bracket, matching the limits in
            // ChangeSelectRoundToPrevious and ChangeSelectRoundToNext.
            _prevButton.gameObject.SetActive(_selectRoundIndex > 0);
            _nextButton.gameObject.SetActive(_selectRoundIndex < _rounds.Count - 1);
        }

        /// <summary>
        /// 位置情報バンクのセットアップ.
        /// </summary>
        /// <param name="selectRoundIndex">対象ラウンド.</param>
        private void SetupCellPosition(int selectRoundIndex)
        {
            for (var i = 0; i < _rounds.Count; i++)
            {
                var round = _rounds[i];
                for (var j = 0; j < round.Cells.Count; j++)
                {
                    // Item1 holds the cells' y as they are now, the start point of any slide.
                    _cellPosBank[i][j].Item1 = round.Cells[j].transform.localPosition.y;
                }
            }

            var nearRoundIndex = 0;
            var parentCellInterval = PARENT_CELL_INTERVAL;
            // Chooses the anchor round by scanning from selectRoundIndex + 1 down to
            // selectRoundIndex - 1 and taking the first index in range. Usually that is the round
            // after the selection; it is the selection itself when the selection is the last
            // round. The anchor's cells get targets 0, -200, -400 and so on.
            for (var i = selectRoundIndex + 1; i >= selectRoundIndex - 1; i--)
            {
                if (i < _rounds.Count && i >= 0)
                {
                    nearRoundIndex = i;
                    var nearRound = _rounds[i];
                    for (var j = 0; j < nearRound.Cells.Count; j++)
                    {
                        _cellPosBank[i][j].Item2 = -200 * j;
                    }

                    break;
                }
            }

            var parentCenter = parentCellInterval * 0.5f;
            // Rounds before the anchor are placed from their parents. Each step halves the
            // interval, and a child at position k in its parent's Children sits at parentY +
            // interval/2 - interval*k. With a parent at 0 and an interval of 100, the children go
            // to 50 and -50; one round further, with interval 50, they go to parentY ± 25.
            for (var i = nearRoundIndex - 1; i >= 0; i--)
            {
                var nearRound = _rounds[i];
                var parentRound = _rounds[i + 1];

                // When the parent round is an extra round, cells copy the parent's targets index
                // by index and the interval is not halved.
                if (parentRound.Data.IsExtraRound)
                {
                    for (var j = 0; j < nearRound.Cells.Count; j++)
                    {
                        _cellPosBank[i][j].Item2 = _cellPosBank[i + 1][j].Item2;
                    }

                    continue;
                }

                parentCellInterval *= 0.5f;
                parentCenter = parentCellInterval * 0.5f;
                
                for (var j = 0; j < nearRound.Cells.Count; j++)
                {
                    var cell = nearRound.Cells[j];
                    var parentCellIndex = GetParentCellIndex(cell, parentRound, out var parentChildIndex);
                    var parentPosY = _cellPosBank[i + 1][parentCellIndex].Item2;
                    _cellPosBank[i][j].Item2 = parentPosY + parentCenter - parentCellInterval * parentChildIndex;
                }
            }
            
            // Rounds after the anchor are placed from their children. A cell with children sits at
            // the midpoint of its first child and the next child cell; children at -100 and -300
            // give -200. A cell without children sits PARENT_CELL_INTERVAL below the y last set by
            // a cell that had children, or at -200 if none has yet.
            for (var i = nearRoundIndex + 1; i < _rounds.Count; i++)
            {
                var nearRound = _rounds[i];
                var childRound = _rounds[i - 1];

                // Cells of an extra round copy the previous round's targets index by index.
                if (nearRound.Data.IsExtraRound)
                {
                    for (var j = 0; j < nearRound.Cells.Count; j++)
                    {
                        _cellPosBank[i][j].Item2 = _cellPosBank[i - 1][j].Item2;
                    }
                    
                    continue;
                }

                var startPos = 0F;
                for (var j = 0; j < nearRound.Cells.Count; j++)
                {
                    var cell = nearRound.Cells[j];
                    var childCellIndex = GetChildCellIndex(cell, childRound);

                    if (childCellIndex >= 0)
                    {
                        startPos = _cellPosBank[i][j].Item2 = (_cellPosBank[i - 1][childCellIndex].Item2 + _cellPosBank[i - 1][childCellIndex + 1].Item2) * 0.5f;
                    }
                    else
                    {
                        _cellPosBank[i][j].Item2 = startPos - PARENT_CELL_INTERVAL;
                    }
                }
            }
        }

        /// <summary>
        /// 指定の親セルを取得.
        /// </summary>
        /// <param name="childCell">子セル</param>
        /// <param name="parentRound">親ラウンド.</param>
        /// <param name="childIndex">子セルのインデックス</param>
        /// <returns>親セルのインデックス</returns>
        private int GetParentCellIndex(TournamentCell childCell, TournamentRound parentRound, out int childIndex)
        {
            var childCellData = childCell.Data;
            var parentCells = parentRound.Cells;

            // Linear search by reference through each parent's Children array. The child's index
            // within that array becomes k in the layout formula. Returns -1 when no parent lists
            // the child.
            for (var i = 0; i < parentCells.Count; i++)
            {
                var parentCellData = parentCells[i].Data;
                if (parentCellData.Children != null)
                {
                    for (var j = 0; j < parentCellData.Children.Length; j++)
                    {
                        if (parentCellData.Children[j] == childCellData)
                        {
                            childIndex = j;
                            return i;
                        }
                    }
                }
            }
            
            childIndex = -1;
            return -1;
        }

        /// <summary>
        /// 指定の子セルを取得.
        /// </summary>
        /// <param name="parentCell">親セル</param>
        /// <param name="childRound">子ラウンド.</param>
        /// <returns>子セルのインデックス</returns>
        private int GetChildCellIndex(TournamentCell parentCell, TournamentRound childRound)
        {
            var parentCellData = parentCell.Data;
            var childCells = childRound.Cells;

            // Returns the first child cell whose Parent is this cell. The caller takes the
            // following index as its sibling.
            for (var i = 0; i < childCells.Count; i++)
            {
                if (childCells[i].Data.Parent == parentCellData)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// 指定の試合ラウンドのフォーカスセルに移動するようにふるまいを調整. 
        /// </summary>
        /// <param name="selectRoundIndex">対象ラウンド.</param>
        private void AdjustCellPositionToFocusCell(int selectRoundIndex)
        {
            var roundIndexDiff = selectRoundIndex - _selectRoundIndex;
            // Only a step to an adjacent round is adjusted. A step of 0, or of more than one
            // round, keeps the raw targets.
            if (roundIndexDiff < -1 || roundIndexDiff > 1)
            {
                return;
            }

            if (roundIndexDiff == 0)
            {
                return;
            }

            var nearRound = _rounds[_selectRoundIndex];
            var center = nearRound.ScrollView.panel.clipOffset.y;
            var nearestCellIndex = -1;
            var nearestDiff = float.MaxValue;
            // Finds the cell of the current round nearest the panel's vertical clip centre; on a
            // tie, the later index wins because of <=.
            for (var i = 0; i < nearRound.Cells.Count; i++)
            {
                var diff = Mathf.Abs(nearRound.Cells[i].transform.localPosition.y - center);
                if (diff <= nearestDiff)
                {
                    nearestDiff = diff;
                    nearestCellIndex = i;
                }
            }

            var posSet = _cellPosBank[_selectRoundIndex][nearestCellIndex];
            var current = posSet.Item1;
            var after = posSet.Item2;
            // Every target is shifted by that cell's current-minus-target offset, so the cell
            // stays still on screen while the others move around it. A cell at -150 with target
            // -400 shifts all targets by +250.
            var relativePos = current - after;
            for (var i = 0; i < _rounds.Count; i++)
            {
                for (var j = 0; j < _rounds[i].Cells.Count; j++)
                {
                    _cellPosBank[i][j].Item2 += relativePos;
                }
            }
        }

        /// <summary>
        /// セルの座標に位置情報バンクの値を反映.
        /// </summary>
        /// <param name="factor">Lerp用の係数</param>
        private void ApplyCellPosition(float factor)
        {
            for (var i = 0; i < _rounds.Count; i++)
            {
                var round = _rounds[i];
                for (var j = 0; j < round.Cells.Count; j++)
                {
                    var cell = round.Cells[j];
                    var cellPos = _cellPosBank[i][j];
                    // Factor 0 keeps the start y and factor 1 reaches the target.
                    UIUtil.SetLocalPositionY(cell.transform, Mathf.Lerp(cellPos.Item1, cellPos.Item2, factor));
                }
            }
        }

        /// <summary>
        /// 見守る者の位置更新.
        /// </summary>
        private void UpdateWatchPosition()
        {
            foreach (var round in _rounds)
            {
                round.UpdateWatchPosition();
            }
        }

        /// <summary>
        /// 各ラウンドのアルファ変更.
        /// </summary>
        /// <param name="beforeIndex">更新前インデックス.</param>
        /// <param name="afterIndex">更新後インデックス.</param>
        /// <param name="factor">Lerp用の係数</param>
        private void UpdateRoundAlpha(int beforeIndex, int afterIndex, float factor)
        {
            const float MAX_ALPHA = 1;
            const float MIN_ALPHA = 0;
            
            // Round alpha is 2 - |diff| clamped to 0..1, so the selected round and its neighbours
            // are 1 and rounds two or more away are 0. Watch alpha is 1 - |diff| clamped, which is
            // 1 only for the selected round. Both are lerped from the old index to the new one.
            float CalcRoundAlpha(int indexDiff) => Mathf.Max(MIN_ALPHA, Mathf.Min(MAX_ALPHA, 2 - Mathf.Abs(indexDiff)));
            float CalcWatchAlpha(int indexDiff) => Mathf.Max(MIN_ALPHA, Mathf.Min(MAX_ALPHA, 1 - Mathf.Abs(indexDiff)));

            for (var i = 0; i < _rounds.Count; i++)
            {
                var round = _rounds[i];
                var beforeAlpha = CalcRoundAlpha(i - beforeIndex);
                var afterAlpha = CalcRoundAlpha(i - afterIndex);
                round.ScrollView.panel.alpha = Mathf.Lerp(beforeAlpha, afterAlpha, factor);
                
                beforeAlpha = CalcWatchAlpha(i - beforeIndex);
                afterAlpha = CalcWatchAlpha(i - afterIndex);
                round.SetWatchAlpha(Mathf.Lerp(beforeAlpha, afterAlpha, factor));
            }
        }
        
        /// <summary>
        /// 押下可能なを選択している試合ラウンドのトグル状態を切替.
        /// </summary>
        /// <param name="selectRoundIndex">対象ラウンド.</param>
        private void UpdateRoundWatchEnable(int selectRoundIndex)
        {
            for (var i = 0; i < _rounds.Count; i++)
            {
                _rounds[i].SetWatchEnable(i == selectRoundIndex);
            }
        }
        
        /// <summary>
        /// カーテンのアルフア更新.
        /// </summary>
        /// <param name="beforeIndex">更新前インデックス.</param>
        /// <param name="afterIndex">更新後インデックス.</param>
        /// <param name="factor">Lerp用の係数</param>
        private void UpdateCurtainAlpha(int beforeIndex, int afterIndex, float factor)
        {
            // The left curtain is at half alpha whenever a round exists to the left of the index,
            // and the right curtain whenever one exists to the right. Each is lerped between the
            // old and new index.
            var beforeLeftCurtainAlpha = beforeIndex <= 0 ? 0 : CURTAIN_ALPHA_MAX;
            var afterLeftCurtainAlpha = afterIndex <= 0 ? 0 : CURTAIN_ALPHA_MAX;
            _leftCurtainSprite.alpha = Mathf.Lerp(beforeLeftCurtainAlpha, afterLeftCurtainAlpha, factor);

            var maxRounds = _rounds.Count - 1;
            var beforeRightCurtainAlpha = beforeIndex >= maxRounds ? 0 : CURTAIN_ALPHA_MAX;
            var afterRightCurtainAlpha = afterIndex >= maxRounds ? 0 : CURTAIN_ALPHA_MAX;
            _rightCurtainSprite.alpha = Mathf.Lerp(beforeRightCurtainAlpha, afterRightCurtainAlpha, factor);
        }
        
        /// <summary>
        /// セルの線を更新.
        /// </summary>
        private void UpdateCellLine()
        {
            for (var i = 0; i < _rounds.Count; i++)
            {
                var cells = _rounds[i].Cells;
                for (var j = 0; j < cells.Count; j++)
                {
                    cells[j].UpdateLine();
                }
            }
        }

        /// <summary>
        /// セルの線の受け渡し先を設定
        /// </summary>
        private void SetupCellLineEnd()
        {
            // The last round has no parent round, so it is skipped and its cells get no line end
            // here.
            for (var i = 0; i < _rounds.Count - 1; i++)
            {
                var cells = _rounds[i].Cells;
                var parentCells = _rounds[i + 1].Cells;
                
                for (var j = 0; j < cells.Count; j++)
                {
                    var cell = cells[j];

                    if (cell.Data.IsPreExtra)
                    {
                        // A pre-extra cell points at the right connector of the first other cell
                        // in its own round. UpdateLine then stops that line halfway plus 48.
                        cell.SetLineEndTransform(cells.Find(c => c != cell).RightConnectorTransform);
                        continue;
                    }

                    var parentCellData = cell.Data.Parent;
                    var parentCell = parentCells.Find(c => c != null && c.Data == parentCellData);

                    // If the parent is not found, the cell's line end is left as it was.
                    if (parentCell != null)
                    {
                        cell.SetLineEndTransform(parentCell.LeftConnectorTransform);
                    }
                }
            }
        }

        /// <summary>
        /// スクロールRectの更新.
        /// </summary>
        private void UpdateScrollViewBounds()
        {
            foreach (var round in _rounds)
            {
                // Cells have moved, so each round's bounds are flagged for recalculation before
                // the next clamp.
                round.ScrollView.NeedsCalculateBounds = true;
            }
        }
        
        /// <summary>
        /// スクロールバーの制御対象を変更.
        /// </summary>
        private void ChangeScrollBarController()
        {
            var scrollTargetRoundIndex = GetScrollTargetRoundIndex();
            
            for (var i = 0; i < _rounds.Count; i++)
            {
                _rounds[i].SetScrollBarEnable(i == scrollTargetRoundIndex);
            }
        }

        /// <summary>
        /// スクロール対象の試合ラウンドのインデックスを取得.
        /// </summary>
        /// <returns>対象ラウンド</returns>
        private int GetScrollTargetRoundIndex()
        {
            // The round before the selection drives scrolling, or round 0 when round 0 or 1 is
            // selected. For example, selecting round 3 makes round 2 the target.
            return Mathf.Max(0, _selectRoundIndex - 1);
        }

        /// <summary>
        /// スクロールバーのイベントを追加.
        /// </summary>
        private void AppendScrollBarEvent()
        {
            foreach (var round in _rounds)
            {
                // Pressing or dragging any round's bar copies that round's scroll to every other
                // round.
                var listener = UIEventListener.Get(round.ScrollView.verticalScrollBar.backgroundWidget.gameObject);
                listener.onPress += OnPressScrollBar;
                listener.onDrag += OnDragScrollBar;
            }
        }

        /// <summary>
        /// 各ラウンドの同期.
        /// </summary>
        private void OnPressScrollBar(GameObject go, bool isPressed)
        {
            PropagateScrollValue(GetRoundIndexByScrollBar(go.GetComponentInParent<UIScrollBar>()));
        }
        
        /// <summary>
        /// 制御対象以外のスクロールバーをドラッグした際の処理.
        /// </summary>
        private void OnDragScrollBar(GameObject go, Vector2 delta)
        {
            PropagateScrollValue(GetRoundIndexByScrollBar(go.GetComponentInParent<UIScrollBar>()));
        }
        
        /// <summary>
        /// スクロールバーからインデックスを取得.
        /// </summary>
        /// <param name="scrollBar">スクロールバー.</param>
        /// <returns>インデックス</returns>
        private int GetRoundIndexByScrollBar(UIScrollBar scrollBar)
        {
            for (var i = 0; i < _rounds.Count; i++)
            {
                if (_rounds[i].ScrollView.verticalScrollBar == scrollBar)
                {
                    return i;
                }
            }

            // -1 when the bar belongs to no round.
            return -1;
        }

        /// <summary>
        /// 指定のラウンド以外に対して変更情報（クリップオフセット、行列、慣性）を伝播.
        /// </summary>
        /// <param name="roundIndex">対象ラウンド</param>
        private void PropagateScrollValue(int roundIndex)
        {
            var selectRound = _rounds[roundIndex];
            var scrollView = selectRound.ScrollView;
            var transformRef = scrollView.transform;
            // Position, clip offset and momentum are copied to every other round, so all rounds
            // scroll as one.
            var roundsLocalPos = transformRef.localPosition;
            var clipOffset = scrollView.panel.clipOffset;
            var currentMomentum = scrollView.currentMomentum;
            
            foreach (var round in _rounds)
            {
                if (round == selectRound)
                {
                    continue;
                }

                var targetScroll = round.ScrollView;
                targetScroll.transform.localPosition = roundsLocalPos;
                targetScroll.panel.clipOffset = clipOffset;
                targetScroll.panel.SetDirty();
                targetScroll.currentMomentum = currentMomentum;
            }
        }

        /// <summary>
        /// ビュー範囲内に制約.
        /// </summary>
        /// <param name="isPressed">押下状態.</param>
        private void OnPressScrollView(bool isPressed)
        {
            // Clamping waits until release so that dragging is not fought by the spring.
            if (!isPressed)
            {
                RestrictWithinBounds(isImmediate: false);
            }
        }
        
        /// <summary>
        /// スクロールホイールが変更された際の処理
        /// </summary>
        /// <param name="delta">変更量</param>
        private void OnScrollWheel(float delta)
        {
            RestrictWithinBounds(isImmediate: false);
        }

        /// <summary>
        /// 慣性移動後に実行される処理.
        /// </summary>
        private void OnMomentumMove()
        {
            RestrictWithinBounds(isImmediate: false);
        }
        
        /// <summary>
        /// ビュー範囲内に制約.
        /// </summary>
        /// <param name="isImmediate">即時反映有否.</param>
        private void RestrictWithinBounds(bool isImmediate)
        {
            var targetIndex = GetScrollTargetRoundIndex();
            
            var targetScroll = _rounds[targetIndex].ScrollView;
            var constraintBounds = targetScroll.bounds;
            // Starts from the target round's bounds and widens only the y range to cover the
            // rounds from one before to one after the selection, each clamped to the valid
            // indices.
            for (var i = Mathf.Max(0, _selectRoundIndex - 1); i <= Mathf.Min(_selectRoundIndex + 1, _rounds.Count - 1); i++)
            {
                var bounds = _rounds[i].ScrollView.bounds;
                if (bounds.min.y < constraintBounds.min.y)
                {
                    var min = constraintBounds.min;
                    min.y = bounds.min.y;
                    constraintBounds.min = min;
                }
                if (constraintBounds.max.y < bounds.max.y)
                {
                    var max = constraintBounds.max;
                    max.y = bounds.max.y;
                    constraintBounds.max = max;
                }
            }

            var constraint = targetScroll.panel.CalculateConstrainOffset(constraintBounds.min, constraintBounds.max);
            // Only vertical corrections are applied, and offsets with a squared length of 0.1 or
            // less are ignored.
            constraint.x = 0;
            if (constraint.sqrMagnitude > 0.1f)
            {
                if (isImmediate)
                {
                    // The immediate path jumps, clears momentum and scroll, then copies the result
                    // to the other rounds.
                    targetScroll.MoveRelative(constraint);
                    targetScroll.currentMomentum = Vector3.zero;
                    targetScroll.CurrentScroll = 0;
                    PropagateScrollValue(targetIndex);
                }
                else
                {
                    // The spring target is rounded to whole units. The rounds are re-synced on
                    // every spring update and once more when the spring finishes.
                    var pos = targetScroll.transform.localPosition + constraint;
                    pos.x = Mathf.Round(pos.x);
                    pos.y = Mathf.Round(pos.y);
                    
                    // A running spring is finished first, so only one spring drives the target at
                    // a time.
                    StopSpring();
                    var spring = SpringPanelWithUpdate.Begin(targetScroll.gameObject, pos, 8, () =>
                    {
                        PropagateScrollValue(targetIndex);
                    });
                    spring.onUpdate = () =>
                              {
                                  PropagateScrollValue(targetIndex);
                              };
                    _currentSpring = spring;
                }
            }
        }

        private void StopSpring()
        {
            if (_currentSpring == null)
            {
                return;
            }
            
            // A spring that already stopped is just forgotten; an active one has its finish
            // callback run before being disabled.
            if (!_currentSpring.enabled)
            {
                _currentSpring = null;
                return;
            }

            if (_currentSpring.onFinished != null)
            {
                _currentSpring.onFinished();
            }

            _currentSpring.enabled = false;
            _currentSpring = null;
        }

        /// <summary>
        /// 表示/非表示を切り替え.
        /// </summary>
        ///　<param name="isVisible">表示有否.</param>
        public void SetVisible(bool isVisible)
        {
            _tournamentRoot.SetActive(isVisible);
        }
        
        /// <summary>
        /// セルデータからセルを取得.
        /// </summary>
        /// <param name="cellData">セルデータ</param>
        /// <returns>セル</returns>
        private TournamentCell GetTournamentCell(TournamentCellData cellData)
        {
            foreach (var round in _rounds)
            {
                // Returns the first match across rounds in order, or null when no round holds the
                // data.
                var cell = round.Cells.FirstOrDefault(c => c.Data == cellData);
                if (cell != null)
                {
                    return cell;
                }
            }
            
            return null;
        }
    }
}
