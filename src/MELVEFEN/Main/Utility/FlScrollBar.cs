/*
 * Drives a scroll bar built from two paused motions. The main motion's time places the handle
 * along its track, and the move motion's time sets the handle length from Range over MaxRange.
 * CreateScrollBar finds the move motion and an optional handle button, samples the handle's world
 * positions at both ends of the main motion to get the track endpoints and axis, and hooks the
 * button's press events. Each Update runs a small state machine that lets a press on the track
 * jump the handle, resamples the endpoints when the root object moves, and reads Value back from
 * the main motion time. SetValue and the drag handlers write motion times, and _isScrolling keeps
 * SetValue from overriding an active drag.
 */
namespace MELVEFEN.Main.Utility {
    using System;
    using UnityEngine;

    public class FlScrollBar : FlInputUIBase {
        /// <summary>
        /// Each Init state lasts until the start of the next Update, where Update_Common_Start
        /// turns it into the matching Loop state, so handling of a new state begins one tick after
        /// it is entered.
        /// </summary>
        public enum StateTypes {
            Loop_Init,
            Loop_Loop,
            DownLoop_Init,
            DownLoop_Loop
        }

        /// <summary>
        /// NormalBar means the move motion was found but there is no usable handle button, so
        /// presses on the track are ignored; TochableBar means the button is wired and track
        /// presses are handled.
        /// </summary>
        private enum ScrollBarTypes {
            None,
            NormalBar,
            TochableBar
        }

        private StateTypes _currentState;

        private string _moveMotionPath = "";

        private string _moveButtonMotionPath = "";

        private FlUIDirectionTypes _directionTypes;

        private ScrollBarTypes _scrollBarType = ScrollBarTypes.None;

        private Vector3 _startPosition = Vector3.zero;

        private Vector3 _endPosition = Vector3.zero;

        private FlMotion _moveMotion;

        private FlButton _moveButton;

        /// <summary>
        /// Value is clamped to 0..MaxRange, and Range is the handle's share of MaxRange, which sets
        /// the move motion's time.
        /// </summary>
        private float _value = 50.0f;

        private float _range = 10.0f;

        private float _maxRange = 100.0f;

        /// <summary>
        /// Zero means continuous; a positive count snaps positions to multiples of 1/count of the
        /// track.
        /// </summary>
        private int _stepCount = 0;

        /// <summary>
        /// Starts at an impossible position so that the first UpdateSlideBar resamples the track
        /// endpoints.
        /// </summary>
        private Vector3 _prevRootObjectPosition = Vector3.one * float.MinValue;

        /// <summary>
        /// True while the handle or the track is held; SetValue ignores calls during that time so
        /// external writes do not fight the pointer.
        /// </summary>
        private bool _isScrolling = false;

        public FlScrollBar(
            FlRoot root,
            GameObject rootObject,
            Camera camera,
            string motionPath = "MOT_",
            string hitAreaObjectPath = "OBJ_hit",
            string moveMotionPath = "MOT_frm_scrollMove",
            string moveButtonMotionPath = "MOT_btn_scrollMove")
            : base(root, rootObject, camera, motionPath, hitAreaObjectPath) {
            _title = "ScrollBar";
            _logColor = FlLog.ColorTypes.Green;

            _moveMotionPath = moveMotionPath;
            _moveButtonMotionPath = moveButtonMotionPath;

            Create();
        }

        public int StepCount {
            get {
                return _stepCount;
            }
        }

        public float Value {
            get {
                return _value;
            }
        }

        public float NormalizedValue {
            get {
                // Value runs from 0 to maxRange minus range, so this is 1 when the handle reaches
                // the end; it is 0 when range equals maxRange.
                float span = _maxRange - _range;
                return span > 0 ? (_value / span) : 0.0f;
            }
        }

        public float Range {
            get {
                return _range;
            }
        }

        public float MaxRange {
            get {
                return _maxRange;
            }
        }

        public FlButton MoveButton {
            get {
                return _moveButton;
            }
        }

        public Action ActionDownIn {
            get;
            set;
        }

        public Action ActionDownLoop {
            get;
            set;
        }

        public Action ActionDownOut {
            get;
            set;
        }

        public override void SetRootMotionPath(GameObject rootObject, string motionPath) {
            base.SetRootMotionPath(rootObject, motionPath);
            // Rebuilds the bar under the newly bound root using the stored move and button motion
            // paths.
            SetOtherPath(_moveMotionPath, _moveButtonMotionPath);
        }

