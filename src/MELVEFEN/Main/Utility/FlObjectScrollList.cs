/*
 * Drives a scrolling list whose layout comes from three anchor transforms under the root object: a
 * start anchor, a next anchor one item step away, and an end anchor that bounds the visible area.
 * CheckDirection reads the anchor geometry to pick the scroll axis and a sign. UpdateScrollLength
 * turns anchor distances and the item count into a scroll range, and UpdateScrollIndex turns the
 * scroll position into a current item and a window of indices in or near view. UpdateScrollAll
 * runs these in that order after every position change and at the end of each update pass, moves
 * the item root along the axis, raises the item update flag and syncs an optional scroll bar and
 * check button list. Callers read ItemUpdate, GetItemInfoIndex, GetFixItemInfoIndex and
 * GetItemPosition to fill and place their own item objects.
 */
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
    public class FlObjectScrollList : FlScrollBase
    {
        //NOTE:
        //가로로 돌아갈 때는 반드시 start는 가장 왼쪽, end가 가장 오른쪽에 있어야한다.
        //세로로 돌아갈 때는 반드시 start는 가장 위쪽, end는 가장 아래쪽에 있어야한다.
        //next가 start보다 양의 방향에 있으면 끝에서 처음 방향으로 이동.start보다 음의 방향에 있으면 처음에서 끝 방향으로 이동.

        public enum ItemAnchorTypes
        {
            Start,
            Next,
            End,
        }

        private string _itemRootObjectName = "";
        private string _itemStartObjectPath = "";
        private GameObject _itemRootObject = null;
        private GameObject _itemParentObject = null;
        private Transform _itemStartObject = null;
        private Transform _itemNextObject = null;
        private Transform _itemEndObject = null;
        
        private Vector3 _currentItemStartPosition = Vector3.one;
        /// <summary>
        /// Starts far from any real position, so the first comparison in UpdateScrollAll always
        /// exceeds _updateAccuracy.
        /// </summary>
        private Vector3 _prevItemStartPosition = Vector3.one * -float.MaxValue;
        
        private string _itemNextObjectPath = "";
        private string _itemEndObjectPath = "";
        private FlUIDirectionTypes _directionType = FlUIDirectionTypes.BottomToTop;

        /// <summary>
        /// Distance along the scroll axis from the start anchor to the next anchor, which is the
        /// length of one item; with 100, item 3 sits 300 units from the start.
        /// </summary>
        private float _itemPositionOffset = 0.0f;
        /// <summary>
        /// Distance along the scroll axis from the start anchor to the end anchor, which is the
        /// span of the visible area.
        /// </summary>
        private float _itemEndPositionOffset = 0.0f;
        /// <summary>
        /// Added to z by GetItemPosition for every item.
        /// </summary>
        private float _itemDepth = -1.0f;

        private int _currentIndex = 0;
        /// <summary>
        /// Set to int.MinValue so the first comparison with _currentIndex differs.
        /// </summary>
        private int _prevIndex = int.MinValue;

        /// <summary>
        /// First and last item indices to draw, set by UpdateScrollIndex; in Endless mode they can
        /// fall below 0 or above _itemCount - 1.
        /// </summary>
        private int _currentMinIndex = 0;
        private int _currentMaxIndex = 0;
        /// <summary>
        /// Current index folded into 0.._itemCount - 1, which is the value shown by the check
        /// button list.
        /// </summary>
        private int _currentFixIndex = 0;
        
        
        private float _allItemLength = 0;
        
        /// <summary>
        /// +1 when scroll positions grow positive (TopToButtom, RightToLeft) and -1 when they grow
        /// negative (BottomToTop, LeftToRight); it is multiplied in wherever a position becomes an
        /// index or a bar value.
        /// </summary>
        private int _directionSign = 1;
        
        private int _itemCount = 0;
        private int _visibleItemCount = 0;

        /// <summary>
        /// Compared with a squared distance, so the start anchor must move more than about 0.0316
        /// units to count as moved.
        /// </summary>
        private float _updateAccuracy = 0.001f;

        /// <summary>
        /// True for the pass in which the index, the anchor layout or a forced request changed;
        /// exposed through ItemUpdate.
        /// </summary>
        private bool _itemUpdateFlag = false;
        /// <summary>
        /// One-shot request, consumed by the next UpdateScrollAll.
        /// </summary>
        private bool _forceItemUpdateFlag = false;

        private bool _isItemStop = false;

        //other ui
        private string _scrollBarMotionPath = "MOT_frm_scrollBar";
        private FlScrollBar _scrollBar = null;

        private string _checkButtonListMotionPath = "MOT_frm_checkButtonList";
        private FlCheckButtonList _checkButtonList = null;

        /// <summary>
        /// True while an animated target set through SetScrollPosition is pending. It stops
        /// UpdateScrollIndex from overwriting _targetScrollPosition with the snapped index position
        /// until Update_Scroll_Init clears it.
        /// </summary>
        private bool _isSettingValueFromOuter = false;

        /// <summary>
        /// Paths and names are stored before Create, which runs the base setup and then, if the
        /// object exists, calls Reset for a first forced refresh.
        /// </summary>
        public FlObjectScrollList(FlRoot root, GameObject rootObject, Camera camera, string itemRootObjectName = "ScrollListItemRoot", GameObject itemParentObject = null, string motionPath = "MOT_", string hitAreaObjectPath = "OBJ_hit", string itemStartObjectPath = "OBJ_pos_start", string itemNextObjectPath = "OBJ_pos_next", string itemEndObjectPath = "OBJ_pos_end")
            : base (root, rootObject, camera, motionPath, hitAreaObjectPath)
        {
            _title = "ObjectScrollList";
            _logColor = FlLog.ColorTypes.Orange;

            _itemStartObjectPath = itemStartObjectPath;
            _itemNextObjectPath = itemNextObjectPath;
            _itemEndObjectPath = itemEndObjectPath;

            _itemRootObjectName = itemRootObjectName;
            _itemParentObject = itemParentObject;

            Create();
        }

        protected override void Create()
        {
            base.Create();

            if (_exist == false)
                return;
            
            Reset();
        }

        /// <summary>
        /// Re-resolves every dependent part against a new root. The anchors come first, because
        /// direction and the exist state are derived from them; then the optional scroll bar and
        /// check button list; and last a fresh item root. Each later step returns early once _exist
        /// is false, so a missing anchor leaves them untouched.
        /// </summary>
        public override void SetRootMotionPath(GameObject rootObject, string motionPath)
        {
            base.SetRootMotionPath(rootObject, motionPath);

            SetOtherPath(_itemStartObjectPath, _itemNextObjectPath, _itemEndObjectPath);
            SetScrollBar(_scrollBarMotionPath);
            SetCheckButtonList(_checkButtonListMotionPath);

            SetItemRootObject(_itemRootObjectName, _itemParentObject);
        }

        public override void Reset()
        {
            base.Reset();

            if (_exist == false)
            {
                return;
            }
            
            // Forcing the flag makes the following UpdateScrollAll report an item update even when
            // the index and anchors are unchanged.
            _forceItemUpdateFlag = true;

            UpdateScrollAll();
        }

        public override void Release()
        {
            base.Release();

            if (_exist == false)
            {
                return;
            }

            if(_scrollBar != null)
            {
                _scrollBar.Release();
                _scrollBar = null;
            }

            if(_checkButtonList != null)
            {
                _checkButtonList.Release();
                _checkButtonList = null;
            }

            // Destroying the item root also destroys every item object parented under it.
            if(_itemRootObject != null)
            {
                GameObject.Destroy(_itemRootObject);
            }

            _exist = false;
        }

        #region SetMethod
        /// <summary>
        /// All three anchors are looked up before any is checked; the first missing one, in start,
        /// next, end order, marks the list as not existing and is named in the log.
        /// </summary>
        public void SetOtherPath(string itemStartObjectPath, string itemNextObjectPath, string itemEndObjectPath)
        {
            if (_exist == false)
            {
                return;
            }

            _itemStartObject = FlUtility.Find<Transform>(_rootObject, itemStartObjectPath);
            _itemNextObject = FlUtility.Find<Transform>(_rootObject, itemNextObjectPath);
            _itemEndObject = FlUtility.Find<Transform>(_rootObject, itemEndObjectPath);

            if (_itemStartObject == null)
            {
                _exist = false;
                SetErrorLog("Cannot find start object");

                return;
            }

            if (_itemNextObject == null)
            {
                _exist = false;
                SetErrorLog("Cannot find next object");

                return;
            }

            if (_itemEndObject == null)
            {
                _exist = false;
                SetErrorLog("Cannot find end object");

                return;
            }

            // The direction is derived only once all three anchors have been found.
            CheckDirection();

            SetLog("Direction is " + _directionType);
        }
        
        /// <summary>
        /// The name is stored before the existence check, so a later SetRootMotionPath reuses it.
        /// Any previous root is destroyed and a new one is created. A null parent leaves the new
        /// root at the scene top level and keeps the stored _itemParentObject as it was.
        /// </summary>
        public void SetItemRootObject(string newName, GameObject parentObject)
        {
            _itemRootObjectName = newName;

            if (_exist == false)
                return;

            if (_itemRootObject != null)
            {
                GameObject.Destroy(_itemRootObject);
            }

            _itemRootObject = new GameObject(_itemRootObjectName);
            _itemRootObject.name = newName;

            if (parentObject == null)
            {
                return;
            }

            _itemParentObject = parentObject;

            if (_itemParentObject != null)
            {
                _itemRootObject.transform.parent = _itemParentObject.transform;
            }
        }

        /// <summary>
        /// A missing motion releases any existing bar. Handlers are attached only when a bar is
        /// newly created, and an existing bar is re-pointed through SetRootMotionPath.
        /// </summary>
        public void SetScrollBar(string motionPath)
        {
            if (_exist == false)
                return;
            
            FlMotion resultMotion = FlUtility.FindUI<FlMotion>(_root, _rootObject, motionPath);
            if(resultMotion == null)
            {
                if(_scrollBar != null)
                {
                    _scrollBar.Release();
                    _scrollBar = null;
                }

                return;
            }

            if (_scrollBar == null)
            {
                _scrollBar = new FlScrollBar(_root, resultMotion.GameObject, _camera, motionPath);

                if(_scrollBar.Exist == false)
                {
                    _scrollBar.Release();
                    _scrollBar = null;
                    return;
                }

                _scrollBar.ActionDownIn += OnDownInScrollBar;
                _scrollBar.ActionDownLoop += OnDownLoopScrollBar;
            }

            _scrollBar.SetRootMotionPath(resultMotion.GameObject, motionPath);
        }

        /// <summary>
        /// Bar values hold the position times _directionSign, so multiplying again restores the
        /// signed scroll position; for example, a bar value of 300 with sign -1 gives -300.
        /// </summary>
        private void OnDownInScrollBar()
        {
            SetScrollPosition(_scrollBar.Value * _directionSign);
            Update(false);
        }

        private void OnDownLoopScrollBar()
        {
            SetScrollPosition(_scrollBar.Value * _directionSign);
        }

        /// <summary>
        /// Uses the same lookup and release rules as SetScrollBar, but the list is built on
        /// _rootObject rather than on the found motion's object.
        /// </summary>
        public void SetCheckButtonList(string motionPath)
        {
            if (_exist == false)
                return;

            FlMotion resultMotion = FlUtility.FindUI<FlMotion>(_root, _rootObject, motionPath);
            if (resultMotion == null)
            {
                if (_checkButtonList != null)
                {
                    _checkButtonList.Release();
                    _checkButtonList = null;
                }

                return;
            }

            if (_checkButtonList == null)
            {
                _checkButtonList = new FlCheckButtonList(_root, _rootObject, _camera, motionPath);

                if (_checkButtonList.Exist == false)
                {
                    _checkButtonList.Release();
                    _checkButtonList = null;
                    return;
                }
            }

            _checkButtonList.SetRootMotionPath(_rootObject, motionPath);

            _checkButtonList.ActionOnCheck += OnCheckedCheckButtonList;
        }

        private void OnCheckedCheckButtonList()
        {
            // Scrolls with animation to the index the user checked.
            SetScrollIndex(_checkButtonList.CurrentIndex, true);
        }

        /// <summary>
        /// Chooses the axis from the angle between the start-to-next vector and world right. Start
        /// (0,0) and next (0,-1) give a dot of 0, so the list is vertical; because start is higher,
        /// it is TopToButtom with sign +1. Start (0,0) and next (1,0) give a dot of 1, so the list
        /// is horizontal LeftToRight with sign -1. Restores _exist to true when both anchors are
        /// present.
        /// </summary>
        private void CheckDirection()
        {
            if (_exist == false)
                return;

            if (_itemStartObject == null)
            {
                _exist = false;
                return;
            }

            if (_itemNextObject == null)
            {
                _exist = false;
                return;
            }

            Vector3 dir = _itemNextObject.transform.position - _itemStartObject.transform.position;
            float dot = Vector3.Dot(Vector3.right, dir.normalized);

            _directionSign = 1;
            // An absolute dot under 0.5 means the vector lies within 30 degrees of the vertical
            // axis; a 45 degree diagonal (dot 0.707) counts as horizontal.
            if (dot < 0.5f && dot > -0.5f)
            {
                _scrollType = ScrollTypes.Vertical;

                if(_itemStartObject.position.y > _itemNextObject.position.y)
                {
                    _directionType = FlUIDirectionTypes.TopToButtom;
                }
                else
                {
                    _directionType = FlUIDirectionTypes.BottomToTop;
                    _directionSign = -1;
                }
            }
            else
            {
                _scrollType = ScrollTypes.Horizontal;

                if(_itemStartObject.position.x > _itemNextObject.position.x)
                {
                    _directionType = FlUIDirectionTypes.RightToLeft;
                }
                else
                {
                    _directionType = FlUIDirectionTypes.LeftToRight;
                    _directionSign = -1;
                }
            }

            _exist = true;
        }

        #endregion

        #region UpdateMethod
        /// <summary>
        /// Order matters: the length must be known before the index, and both before the root is
        /// moved. An item update is then raised by a forced request, an index change or a moved
        /// start anchor, in that priority. The last step stores the current values for the next
        /// comparison.
        /// </summary>
        private void UpdateScrollAll()
        {
            UpdateScrollLength();
            UpdateScrollIndex();

            UpdateItemPosition();

            if(_forceItemUpdateFlag)
            {
                _itemUpdateFlag = true;
                _forceItemUpdateFlag = false;
            }

            if (_itemUpdateFlag == false)
            {
                if (_currentIndex != _prevIndex)
                {
                    _itemUpdateFlag = true;
                }
            }

            if (_itemUpdateFlag == false)
            {
                Vector3 diffPosition = _currentItemStartPosition - _prevItemStartPosition;
                if (diffPosition.sqrMagnitude > _updateAccuracy)
                {
                    // UpdateScrollLength has already used the old axis and sign in this pass, so a
                    // changed direction only takes effect on the next pass.
                    CheckDirection();
                    _itemUpdateFlag = true;
                }
            }
            
            // The count and index are pushed to the check button list only on passes that raised
            // an item update.
            if(_itemUpdateFlag == true && _checkButtonList != null)
            {
                _checkButtonList.SetCount(_itemCount);
                _checkButtonList.SetIndex(_currentFixIndex);
            }
            
            if(_scrollBar != null)
            {
                // With no items the bar gets an equal range and length and a zero value.
                if(_itemCount == 0)
                {
                     _scrollBar.SetRange(1.0f, 1.0f);
                    _scrollBar.SetValue(0.0f);
                }
                else
                {
                    _scrollBar.SetRange(_scrollRange, _allItemLength);
                    // The same sign product keeps the bar value non-negative for both signs; an
                    // Immovable range of -600..0 maps to 0..600.
                    _scrollBar.SetValue(_currentScrollPosition * _directionSign);
                }
            }

            _prevIndex = _currentIndex;
            _prevItemStartPosition = _currentItemStartPosition;
        }


        /// <summary>
        /// With an item length of 100, an end offset of 300 and 10 items: _scrollRange is 400 and
        /// _allItemLength is 1000. A sign of +1 gives a range of 0..600, and a sign of -1 gives
        /// -600..0.
        /// </summary>
        private void UpdateScrollLength()
        {
            _currentItemStartPosition = _itemStartObject.position;

            if(_scrollType == ScrollTypes.Vertical)
            {
                _itemPositionOffset = FlUtility.GetAbs(_itemStartObject.position.y - _itemNextObject.position.y);
                _itemEndPositionOffset = FlUtility.GetAbs(_itemStartObject.position.y - _itemEndObject.position.y);
            }
            else if(_scrollType == ScrollTypes.Horizontal)
            {
                _itemPositionOffset = FlUtility.GetAbs(_itemStartObject.position.x - _itemNextObject.position.x);
                _itemEndPositionOffset = FlUtility.GetAbs(_itemStartObject.position.x - _itemEndObject.position.x);
            }

            _scrollRange = _itemEndPositionOffset + _itemPositionOffset;
            
            _allItemLength = (_itemPositionOffset) * _itemCount;

            _minScrollPosition = 0.0f;
            _maxScrollPosition = 0.0f;

            if (_directionSign > 0)
            {
                _maxScrollPosition = Mathf.Max(0.0f, _allItemLength - _itemPositionOffset - _itemEndPositionOffset);
            }
            else
            {
                _minScrollPosition = Mathf.Min(0.0f, -_allItemLength + _itemPositionOffset + _itemEndPositionOffset);
            }

            // A zero total length, from no items or from coincident anchors, pins the position at
            // 0 and skips the Endless modulo.
            if (_allItemLength == 0.0f)
            {
                _currentScrollPosition = 0.0f;
                return;
            }

            if (_scrollModeType == ScrollModeTypes.Endless)
            {
                // The C# remainder keeps the dividend's sign, so the lines below shift it into the
                // sign's half-range. With a length of 1000 and sign +1, 1250 becomes 250 and -250
                // becomes 750.
                _currentScrollPosition = _currentScrollPosition % _allItemLength;

                if (_directionSign > 0)
                {
                    if (_currentScrollPosition < 0.0f)
                    {
                        _currentScrollPosition = _currentScrollPosition + _allItemLength;
                    }
                }
                else
                {
                    if (_currentScrollPosition > 0.0f)
                    {
                        _currentScrollPosition = _currentScrollPosition - _allItemLength;
                    }
                }
            }
        }

        /// <summary>
        /// Rounds the position to the nearest item. With an item length of 100, sign +1, 149 gives
        /// floor(199/100) = 1 and 151 gives 2. With _scrollRange 400, _visibleItemCount is
        /// ceil(400/100) = 4.
        /// </summary>
        private void UpdateScrollIndex()
        {
            _currentIndex = 0;

            _currentMinIndex = 0;
            _currentMaxIndex = 0;
            _visibleItemCount = Mathf.CeilToInt(_scrollRange / _itemPositionOffset);
            _currentIndex = Mathf.FloorToInt((_currentScrollPosition * _directionSign + _itemPositionOffset * 0.5f) / _itemPositionOffset);

            if(_isSettingValueFromOuter == false)
            {
                // Without an outside target, the snap target follows the nearest item, so a spring
                // returns to the item boundary.
                _targetScrollPosition = _currentIndex * _itemPositionOffset * _directionSign;
            }

            if(_scrollModeType == ScrollModeTypes.Immovable)
            {
                FlCommon.LimitValue(ref _currentIndex, 0, _itemCount - 1);

                // The window starts one item before the current one and spans the visible count
                // plus two. With index 5, 4 visible and 10 items, this gives 4..9, clamped at both
                // ends.
                _currentMinIndex = FlCommon.LimitValue(_currentIndex - 1, 0, _itemCount - 1);
                _currentMaxIndex = FlCommon.LimitValue(_currentMinIndex + _visibleItemCount + 1, 0, _itemCount - 1);

                _currentFixIndex = _currentIndex;
            }
            else if (_scrollModeType == ScrollModeTypes.Endless)
            {
                // With index 5 and 4 visible, this gives a window of 3..10, left unclamped so it
                // can wrap past the ends of the data.
                _currentMinIndex = (_currentIndex) - Mathf.CeilToInt(_visibleItemCount * 0.5f);//visible-item * 0.5 만큼 root-index에서 작아야.
                _currentMaxIndex = (_currentIndex) + (_visibleItemCount + 1);//visible-item만큼 root-index에서 커야.

                _currentFixIndex = 0;
                if (_itemCount > 0)
                {
                    // Near the wrap point the index can reach _itemCount; with 10 items, 10 folds
                    // to 0. A negative index such as -3 becomes 3 here and then 7 below.
                    _currentFixIndex = Mathf.Abs(_currentIndex % _itemCount);
                }

                if(_currentIndex < 0 && _currentFixIndex > 0)
                {
                    // An exact multiple gives a remainder of 0, which is kept as 0. For example,
                    // -10 with 10 items gives 0.
                    _currentFixIndex = _itemCount - _currentFixIndex;
                }
            }
        }
        
        /// <summary>
        /// Only the local coordinate on the scroll axis changes; the other two axes are preserved.
        /// </summary>
        private void UpdateItemPosition()
        {
            if (_itemRootObject == null)
                return;

            if (_directionType == FlUIDirectionTypes.TopToButtom || _directionType == FlUIDirectionTypes.BottomToTop)
            {
                _itemRootObject.transform.localPosition = new Vector3(_itemRootObject.transform.localPosition.x, _currentScrollPosition, _itemRootObject.transform.localPosition.z);
            }
            else
            {
                _itemRootObject.transform.localPosition = new Vector3(_currentScrollPosition, _itemRootObject.transform.localPosition.y, _itemRootObject.transform.localPosition.z);
            }
        }
        #endregion

        #region GetSet

        /// <summary>
        /// Returns the world position for a data index: the start anchor moved by index times the
        /// item length against the layout direction, plus the scroll offset. For TopToButtom with
        /// start y 0, an item length of 100, index 3 and scroll 250, y is -300 + 250 = -50.
        /// </summary>
        public Vector3 GetItemPosition(int targetItemInfoIndex)
        {
            if (_exist == false)
            {
                return Vector3.zero;
            }

            Vector3 position = _itemStartObject.transform.position;

            if (_directionType == FlUIDirectionTypes.TopToButtom)
            {
                position.y -= _itemPositionOffset * targetItemInfoIndex;
                position.y += _currentScrollPosition;
            }
            else if(_directionType == FlUIDirectionTypes.BottomToTop)
            {
                position.y += _itemPositionOffset * targetItemInfoIndex;
                position.y += _currentScrollPosition;
            }
            else if(_directionType == FlUIDirectionTypes.LeftToRight)
            {
                position.x += _itemPositionOffset * targetItemInfoIndex;
                position.x += _currentScrollPosition;
            }
            else if(_directionType == FlUIDirectionTypes.RightToLeft)
            {
                position.x -= _itemPositionOffset * targetItemInfoIndex;
                position.x += _currentScrollPosition;
            }

            position.z += _itemDepth;
            return position;
        }

        /// <summary>
        /// Maps a pooled object slot to the data index it should show, or int.MinValue when that
        /// slot is idle.
        /// </summary>
        public int GetItemInfoIndex(int itemObjectIndex)
        {
            if (_exist == false)
            {
                return int.MinValue;
            }

            if (_scrollModeType == ScrollModeTypes.Immovable)
            {
                // Slots cycle modulo _visibleItemCount + 2, so each data index keeps its slot
                // while scrolling. With 4 visible and a window of 4..9, indices 4..9 land in slots
                // 4,5,0,1,2,3, and slot 0 shows index 6.
                for (int i = _currentMinIndex; i < _currentMaxIndex + 1; i++)
                {
                    if (i % (_visibleItemCount + 2) == itemObjectIndex)
                    {
                        return i;
                    }
                }
                
                return int.MinValue;
            }
            else
            {
                if (_itemCount <= 0)
                {
                    return int.MinValue;
                }

                // For a slot inside the window, the result is _currentMinIndex plus the slot. With
                // a window of 3..10, slots 0..7 map to 3..10, which can lie outside the data
                // range; GetFixItemInfoIndex folds them back.
                for (int i = _currentMinIndex; i < _currentMaxIndex + 1; i++)
                {
                    int realIndex = i - _currentMinIndex;

                    if (itemObjectIndex == realIndex)
                    {
                        int realRemainder = -2;
                        int tempRemainder = realIndex % _itemCount;
                        realRemainder = itemObjectIndex % _itemCount;

                        if (tempRemainder == realRemainder)
                        {
                            return i;
                        }
                    }
                }

                return int.MinValue;
            }
        }

        /// <summary>
        /// Folds an unwrapped index into 0.._itemCount - 1 in Endless mode. With 10 items, 23 gives
        /// 3 and -3 gives 7. int.MinValue passes through as the no-item result.
        /// </summary>
        public int GetFixItemInfoIndex(int itemInfoIndex)
        {
            if (_exist == false)
            {
                return int.MinValue;
            }

            if (_scrollModeType == ScrollModeTypes.Immovable)
            {
                return itemInfoIndex;
            }
            else
            {
                int fixItemInfoIndex = int.MinValue;
                if(_itemCount <= 0)
                {
                    return fixItemInfoIndex;
                }

                if(itemInfoIndex == int.MinValue)
                {
                    return fixItemInfoIndex;
                }
                
                fixItemInfoIndex = itemInfoIndex % _itemCount;
                if (fixItemInfoIndex < 0)
                {
                    fixItemInfoIndex = _itemCount + fixItemInfoIndex;
                }

                return fixItemInfoIndex;
            }
        }

        /// <summary>
        /// The index is clamped first, so with zero items the result is -1. In Endless mode the
        /// copy nearest the current index is chosen: with 10 items, current 1 and target 9, the
        /// difference 8 exceeds 5, so the target becomes -1 and the list moves one step back.
        /// </summary>
        public void SetScrollIndex(int itemInfoIndex, bool animation = false)
        {
            itemInfoIndex = Mathf.Max(itemInfoIndex, 0);
            itemInfoIndex = Mathf.Min(itemInfoIndex, _itemCount - 1);

            int finalItemIndex = itemInfoIndex;
            if (_scrollModeType == ScrollModeTypes.Endless)
            {
                int diffValue = finalItemIndex - _currentIndex;

                if (diffValue > _itemCount * 0.5f)
                {
                    finalItemIndex -= _itemCount;
                }
                else if (diffValue < -_itemCount * 0.5f)
                {
                    finalItemIndex += _itemCount;
                }
            }

            _targetScrollPosition = finalItemIndex * _itemPositionOffset * _directionSign;
            SetScrollPosition(_targetScrollPosition, animation);
        }

        /// <summary>
        /// Without animation, the position jumps at once. With animation, only the target is set
        /// and flagged for the spring, and _currentScrollPosition keeps its value. Immovable mode
        /// clamps both to the range from UpdateScrollLength.
        /// </summary>
        public void SetScrollPosition(float scrollPositon, bool animation = false)
        {
            if (animation == false)
            {
                _currentScrollPosition = scrollPositon;
            }
            else
            {
                _targetScrollPosition = scrollPositon;
                _useTargetScrollPosition = true;
                _isSettingValueFromOuter = true;
            }

            if (_scrollModeType == ScrollModeTypes.Immovable)
            {
                _currentScrollPosition = Mathf.Max(_minScrollPosition, _currentScrollPosition);
                _currentScrollPosition = Mathf.Min(_maxScrollPosition, _currentScrollPosition);

                _targetScrollPosition = Mathf.Max(_minScrollPosition, _targetScrollPosition);
                _targetScrollPosition = Mathf.Min(_maxScrollPosition, _targetScrollPosition);
            }

            // Recomputes immediately, so Endless wrapping and the bar value reflect the new
            // position before the spring starts.
            UpdateScrollAll();

            if (animation)
            {
                Update_Spring_Init();
            }

            // Set after the recompute, so the next pass reports an item update as well.
            _forceItemUpdateFlag = true;
        }

        /// <summary>
        /// Only marks the change; the lengths and range are recomputed on the next UpdateScrollAll.
        /// </summary>
        public void SetItemCount(int itemCount)
        {
            _itemCount = itemCount;

            _forceItemUpdateFlag = true;
        }

        public void SetItemUpdate()
        {
            _forceItemUpdateFlag = true;
        }

        public void SetScrollModeType(ScrollModeTypes scrollModeType)
        {
            _scrollModeType = scrollModeType;

            _forceItemUpdateFlag = true;
        }

        public void SetItemStop(bool enable)
        {
            _isItemStop = enable;

            _forceItemUpdateFlag = true;
        }
        #endregion
        #region Uppper
        /// <summary>
        /// When manual UI updating is enabled on the input manager, the child bar and list are
        /// updated before the base scroll update.
        /// </summary>
        public override void Update(bool update = true)
        {
            if (_exist == false)
                return;

            if (FlMonoSingleton<FlInputManager>.Instance.EnableUIManualUpdate == true)
            {
                if (_scrollBar != null)
                {
                    _scrollBar.Update(update);
                }

                if (_checkButtonList != null)
                {
                    _checkButtonList.Update(update);
                }
            }

            base.Update(update);
        }

        protected override void Update_Common_Start()
        {
            base.Update_Common_Start();

            // Clears the flag so that ItemUpdate reflects only the pass now running.
            _itemUpdateFlag = false;
        }

        protected override void Update_Scroll_Init()
        {
            base.Update_Scroll_Init();

            _isSettingValueFromOuter = false;
        }

        /// <summary>
        /// When items are set to stop, the spring always heads for _targetScrollPosition, which
        /// UpdateScrollIndex keeps on the nearest item boundary.
        /// </summary>
        protected override void Update_Spring_Init()
        {
            if (_isItemStop == true)
            {
                _useTargetScrollPosition = true;
            }

            base.Update_Spring_Init();
        }

        protected override void Update_Common_End()
        {
            base.Update_Common_End();

            // Recomputes the index, window and item root after the base has moved the scroll
            // position.
            UpdateScrollAll();
        }

        public int ItemCount
        {
            get { return _itemCount; }
        }

        public string ItemRootObjectName
        {
            get { return _itemRootObjectName; }
        }
        
        public GameObject ItemRootObject
        {
            get { return _itemRootObject; }
        }

        public bool ItemUpdate
        {
            get { return _itemUpdateFlag; }
        }

        public bool IsItemStop
        {
            get { return _isItemStop; }
        }
        
        /// <summary>
        /// The unfolded index; in Endless mode it can equal ItemCount near the wrap point.
        /// </summary>
        public int CurrentIndex
        {
            get { return _currentIndex; }
        }

        public FlScrollBar ScrollBar
        {
            get { return _scrollBar; }
        }

        public FlCheckButtonList CheckButtonList
        {
            get { return _checkButtonList; }
        }
        #endregion
    }
}
