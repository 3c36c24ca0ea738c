/*
 * Drives a slider whose handle button is moved by a single paused main motion. CreateSlideBar
 * finds the handle button under the root object, then samples the button's world position at the
 * start and end of the main motion to get the track endpoints and axis. Track presses and handle
 * drags map the pointer onto that axis and pause the main motion at the matching time. Each Update
 * reads CurrentValue back from that time, scaled into MinValue..MaxValue, and SetValue goes the
 * other way with optional step snapping.
 */
namespace MELVEFEN.Main.Utility {
    using UnityEngine;

    public class FlSlideBar : FlInputUIBase {

        /// <summary>
        /// Init states last only until the start of the next Update, where Update_Common_Start
        /// promotes them to the matching Loop states.
        /// </summary>
        public enum StateTypes {
            Loop_Init,
            Loop_Loop,
            DownLoop_Init,
            DownLoop_Loop
        }

        private StateTypes _currentState;

        private string _moveButtonMotionPath = "";

        private FlUIDirectionTypes _directionTypes;

        private Vector3 _startPosition = Vector3.zero;

        private Vector3 _endPosition = Vector3.zero;

        private FlButton _moveButton;

        /// <summary>
        /// CurrentValue lies in MinValue..MaxValue; the defaults put it halfway through 0..10.
        /// </summary>
        private float _currentValue = 5.0f;

        private float _minValue = 0.0f;

        private float _maxValue = 10.0f;

        /// <summary>
        /// Zero means continuous; a positive count snaps to multiples of 1/count of the track.
        /// </summary>
        private int _stepCount = 0;

        /// <summary>
        /// An impossible start position so that the first update samples the endpoints.
        /// </summary>
        private Vector3 _prevRootObjectPosition = Vector3.one * float.MinValue;

        public FlSlideBar(
            FlRoot root,
            GameObject rootObject,
            Camera camera,
            string motionPath = "MOT_",
            string hitAreaObjectPath = "OBJ_hit",
            string moveButtonMotionPath = "MOT_btn_slideMove")
            : base(root, rootObject, camera, motionPath, hitAreaObjectPath) {
            _title = "SlideBar";
            _logColor = FlLog.ColorTypes.Cyan;

            _moveButtonMotionPath = moveButtonMotionPath;

            Create();
        }

        public int StepCount {
            get {
                return _stepCount;
            }
        }

        public float CurrentValue {
            get {
                return _currentValue;
            }
        }

        public float MinValue {
            get {
                return _minValue;
            }
        }

        public float MaxValue {
            get {
                return _maxValue;
            }
        }

        public FlButton MoveButton {
            get {
                return _moveButton;
            }
        }

        public override void SetRootMotionPath(GameObject rootObject, string motionPath) {
            base.SetRootMotionPath(rootObject, motionPath);
            // Rebuilds the slider under the new root with the stored handle path.
            SetOtherPath(_moveButtonMotionPath);
        }

        /// <summary>
        /// 構築新的動画路径
        /// </summary>
        public void SetOtherPath(string barButtonMotionPath) {
            // The path is stored even when the slider does not exist; in that case only the old
            // button is released.
            _moveButtonMotionPath = barButtonMotionPath;

            if (!_exist) {
                if (_moveButton != null) {
                    _moveButton.Release();
                }
                return;
            }

            CreateSlideBar();
        }

        private void CreateSlideBar() {

            if (!_exist) {
                return;
            }

            // The slider is marked nonexistent while it is built and becomes existent again only
            // once a live handle button is found, so any failure leaves it doing nothing.
            _exist = false;

            if (_moveButton != null) {
                _moveButton.Release();
            }

            // The handle motion is searched for directly under the root object.
            FlMotion moveButtonMotion = FlUtility.FindUI<FlMotion>(_root, _rootObject, _moveButtonMotionPath, false);
            if (moveButtonMotion == null) {
                return;
            }

            if (_moveButton == null) {
                _moveButton = new FlButton(_root, 
                                           moveButtonMotion.GameObject, 
                                           _camera, 
                                           _moveButtonMotionPath, 
                                           "OBJ_hit", 
                                           FlButton.ButtonTypes.OutOn);
            }
            _moveButton.SetRootMotionPath(moveButtonMotion.GameObject, _moveButtonMotionPath);
            _moveButton.SetHitAreaObjectPath("OBJ_hit");
            if (!_moveButton.Exist) {
                return;
            }

            // DownLoopモーションを有効にしない
            _moveButton.SetEnableLoopMotionInDownLoop(false);
            // Only the button's DownLoop event is wired; dragging the handle moves the main
            // motion.
            _moveButton.ActionDownLoop += OnDownLoopSliderButton;

            // Restored before CheckDirection, which returns early when the slider does not exist.
            _exist = true;

            CheckDirection();

            SetLog($"Direction is {_directionTypes}");
        }

        private void OnDownLoopSliderButton() {
            var pos = _moveButton.Input.GetWorldPosition(_camera);
            var percent = GetMotionPercent(pos);

            // The main motion is scaled against 1.0 minus one frame rather than its label length,
            // the same span UpdateValue and SetValue use.
            _motion.SetMotionPause(percent * (1.0f - _motion.Root.Parameter.OneFrameTime));
        }