        /// <summary>
        /// 构建新的动画路径
        /// </summary>
        public void SetOtherPath(string moveMotionPath, string moveButtonPath) {
            // The paths are stored even when the bar does not exist, so a later rebind reuses
            // them; in that case only the old button is released and nothing is rebuilt.
            _moveMotionPath = moveMotionPath;
            _moveButtonMotionPath = moveButtonPath;

            if (!_exist) {
                if (_moveButton != null) {
                    _moveButton.Release();
                }
                return;
            }

            CreateScrollBar();
        }

        /// <summary>
        /// 构建ScrollBar
        /// </summary>
        private void CreateScrollBar() {

            if (!_exist) {
                return;
            }

            // An existing button object is released here and later reconfigured through
            // SetRootMotionPath rather than constructed again.
            if (_moveButton != null) {
                _moveButton.Release();
            }

            _scrollBarType = ScrollBarTypes.None;

            // The move motion is searched for under the main motion's object; without it the whole
            // bar is marked nonexistent and later calls return early.
            _moveMotion = FlUtility.FindUI<FlMotion>(_root, _motion.GameObject, _moveMotionPath, false);
            if (_moveMotion == null) {
                _exist = false;
                return;
            }

            _scrollBarType = ScrollBarTypes.NormalBar;

            // Both motions are stopped and paused at time zero with no reset mode, so their times
            // change only when this class sets them.
            _motion.SetResetModeType(FlMotion.ResetModeTypes.None);
            _motion.SetMotionStop();
            _motion.SetMotionPause(0);

            _moveMotion.SetResetModeType(FlMotion.ResetModeTypes.None);
            _moveMotion.SetMotionStop();
            _moveMotion.SetMotionPause(0);

            // Must run after the motions are paused, because CheckDirection resamples the
            // endpoints by scrubbing both motions.
            CheckDirection();

            SetLog($"Direction is {_directionTypes}");

            // A missing handle button leaves the bar as NormalBar: it still follows SetValue but
            // does not react to presses.
            FlMotion moveButtonMotion = FlUtility.FindUI<FlMotion>(_root, _motion.GameObject, _moveButtonMotionPath, false);
            if (moveButtonMotion == null) {
                return;
            }

            if (_moveButton == null) {
                _moveButton = new FlButton(_root, moveButtonMotion.GameObject, _camera, _moveButtonMotionPath, "OBJ_hit", FlButton.ButtonTypes.OutOn);
            }
            _moveButton.SetRootMotionPath(moveButtonMotion.GameObject, _moveButtonMotionPath);
            _moveButton.SetHitAreaObjectPath("OBJ_hit");
            if (!_moveButton.Exist) {
                return;
            }

            // DownLoopモーションを有効にしない
            _moveButton.SetEnableLoopMotionInDownLoop(false);
            // 複数ボタンの同時押し不可能
            _moveButton.SetExclusiveAction(false, 4);
            // Downからスライド可能
            _moveButton.SetContinuousInput(true);

            // DownInMoveButton        
            _moveButton.ActionDownInStart -= OnDownInMoveButton;
            // Removing each handler before adding it keeps repeated rebuilds from attaching it
            // twice; the button's DownInLoop and DownLoop events both feed the same drag handler.
            _moveButton.ActionDownInStart += OnDownInMoveButton;
            // DownLoopMoveButton
            _moveButton.ActionDownInLoop -= OnDownLoopMoveButton;
            _moveButton.ActionDownInLoop += OnDownLoopMoveButton;
            _moveButton.ActionDownLoop -= OnDownLoopMoveButton;
            _moveButton.ActionDownLoop += OnDownLoopMoveButton;
            // DownOutMoveButton
            _moveButton.ActionDownOutStart -= OnDownOutMoveButton;
            _moveButton.ActionDownOutStart += OnDownOutMoveButton;

            // Reached only when the move motion and a live button both exist.
            _scrollBarType = ScrollBarTypes.TochableBar;
        }

        private void OnDownInMoveButton() {
            ExecuteAction(ActionDownIn);

            SetLog("ActionButtonDownIn");
        }

