/*
 * Drives a one-axis scroll position with a per-frame state machine: idle wait, a wait after a
 * press, drag tracking, a decelerating fling, and an eased spring back to the allowed range or to
 * a target. Update runs Update_Common_Start, which starts the scroll wait on a press and turns any
 * *_Init state into its *_Loop state. It then runs the handler for the current loop state, and
 * Update_Common_End clamps the position to the range plus a blank margin unless the mode is
 * Endless. Each stage invokes an optional Action hook. _blendValue is created in Create and
 * cleared in Release, and the spring states need it.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using BestHTTP;
using Spine.Unity;
using MELVEFEN.Main.Loader;
using MELVEFEN.Main.Voice;


namespace MELVEFEN.Main.Utility
{
    // スクロールの基礎スクリプト


    public class FlScrollBase : FlInputUIBase
    {
        /// <summary>
        /// Only Vertical and Horizontal choose a world axis for dragging and fling speed; in this
        /// class Both only affects slide detection in IsSlide.
        /// </summary>
        public enum ScrollTypes
        {
            Vertical,                   // 縦方向
            Horizontal,                 // 横方向
            Both,                       // 両方入り
        }
        protected ScrollTypes _scrollType;


        //--------------------------------------------------
        public enum ScrollModeTypes
        {
            Normal,                     // 端からはみ出すとバネで戻る
            Endless,                    // はみ出ても戻らない(無限)
            /// <summary>
            /// Immovable has the same value as Normal, so every check against Normal also covers
            /// Immovable.
            /// </summary>
            Immovable = Normal,         // 範囲外に出ない(スクロールリストでの呼び名)
        }

        protected ScrollModeTypes _scrollModeType;


        // スクロールの状態
        public enum StateTypes
        {
            Wait_Init,                  // 待機初期化
            Wait_Loop,                  // 待機

            ScrollWait_Init,            // スクロール待機初期化
            ScrollWait_Loop,            // スクロール待機

            Scroll_Init,                // スクロール初期化
            Scroll_Loop,                // スクロール

            Out_Init,                   // スクロールアウト初期化
            Out_Loop,                   // スクロールアウト

            Spring_Init,                // スプリング初期化
            Spring_Loop,                // スプリング
        }

        protected StateTypes _currentState = StateTypes.Wait_Loop;

        /// <summary>
        /// World coordinate of the finger on the scroll axis when the drag started; the drag offset
        /// is measured from it.
        /// </summary>
        protected float _startTouchPosition;
        /// <summary>
        /// Scroll position when the drag started; the finger offset is added to it, so the content
        /// does not jump to the finger.
        /// </summary>
        protected float _startScrollPosition;
        protected float _currentScrollPosition;
        protected float _prevScrollPosition = float.MinValue;

        /// <summary>
        /// Not assigned in this class; each frame it is multiplied by _blankLengthMultiplyValue to
        /// size the overscroll margin.
        /// </summary>
        protected float _scrollRange;
        protected float _minScrollPosition;
        protected float _maxScrollPosition;

        /// <summary>
        /// Cleared when a drag starts; while it is true, the spring eases toward
        /// _targetScrollPosition instead of stopping in range.
        /// </summary>
        protected bool _useTargetScrollPosition;    // 指定位置まで自動スクロールさせる
        protected float _targetScrollPosition;      // 指定位置

        /// <summary>
        /// A release speed below this size is set to zero, and a fling that slows below it ends in
        /// the spring state.
        /// </summary>
        protected float _outMinSpeed           = 1f;            // 放した時の最低スピード
        protected float _speedMultiplyValue   = 5f;            // スピードの倍率
        protected float _outStartSpeed;             // 放した時のスピード
        protected float _outCurrentSpeed;
        /// <summary>
        /// Amount taken off the fling speed each frame, with the same sign as the speed, so the
        /// fling slows toward zero.
        /// </summary>
        protected float _accelMultiplyValue     = 0.1f;          // 逆方向に移動するスピード
        protected float _outStartAccel;
        protected float _outCurrentAccel;

        /// <summary>
        /// Recomputed every frame from the range, so SetBlankLength and range changes take effect
        /// on the next Update.
        /// </summary>
        protected float _blankLength;                   // 端にいっても動く余裕
        protected float _blankLengthMultiplyValue = 0.25f;    // 余裕の倍率

        protected FlBlendValue _blendValue;             // ブレンド値

        /// <summary>
        /// Number of frames to wait for a slide after a press before giving up and springing back.
        /// </summary>
        protected int _slideCancelFrame         = 30;   // スライドをキャンセルして戻るまでのフレーム
        /// <summary>
        /// Fling step factor used together with the root's screen scale.
        /// </summary>
        protected float _baseSpeedMultiplyValue = 3.2f;
        protected int _currentSlideCancelFrame;

        public float CurrentScrollPosition { get { return _currentScrollPosition; } }
        public float ScrollRange { get { return _scrollRange; } }
        public float MinScrollPosition { get { return _minScrollPosition; } }
        public float MaxScrollPosition { get { return _maxScrollPosition; } }
        public ScrollModeTypes ScrollModeType { get { return _scrollModeType; } }
        /// <summary>
        /// Optional per-stage callbacks run through ExecuteAction; CommonStart and CommonEnd run
        /// every enabled frame, and the rest run on the matching state's entry or loop.
        /// </summary>
        public System.Action ActionCommonStart { get; set; }
        public System.Action ActionCommonEnd { get; set; }
        public System.Action ActionWaitInit { get; set; }
        public System.Action ActionWaitLoop { get; set; }
        public System.Action ActionScrollInit { get; set; }
        public System.Action ActionScrollLoop { get; set; }
        public System.Action ActionOutInit { get; set; }
        public System.Action ActionOutLoop { get; set; }
        public System.Action ActionSpringInit { get; set; }
        public System.Action ActionSpringLoop { get; set; }

        public FlScrollBase(FlRoot root, GameObject rootObject, Camera camera, string motionPath, string hitAreaObjectPath)
                : base(root, rootObject, camera, motionPath, hitAreaObjectPath) { }

        protected override void Create()
        {
            base.Create();

            // When the object does not exist, no blend value is created; Update also returns early
            // in that case, so the spring code is never reached.
            if (_exist == false)
            {
                return;
            }

            _currentScrollPosition = 0;
            _blendValue = new FlBlendValue();
        }

        public override void Reset()
        {
            base.Reset();

            if (_exist == false)
            {
                return;
            }
            // Any drag, fling or spring in progress is dropped, and the scroll goes back to idle.
            _currentState = StateTypes.Wait_Loop;
            _prevScrollPosition = float.MaxValue + 0f;
            // The previous position is set to float.MaxValue, so any first frame counts as
            // different.
            _prevScrollPosition = float.MaxValue;
        }

        public override void Release()
        {
            base.Release();

            if (_exist == false)
            {
                return;
            }
            // After Release, Update_Spring_Init must not run until Create has run again.
            _blendValue = null;
        }

        /// <summary>
        /// スクロールのスピードを指定
        /// </summary>
        /// <param name="speedMultiplyValue"></param>
        /// <param name="accelMultiplyValue"></param>
        public void SetScrollSpeed(float speedMultiplyValue = 5f, float accelMultiplyValue = 0.1f)
        {
            // The defaults match the field initial values; the new values apply from the next
            // fling, because Update_Out_Init reads them.
            _speedMultiplyValue = speedMultiplyValue;
            _accelMultiplyValue = accelMultiplyValue;
        }

        /// <summary>
        /// 余白に戻り始めるまでの長さ
        /// </summary>
        /// <param name="blankMultiplyValue"></param>
        public void SetBlankLength(float blankMultiplyValue = 0.25f)
        {
            // Applied on the next frame, when Update_Common_Start multiplies it by _scrollRange.
            _blankLengthMultiplyValue = blankMultiplyValue;
        }

        /// <summary>
        /// Maps the scroll axis to the matching slide type; Both and any other value use
        /// SlideTypes.Both.
        /// </summary>
        protected bool IsSlide()
        {
            if (_scrollType == ScrollTypes.Horizontal)
            {
                return IsSlide(FlInput.SlideTypes.Horizontal);

            }
            else if (_scrollType == ScrollTypes.Vertical)
            {
                return IsSlide(FlInput.SlideTypes.Vertical);
            }
            return IsSlide(FlInput.SlideTypes.Both);
        }

        public override void Update(bool update = true)
        {
            base.Update(update);

            if (_exist == false)
            {
                return;
            }

            // A disabled scroll does not move, and none of its hooks run.
            if (_enable == false)
            {
                return;
            }

            // The order matters: Common_Start can switch the state before the dispatch, so a press
            // is handled on the same frame, and Common_End clamps whatever the handler wrote.
            Update_Common_Start();
            switch (_currentState)
            {
                case StateTypes.Wait_Loop:
                    Update_Wait_Loop();
                    break;

                case StateTypes.ScrollWait_Loop:
                    Update_ScrollWait_Loop();
                    break;

                case StateTypes.Scroll_Loop:
                    Update_Scroll_Loop();
                    break;

                case StateTypes.Out_Loop:
                    Update_Out_Loop();
                    break;

                case StateTypes.Spring_Loop:
                    Update_Spring_Loop();
                    break;
            }
            Update_Common_End();
        }

        protected virtual void Update_Common_Start()
        {
            ExecuteAction(ActionCommonStart);

            // Example: a range of 1000 with the default 0.25 gives a 250-unit margin beyond min
            // and max.
            _blankLength = _scrollRange * _blankLengthMultiplyValue;        // 端からどれだけ余裕持って　いけるか

            // Checked again because ActionCommonStart may disable the scroll after Update's own
            // check.
            if (_enable == false)
            {
                return;
            }

            // A press in any state, including a running fling or spring, restarts the scroll wait;
            // the state becomes ScrollWait_Loop directly, so the dispatch runs it this frame.
            if (IsDown() || IsDownIn())
            {
                Update_ScrollWait_Init();
            }

            // Promotes any state left as *_Init to its *_Loop state before dispatch; the Init
            // methods here already set the Loop state themselves.
            switch (_currentState)
            {
                case StateTypes.Wait_Init:
                    _currentState = StateTypes.Wait_Loop;
                    break;

                case StateTypes.ScrollWait_Init:
                    _currentState = StateTypes.ScrollWait_Loop;
                    break;

                case StateTypes.Scroll_Init:
                    _currentState = StateTypes.Scroll_Loop;
                    break;

                case StateTypes.Out_Init:
                    _currentState = StateTypes.Out_Loop;
                    break;

                case StateTypes.Spring_Init:
                    _currentState = StateTypes.Spring_Loop;
                    break;
            }
        }

        protected virtual void Update_Common_End()
        {
            ExecuteAction(ActionCommonEnd);

            // どんな状態であろうと端にいったらここで補正
            if (_scrollModeType != ScrollModeTypes.Endless)
            {
                // Holds the position inside [min − margin, max + margin]; with min 0, max 1000 and
                // a 250 margin, 1400 becomes 1250.
                _currentScrollPosition = Mathf.Max(-_blankLength + _minScrollPosition, _currentScrollPosition);
                _currentScrollPosition = Mathf.Min(_blankLength + _maxScrollPosition, _currentScrollPosition);
            }

            // 移動量を取る
            _prevScrollPosition = _currentScrollPosition;
        }

        /// <summary>
        /// Entering idle; reached from the spring when it finishes or when the position is already
        /// in range.
        /// </summary>
        protected virtual void Update_Wait_Init()
        {
            _currentState = StateTypes.Wait_Loop;

            ExecuteAction(ActionWaitInit);
            SetLog("ActionWaitInit");
        }
        protected virtual void Update_Wait_Loop()
        {
            ExecuteAction(ActionWaitLoop);
        }

        /// <summary>
        /// スクロールするための待機
        /// 指を押してから、最初にスライドイベントが起きるまでを待つ時間
        /// </summary>
        protected virtual void Update_ScrollWait_Init()
        {
            // The frame counter restarts on every press, so the cancel timeout counts from the
            // latest press.
            _currentState = StateTypes.ScrollWait_Loop;
            _currentSlideCancelFrame = 0;
        }
        protected virtual void Update_ScrollWait_Loop()
        {
            // スライド発動
            if (IsSlide())
            {
                // The return skips the counter increment, so a slide always wins over the cancel
                // on the same frame.
                Update_Scroll_Init();
                return;
            }

            // キャンセル
            if (_currentSlideCancelFrame > _slideCancelFrame)
            {
                // The counter is checked before it is incremented, so with the default 30 the
                // cancel fires on the 32nd loop frame, when the counter has reached 31. The spring
                // then goes straight to idle if the position is in range.
                Update_Spring_Init();
            }

            // Still increments after the cancel, but the state has already changed, so the value
            // is not read again before the next press resets it.
            _currentSlideCancelFrame++;
        }

        protected virtual void Update_Scroll_Init()
        {
            // Sets the state and runs the hook before reading the touch position, so
            // ActionScrollInit sees the state as Scroll_Loop.
            _currentState = StateTypes.Scroll_Loop;
            SetSeparateLog();
            ExecuteAction(ActionScrollInit);
            SetLog("ActionScrollInit");

            // 押された位置を記憶
            if (_scrollType == ScrollTypes.Vertical)
            {
                // Uses the same camera and axis as Update_Scroll_Loop, so the offsets there line
                // up.
                _startTouchPosition = _input.GetWorldPosition(_camera).y;
            }
            else if (_scrollType == ScrollTypes.Horizontal)
            {
                _startTouchPosition = _input.GetWorldPosition(_camera).x;
            }

            // A drag cancels any pending target scroll, so the later spring returns to the range
            // instead.
            _useTargetScrollPosition = false;

            // 現在のスクロール位置を記憶
            _startScrollPosition = _currentScrollPosition;
        }
        protected virtual void Update_Scroll_Loop()
        {
            // Without input there is nothing to track, so the scroll goes to the out state, which
            // also returns early on null input.
            if (_input == null)
            {
                Update_Out_Init();
                return;
            }
            ExecuteAction(ActionScrollLoop);

            if (_scrollType == ScrollTypes.Vertical)
            {
                // Example: the touch started at y 2.0 with scroll 10; the finger now at y 2.5
                // gives position 10.5.
                _currentScrollPosition = _input.GetWorldPosition(_camera).y - _startTouchPosition + _startScrollPosition;
            }
            else if (_scrollType == ScrollTypes.Horizontal)
            {
                _currentScrollPosition = _input.GetWorldPosition(_camera).x - _startTouchPosition + _startScrollPosition;
            }

            // Any release type other than NotUp ends the drag and starts the fling from the
            // input's average motion.
            if (IsUp() != FlInput.UpTypes.NotUp)
            {
                Update_Out_Init();
            }
        }

        protected virtual void Update_Out_Init()
        {
            // The state is set before the null-input check, so Out_Loop still runs next frame with
            // the speed and acceleration already stored.
            _currentState = StateTypes.Out_Loop;

            if (_input == null)
            {
                // Input次第でformationが入っていない場合があるため、nullの場合の処理を入れています。
                return;
            }

            ExecuteAction(ActionOutInit);
            SetLog("ActionOutInit");

            if (_scrollType == ScrollTypes.Vertical)
            {
                // Example: average speed 2, direction y 0.5 and multiplier 5 give a start speed of
                // 5.
                _outStartSpeed = _input.AvarageSpeed * _input.AvarageDirection.y * _speedMultiplyValue;

            }
            else if (_scrollType == ScrollTypes.Horizontal)
            {
                _outStartSpeed = _input.AvarageSpeed * _input.AvarageDirection.x * _speedMultiplyValue;

            }



            // Mathf.Sign returns 1 for zero, but a zero speed is caught by the minimum-speed check
            // below.
            _outStartAccel = Mathf.Sign(_outStartSpeed) * _accelMultiplyValue;

            // A near-still release becomes a zero fling, so Out_Loop falls straight through to the
            // spring on its first frame.
            if (Mathf.Abs(_outStartSpeed) < _outMinSpeed) //指の動きが０の時
            {
                _outStartAccel = 0f;
                _outStartSpeed = 0f;
            }

            // The start values are kept apart from the current values, which Out_Loop changes each
            // frame.
            _outCurrentSpeed = _outStartSpeed;
            _outCurrentAccel = _outStartAccel;
        }
        protected virtual void Update_Out_Loop()
        {
            ExecuteAction(ActionOutLoop);

            // With speed 5 and acceleration 0.1, the speed drops below the minimum of 1 after 41
            // frames.
            _outCurrentSpeed -= _outCurrentAccel;


            // The step scales with the root's current screen scale and _baseSpeedMultiplyValue; at
            // scale 1, speed 4.9 moves 15.68 units.
            _currentScrollPosition += _outCurrentSpeed * _root.CurrentScreenScale * _baseSpeedMultiplyValue; //スクロールの速度としては ここで渡された分しか動かないようセットしている。

            // In Normal mode the fling stops and springs back as soon as it passes the margin;
            // Common_End also clamps it there.
            if (_scrollModeType == ScrollModeTypes.Normal)
            {
                // 余白の位置までいったらバネで戻る
                if (_currentScrollPosition < -_blankLength + _minScrollPosition ||
                    _currentScrollPosition > _maxScrollPosition + _blankLength)
                {
                    // Leaving the margin hands over to the spring, which eases to the nearest
                    // bound.
                    Update_Spring_Init();
                    return;
                }

                // A fling that slows below the minimum inside the margin also ends in the spring,
                // which goes to idle if the position is in range.
                if (Mathf.Abs(_outCurrentSpeed) < _outMinSpeed)
                {
                    Update_Spring_Init();
                    return;
                }
            }
            else if (_scrollModeType == ScrollModeTypes.Endless)
            {
                // In Endless mode only the falling speed ends the fling, because there is no bound
                // to leave.
                if (Mathf.Abs(_outCurrentSpeed) < _outMinSpeed)
                {
                    Update_Spring_Init();
                    return;
                }
            }
        }

        protected virtual void Update_Spring_Init()
        {
            // 終点や始点値をセットする
            _blendValue.SetStartValue(_currentScrollPosition);
            // The spring always lasts 0.5 time units of the root manager's delta time, whatever
            // the distance.
            _blendValue.SetBlendTime(0.5f);
            _blendValue.SetBlendType(FlBlendBase.BlendTypes.Down);
            // Start and end are both the current position by default, so a case below that sets no
            // end value eases in place.
            _blendValue.SetEndValue(_currentScrollPosition);

            // Normal
            if (_scrollModeType == ScrollModeTypes.Normal)
            {
                // 強制指定スクロール
                if (_useTargetScrollPosition == true)
                {
                    // A target equal to the current position leaves the end value as the current
                    // position.
                    if (_currentScrollPosition != _targetScrollPosition)
                    {
                        // 指定位置
                        _blendValue.SetEndValue(_targetScrollPosition);
                    }
                }
                else
                {
                    // 範囲内にいるなら処理しない
                    if (_currentScrollPosition >= _minScrollPosition &&
                        _currentScrollPosition <= _maxScrollPosition)
                    {
                        // Already in range with no target, so no blend runs and the scroll goes
                        // straight to idle.
                        Update_Wait_Init();
                        return;
                    }
                }

                // Out-of-range correction runs after the target step, so a position outside min
                // and max springs to the nearest bound even when a target is set. Example: 1100
                // with max 1000 eases to 1000.
                if (_currentScrollPosition < _minScrollPosition)
                {
                    _blendValue.SetEndValue(_minScrollPosition);
                }
                else if (_currentScrollPosition > _maxScrollPosition)
                {
                    _blendValue.SetEndValue(_maxScrollPosition);
                }
            }
            // Endless
            else if (_scrollModeType == ScrollModeTypes.Endless)
            {
                // 強制指定スクロール
                if (_useTargetScrollPosition == true)
                {
                    // 指定位置
                    _blendValue.SetEndValue(_targetScrollPosition);
                }
            }

            // Restarts the blend progress so CurrentBlendValue starts again for this spring.
            _blendValue.Reset();
            // Spring_Init can be entered from ScrollWait or Out, so it sets the loop state itself.
            _currentState = StateTypes.Spring_Loop;

            ExecuteAction(ActionSpringInit);
            SetLog("ActionSpringInit");
        }
        protected virtual void Update_Spring_Loop()
        {
            ExecuteAction(ActionSpringLoop);

            // Uses the root manager's frame delta time, not Unity's Time.deltaTime.
            _blendValue.Update(FlMonoSingleton<FlRootManager>.Instance._currentDeltaTime);
            // Overwrites the position each frame; Common_End still clamps it afterward in Normal
            // mode.
            _currentScrollPosition = _blendValue.CurrentValue;

            // 移動終了
            if (_blendValue.CurrentBlendValue >= 1f)
            {
                // A progress of 1 or more marks the end, so the last frame leaves the position at
                // the blend's end value.
                Update_Wait_Init();
            }
        }



    }
}