        /// <summary>
        /// 方向を決める
        /// </summary>
        private void CheckDirection() {

            if (!_exist) {
                return;
            }

            UpdateRangeValue();

            Vector3 direction = _endPosition - _startPosition;

            // 上方向
            float right = Vector3.Dot(Vector3.right, direction.normalized);
            // A magnitude under 0.5 means the track lies more than 60 degrees from horizontal and
            // counts as vertical; a track from (0,0) to (-200,0) gives -1 and RightToLeft.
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

        private void UpdateSlideBar() {

            // Resamples the endpoints only when the root has moved, then reads the value on every
            // tick.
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

            // Scrubs the main motion to its start and end to read the handle's world position at
            // each, then restores the saved time.
            float currentTime = _motion.CurrentLabelTime;

            _motion.SetMotionPause(0);

            _startPosition = _moveButton.Motion.GameObject.transform.position;

            _motion.SetMotionPause(_motion.CurrentLabelTimeLength);

            _endPosition = _moveButton.Motion.GameObject.transform.position;

            _motion.SetMotionPause(currentTime);
        }

        private void UpdateValue() {
            if (!_exist) {
                return;
            }

            // With min 2, max 12 and a time of 0.3 times (1 minus one frame), the value is 0.3 ×
            // 10 + 2 = 5.
            _currentValue = _motion.CurrentLabelTime / (1.0f - _motion.Root.Parameter.OneFrameTime) * (_maxValue - _minValue) + _minValue;
        }

        public void SetStepCount(int stepCount) {

            _stepCount = stepCount;

            // Reapplies the current value so it snaps to the new grid.
            SetValue(_currentValue);
        }

        public void SetRange(float minValue, float maxValue) {

            // MaxValue is taken as given and MinValue is clamped to at most MaxValue; the value is
            // then reapplied against the new bounds.
            _maxValue = maxValue;
            _minValue = FlCommon.LimitValue(minValue, float.MinValue, _maxValue);

            SetValue(_currentValue);
        }

        public void SetValue(float value) {

            // Unlike the scroll bar, nothing is stored while the slider does not exist.
            if (!_exist) {
                return;
            }

            _currentValue = FlCommon.LimitValue(value, _minValue, _maxValue);

            // An empty or inverted range pins the handle to the start.
            if (_maxValue <= _minValue) {
                _motion.SetMotionPause(0);
                return;
            }

            float percent = (_currentValue - _minValue) / (_maxValue - _minValue);

            // With a range of 0..10 and 4 steps, 6 gives 0.6; its remainder of 0.1 is not over
            // 0.125, so 0.5 is used and UpdateValue reads back 5.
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

            // These branches return without UpdateValue, so CurrentValue keeps the clamped input
            // until the next Update reads the motion.
            if (percent < 0) {
                _motion.SetMotionPause(0);
                return;
            }
            else if (percent > 1) {
                _motion.SetMotionPause(1.0f - _motion.Root.Parameter.OneFrameTime);
                return;
            }

            _motion.SetMotionPause(percent * (1.0f - _motion.Root.Parameter.OneFrameTime));

            UpdateValue();
        }

        public override void SetEnable(bool enable) {
            base.SetEnable(enable);

            if (!_exist) {
                return;
            }

            // Forwards the enabled state to the handle button.
            _moveButton.SetEnable(enable);
        }

        public override void Reset() {
            base.Reset();

            if (!_exist) {
                return;
            }

            // Returns the handle to the start (value 0, clamped into the range) and sets an
            // impossible position so the next update resamples the endpoints.
            SetValue(0);

            _prevRootObjectPosition = Vector3.one * float.MaxValue;
        }

        public override void Release() {
            base.Release();

            if (!_exist) {
                return;
            }

            if (_moveButton != null) {
                _moveButton.Release();
                _moveButton = null;
            }

            // Cleared so that later calls return early.
            _exist = false;
        }

        /// <summary>
        /// ワールド座標から進捗を取得
        /// </summary>
        /// <param name="worldPosition">ワールド座標</param>
        /// <returns>モーションの進捗(1~0)</returns>
        private float GetMotionPercent(Vector3 worldPosition) {
            // Uses the same projection as the scroll bar: a point before the start gives 0, a
            // point past the end gives 1 before snapping, and a zero-length track gives 0. With
            // start y 100, end y 0 and TopToButtom, a point at y 25 gives 0.75.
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
        /// Does nothing while the slider is missing or disabled. In manual UI update mode the
        /// handle button is updated before the state machine, and the endpoints and value are
        /// refreshed on every tick.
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

            switch (_currentState) {
                case StateTypes.Loop_Init:
                    _currentState = StateTypes.Loop_Loop;
                    break;
                case StateTypes.DownLoop_Init:
                    _currentState = StateTypes.DownLoop_Loop;
                    break;
            }
        }

        /// <summary>
        /// Ends a press by turning off down-loop selection on the handle button; unlike the scroll
        /// bar, no actions are raised.
        /// </summary>
        private void Update_Loop_Init() {
            _currentState = StateTypes.Loop_Init;

            _moveButton.SetEnableDownLoopSelection(false);
        }

        private void Update_Loop_Loop() {
            // Any press on the slider's hit area starts a hold, with no bar type check.
            if (IsDown() || IsDownIn()) {
                Update_DownLoop_Init();
            }
        }

        /// <summary>
        /// Enables down-loop selection on the handle button and jumps the handle to where the
        /// pointer first went down.
        /// </summary>
        private void Update_DownLoop_Init() {
            _currentState = StateTypes.DownLoop_Init;
            _moveButton.SetEnableDownLoopSelection(true);

            // 入力開始地点の値に設定
            Vector3 start = _input.GetStartWorldPosition(_camera);
            float percent = GetMotionPercent(start);
            _motion.SetMotionPause(percent * (1.0f - _motion.Root.Parameter.OneFrameTime));
        }

        private void Update_DownLoop_Loop() {
            // The hold ends once the input is no longer in a down loop.
            if (IsDownLoop() == FlInput.DownLoopTypes.NotDownLoop) {
                Update_Loop_Init();
            }
        }

        private void Update_Common_End() {
            UpdateSlideBar();
        }
    }
}