        /// <summary>
        /// Called on each held tick of the handle; it marks a drag so SetValue is ignored until
        /// OnDownOutMoveButton clears the flag.
        /// </summary>
        private void OnDownLoopMoveButton() {
            _isScrolling = true;
            ExecuteAction(ActionDownLoop, false);

            // メインモーションとムーブモーションの進行時間を調整
            var pos = _moveButton.Input.GetWorldPosition(_camera);
            var percent = GetMotionPercent(pos);

            // The usable span is the main label length minus one frame minus the move motion's
            // current time, which SetValue sets from Range, so a larger handle leaves less travel.
            // Value is read back from this time by the next UpdateValue.
            _motion.SetMotionPause(percent * (_motion.CurrentLabelTimeLength - _motion.Root.Parameter.OneFrameTime - _moveMotion.CurrentLabelTime));
        }

        private void OnDownOutMoveButton() {
            _isScrolling = false;
            ExecuteAction(ActionDownOut);

            SetLog("ActionButtonDownOut");
        }

        /// <summary>
        /// 方向を決める
        /// </summary>
        private void CheckDirection() {

            if (!_exist) {
                return;
            }

            // Refreshes the endpoints first so the axis is decided from current world positions.
            UpdateRangeValue();

            var direction = _endPosition - _startPosition;

            // The cosine between the track and world right decides the axis: a magnitude under 0.5
            // (more than 60 degrees from horizontal) counts as vertical. For a track from (0,0) to
            // (0,200) the dot is 0, so the bar is BottomToTop; a zero-length track normalizes to
            // zero and also lands in the vertical branch.
            var right = Vector3.Dot(Vector3.right, direction.normalized);
            // 上方向
            if (right < 0.5f && right > -0.5f) {
                if (_endPosition.y > _startPosition.y) {
                    _directionTypes = FlUIDirectionTypes.BottomToTop;
                }
                else {
                    _directionTypes = FlUIDirectionTypes.TopToButtom;
                }
            }
            // 右方向
            else {
                if (_endPosition.x > _startPosition.x) {
                    _directionTypes = FlUIDirectionTypes.LeftToRight;
                }
                else {
                    _directionTypes = FlUIDirectionTypes.RightToLeft;
                }
            }
        }

        /// <summary>
        /// The base release runs first; the button is dropped only if the bar still exists
        /// afterwards, and the type reset stops track presses from being handled.
        /// </summary>
        public override void Release() {
            base.Release();

            if (!_exist) {
                return;
            }

            if (_moveButton != null) {
                _moveButton.Release();
                _moveButton = null;
            }

            _scrollBarType = ScrollBarTypes.None;
        }

        /// <summary>
        /// ワールド座標から進捗を取得
        /// </summary>
        /// <param name="worldPosition">ワールド座標</param>
        /// <returns>モーションの進捗(1~0)</returns>
        private float GetMotionPercent(Vector3 worldPosition) {
            // Projects the point onto the track axis: size is the track length along the direction
            // and pos is the point's distance from the start. With start x 0, end x 200 and
            // LeftToRight, x 70 gives 0.35; points before the start give 0 and points past the end
            // give 1, both returned before snapping.
            float size = 0;
            float pos = 0;

            if (_directionTypes == FlUIDirectionTypes.TopToButtom) {
                size = _startPosition.y - _endPosition.y;
                pos = _startPosition.y - worldPosition.y;
            }
            else if (_directionTypes == FlUIDirectionTypes.BottomToTop) {
                size = _endPosition.y - _startPosition.y;
                pos = worldPosition.y - _startPosition.y;
            }
            else if (_directionTypes == FlUIDirectionTypes.LeftToRight) {
                size = _endPosition.x - _startPosition.x;
                pos = worldPosition.x - _startPosition.x;
            }
            else if (_directionTypes == FlUIDirectionTypes.RightToLeft) {
                size = _startPosition.x - _endPosition.x;
                pos = _startPosition.x - worldPosition.x;
            }

            // A zero-length track returns 0 rather than dividing by zero.
            if (size == 0) {
                return 0;
            }

            if (pos < 0) {
                return 0;
            }

            if (pos > size) {
                return 1.0f;
            }

            var percent = pos / size;

            // Snaps to the nearest multiple of 1/stepCount: with 4 steps, 0.35 has remainder 0.1,
            // which is not over 0.125, so it becomes 0.25, while 0.4 has remainder 0.15 and rounds
            // up to 0.5.
            if (_stepCount > 0) {
                float step = 1.0f / _stepCount;
                float mod = percent % step;

                if (mod > step * 0.5f) {
                    percent += step - mod;
                }
                else {
                    percent -= mod;
                }
            }

            return percent;
        }

        /// <summary>
        /// Reapplies the current value so it snaps to the new step grid at once.
        /// </summary>
        public void SetStepCount(int stepCount) {

            _stepCount = stepCount;

            SetValue(_value);
        }

        /// <summary>
        /// MaxRange is kept non-negative and Range is clamped between zero and the maxRange
        /// argument; the current value is then reapplied to reposition and resize the handle.
        /// </summary>
        public void SetRange(float range, float maxRange) {
            _maxRange = FlCommon.LimitValue(maxRange, 0.0f, float.MaxValue);
            _range = FlCommon.LimitValue(range, 0.0f, maxRange);

            SetValue(_value);
        }

        public void SetValue(float value) {

            if (_isScrolling) {
                return;
            }

            // The value is stored even when the bar does not exist, so it is kept until the bar is
            // built.
            _value = FlCommon.LimitValue(value, 0.0f, _maxRange);

            if (!_exist) {
                return;
            }

            // Step snapping works on the 0..1 position over MaxRange minus Range and writes the
            // snapped value back. With MaxRange 100, Range 10 and 4 steps, 40 gives 0.444, its
            // remainder of about 0.194 rounds up to 0.5, and Value becomes 45.
            float percent = (_maxRange - _range) > 0 ? _value / (_maxRange - _range) : 0.0f;

            if (_stepCount > 0) {
                float step = 1.0f / _stepCount;
                float mod = percent % step;

                if (mod > step * 0.5f) {
                    percent += step - mod;
                }
                else {
                    percent -= mod;
                }

                _value = percent * (_maxRange - _range);
            }

            // メインモーションの進行速度を設定
            float progress = 0;
            float scrollRatio = _moveMotion.CurrentLabelTimeLength;

            // Progress is Value over MaxRange, capped at 1 minus the handle share so the handle
            // never runs past the end. MaxRange 100, Range 10 and Value 45 give progress 0.45
            // under a cap of 0.9 and a scroll ratio of 0.1. When Range and MaxRange sum to zero,
            // progress stays 0 and scrollRatio keeps the move motion's label length.
            if (_range + _maxRange > 0) {
                progress = _value / _maxRange;
                scrollRatio = _range / _maxRange;

                progress = Mathf.Min(1.0f - scrollRatio, progress);
                progress = Mathf.Max(0.0f, progress);
            }

            // Both motions pause one frame short of their label length; UpdateValue then reads
            // Value back from the main motion time, so Value reflects the time actually set.
            _motion.SetMotionPause(progress * (_motion.CurrentLabelTimeLength - _root.Parameter.OneFrameTime));
            _moveMotion.SetMotionPause(scrollRatio * (_moveMotion.CurrentLabelTimeLength - _root.Parameter.OneFrameTime));

            UpdateValue();
        }

        public void SetNormalizedValue(float value) {
            // Maps 0..1 onto 0..MaxRange minus Range, so 0.5 with MaxRange 100 and Range 10 asks
            // for 45.
            FlCommon.LimitValue(ref value, 0.0f, 1.0f);

            float normalized = value * (_maxRange - _range);

            SetValue(normalized);
        }

        /// <summary>
        /// The handle button follows the bar's enabled state.
        /// </summary>
        public override void SetEnable(bool enable) {
            base.SetEnable(enable);

            if (!_exist) {
                return;
            }

            if (_moveButton != null) {
                _moveButton.SetEnable(enable);
            }
        }

        /// <summary>
        /// Does nothing while the bar is missing or disabled. In manual UI update mode the handle
        /// button is updated here, ahead of this tick's state checks.
        /// </summary>
        public override void Update(bool update = true) {

            if (!_exist) {
                return;
            }

            if (!_enable) {
                return;
            }

            base.Update(update);

            // UI入力を手動更新モードの場合、ボタン更新
            if (FlMonoSingleton<FlInputManager>.Instance.EnableUIManualUpdate) {
                if (_moveButton != null) {
                    _moveButton.Update(update);
                }
            }

            // Common start promotes any Init state, the switch handles the Loop state, and common
            // end refreshes the endpoints and Value on every tick regardless of state.
            Update_Common_Start();

            switch (_currentState) {
                case StateTypes.Loop_Loop:
                    Update_Loop_Loop();
                    break;
                case StateTypes.DownLoop_Loop:
                    Update_DownLoop_Loop();
                    break;
                default:
                    break;
            }

            Update_Common_End();
        }

        private void Update_Common_Start() {

            switch(_currentState) {
                case StateTypes.Loop_Init:
                    _currentState = StateTypes.Loop_Loop;
                    break;
                case StateTypes.DownLoop_Init:
                    _currentState = StateTypes.DownLoop_Loop;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Ends a track press: it turns off down-loop selection on the handle button, clears the
        /// drag flag and raises ActionDownOut, as the button's own release does.
        /// </summary>
        private void Update_Loop_Init() {
            _currentState = StateTypes.Loop_Init;

            _moveButton.SetEnableDownLoopSelection(false);
            _isScrolling = false;
            ExecuteAction(ActionDownOut);

            SetLog($"ActionDownOut");
        }

        private void Update_Loop_Loop() {

            // Only a bar with a wired handle reacts to presses on the track.
            if (_scrollBarType != ScrollBarTypes.TochableBar) {
                return;
            }

            if (IsDown() || IsDownIn()) {
                Update_DownLoop_Init();
            }
        }

        /// <summary>
        /// Starts a track press: it enables down-loop selection on the handle button for the hold,
        /// and the main motion jumps to where the pointer first went down, using the same span as
        /// the handle drag. Value is updated at once, before ActionDownIn is raised.
        /// </summary>
        private void Update_DownLoop_Init() {
            _currentState = StateTypes.DownLoop_Init;
            _moveButton.SetEnableDownLoopSelection(true);

            // 入力開始地点の値に設定
            Vector3 start = _input.GetStartWorldPosition(_camera);

            float percent = GetMotionPercent(start);
            _motion.SetMotionPause(percent * (_motion.CurrentLabelTimeLength - _motion.Root.Parameter.OneFrameTime - _moveMotion.CurrentLabelTime));
            UpdateValue();

            _isScrolling = true;

            ExecuteAction(ActionDownIn);

            SetLog($"ActionDownIn");
        }

        /// <summary>
        /// Raises ActionDownLoop on each held tick and returns to Loop_Init once the input is no
        /// longer in a down loop.
        /// </summary>
        private void Update_DownLoop_Loop() {
            ExecuteAction(ActionDownLoop);

            SetLog($"ActionDownLoop");
            if (IsDownLoop() == FlInput.DownLoopTypes.NotDownLoop) {
                Update_Loop_Init();
            }
        }

        private void Update_Common_End() {
            UpdateSlideBar();
        }

        /// <summary>
        /// Endpoints are resampled only when the root object has moved since the last tick; Value
        /// is read from the main motion on every tick.
        /// </summary>
        private void UpdateSlideBar() {

            if (_rootObject.transform.position != _prevRootObjectPosition) {
                UpdateRangeValue();
            }

            UpdateValue();

            _prevRootObjectPosition = _rootObject.transform.position;
        }

        private void UpdateRangeValue() {
            if (!_exist) {
                return;
            }

            // Scrubs both motions to time zero and then to the label end, reading the move
            // motion's parent position at each, and restores the saved times so the visible state
            // is unchanged.
            float currentTime = _motion.CurrentLabelTime;
            float moveCurrentTime = _moveMotion.CurrentLabelTime;

            _motion.SetMotionPause(0);
            _moveMotion.SetMotionPause(0);

            _startPosition = _moveMotion.ParentObject.GameObject.transform.position;

            _motion.SetMotionPause(_motion.CurrentLabelTimeLength);
            _moveMotion.SetMotionPause(_moveMotion.CurrentLabelTimeLength);

            _endPosition = _moveMotion.ParentObject.GameObject.transform.position;

            _motion.SetMotionPause(currentTime);
            _moveMotion.SetMotionPause(moveCurrentTime);
        }

        private void UpdateValue() {
            if (!_exist) {
                return;
            }

            // Maps the main motion time back onto 0..MaxRange over the label length minus one
            // frame, the same span SetValue writes to. With a label length of 1 and MaxRange 100,
            // a time of 0.45 times (1 minus one frame) gives 45.
            _value = _motion.CurrentLabelTime / (_motion.CurrentLabelTimeLength - _motion.Root.Parameter.OneFrameTime) * _maxRange;
            FlCommon.LimitValue(ref _value, 0.0f, _maxRange);
        }
    }
}
