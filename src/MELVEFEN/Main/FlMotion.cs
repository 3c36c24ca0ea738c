/*
 * Drives transform animation for one motion node. The constructor finds the motion parameter by
 * the GameObject's name. SetMotionPlay, SetMotionPause and UpdateMotion move the current time, and
 * Apply writes each animation's key value onto its target's local transform. UpdateMotion takes
 * the elapsed time and advances only while the motion is visible, active and playing, carrying any
 * time past a label's end into the next label. In Reset mode a hidden motion restarts its default
 * label once, and targets are found by a path relative to this GameObject and then cached.
 */
using System.Collections.Generic;
using MELVEFEN.Main.Utility;
using UnityEngine;

namespace MELVEFEN.Main
{
    /// <summary>
    /// Plays the labels of one motion parameter on the objects under its GameObject. A label that
    /// ends goes on to its next label (itself to loop) or holds its last time; a paused motion is
    /// moved only by SetMotionPause.
    /// </summary>
    public class FlMotion : FlBase
    {
        // 非表示になった時の扱い
        public enum ResetModeTypes
        {
            None,     // そのまま
            Reset,    // 最初のラベルに戻す
        }

        private FlMotionParameter _parameter;
        private ResetModeTypes    _resetModeType = ResetModeTypes.Reset;
        private FlLabelParameter  _currentLabel;
        private bool              _isPlaying;
        private bool              _isGrayscale;
        private bool              _isReset;
        /// <summary>
        /// One entry per animation, passed by ref to the key parameter's GetValue, so each
        /// animation keeps its own value between Apply calls.
        /// </summary>
        private int[]             _startIndexList;
        /// <summary>
        /// Caches path lookups, misses included: a path that found nothing stays null even if the
        /// object appears later.
        /// </summary>
        private Dictionary<string, FlBase> _targetTable = new Dictionary<string, FlBase>();

        public string _currentLabelName;   // 現在のラベル名
        public float  _currentTime;        // モーション内の現在時間
        public float  _prevTime;           // 前回の時間
        public float  _fixObjectTime;      // オブジェクトに反映する時間

        public FlMotion(FlRoot root, GameObject gameObject, FlBase parent) : base(root, gameObject, parent)
        {
            // Without a parameter for this name the motion stays inert: play calls log and return,
            // and Apply writes nothing.
            if (root != null && root.Parameter != null && gameObject != null)
            {
                _parameter = root.Parameter.GetMotionParameter(gameObject.name);
            }
            if (_parameter != null && _parameter.AnimationList != null)
            {
                _startIndexList = new int[_parameter.AnimationList.Count];
            }
        }

        public FlMotionParameter Parameter
        {
            get { return _parameter; }
        }

        public string CurrentLabelName
        {
            get { return _currentLabelName; }
        }

        // ラベル内の現在時間
        public float CurrentLabelTime
        {
            // Time since the label's start: a start of 2.0 with a current time of 2.5 gives 0.5.
            get { return _currentLabel != null ? _currentTime - _currentLabel.StartTime : 0f; }
        }

        // ラベルの長さ
        public float CurrentLabelTimeLength
        {
            get { return _currentLabel != null ? _currentLabel.TimeLength : 0f; }
        }

        // ラベル内の進行度(0~1)
        public float CurrentLabelNormalizeTime
        {
            get
            {
                var length = CurrentLabelTimeLength;
                // A zero-length label reads as finished (1) rather than dividing by zero.
                return length > 0f ? CurrentLabelTime / length : 1f;
            }
        }

        public bool IsPlaying
        {
            get { return _isPlaying; }
        }

        public bool IsGrayscale
        {
            get { return _isGrayscale; }
        }

        public ResetModeTypes ResetModeType
        {
            get { return _resetModeType; }
        }

        // モーションを持つオブジェクト
        public FlObjectBase ParentObject
        {
            get { return GetParent<FlObjectBase>(); }
        }

        // 最初のラベルから再生
        public void Start()
        {
            if (_parameter != null && _parameter.DefaultLabel != null)
            {
                SetMotionPlay(_parameter.DefaultLabel.Name);
            }
        }

        public void SetResetModeType(ResetModeTypes resetModeType)
        {
            _resetModeType = resetModeType;
        }

        // ラベルを頭から再生
        public void SetMotionPlay(string labelName)
        {
            var label = _parameter != null ? _parameter.GetLabel(labelName) : null;
            if (label == null)
            {
                // An unknown label leaves the current label, time and play state as they were.
                FlLog.Log("Cannot find label " + labelName, FlLog.ColorTypes.Yellow, "Motion", _gameObject);
                return;
            }
            _currentLabel = label;
            _currentLabelName = label.Name;
            _prevTime = _currentTime;
            _currentTime = label.StartTime;
            _isPlaying = true;
            _isReset = false;
            Apply();
        }

        // 停止(現在の時間で止める)
        public void SetMotionStop()
        {
            _isPlaying = false;
        }

        // ラベル内の指定時間で止める
        public void SetMotionPause(float labelTime)
        {
            _isPlaying = false;
            if (_currentLabel == null)
            {
                return;
            }
            _prevTime = _currentTime;
            // The time is clamped into the label, so for a label of length 1 a pause at 3 holds
            // the last frame and a pause at -1 holds the first. The pose is applied at once even
            // though playback is stopped.
            _currentTime = _currentLabel.StartTime + Mathf.Clamp(labelTime, 0f, _currentLabel.TimeLength);
            Apply();
        }

        // グレースケール切り替え(モーション以下のプレーンすべて)
        public void SetGrayscale(bool grayscale)
        {
            _isGrayscale = grayscale;
            if (_root == null || _gameObject == null)
            {
                return;
            }
            // Scans every object of the root and picks the planes under this GameObject; IsChildOf
            // also matches this GameObject itself.
            foreach (var objectBase in _root.ObjectList)
            {
                var plane = objectBase as FlPlane;
                if (plane != null && plane.GameObject != null && plane.GameObject.transform.IsChildOf(_gameObject.transform))
                {
                    plane.SetGrayscale(grayscale);
                }
            }
        }

        // 更新
        public void UpdateMotion(float deltaTime)
        {
            if (_gameObject == null)
            {
                return;
            }

            // Hidden or inactive motions do not advance; in Reset mode they go back to the first
            // label once.
            if (!VisibleInHierarchy || !_gameObject.activeInHierarchy)
            {
                if (_resetModeType == ResetModeTypes.Reset && !_isReset)
                {
                    Start();
                    // Must follow Start, because SetMotionPlay clears _isReset; setting it
                    // afterwards blocks repeated resets while the motion stays hidden.
                    _isReset = true;
                }
                return;
            }
            // Becoming visible again re-arms the reset for the next time the motion is hidden.
            _isReset = false;

            if (!_isPlaying || _currentLabel == null)
            {
                return;
            }

            _prevTime = _currentTime;
            _currentTime += deltaTime;
            // A while rather than an if, so one large step can pass through several labels. A
            // label running 0 to 1 that loops to itself, at 0.9 with a step of 0.3, reaches 1.2,
            // carries 0.2 over and lands at 0.2.
            while (_currentTime >= _currentLabel.EndTime)
            {
                var overTime = _currentTime - _currentLabel.EndTime;
                var nextLabel = _parameter.GetLabel(_currentLabel.NextLabelName);
                if (nextLabel == null)
                {
                    // With no next label the motion holds its last time and stops.
                    _currentTime = _currentLabel.EndTime;
                    _isPlaying = false;
                    break;
                }
                _currentLabel = nextLabel;
                _currentLabelName = nextLabel.Name;
                _currentTime = nextLabel.StartTime + overTime;
                // A zero-length next label that led back to itself would keep the loop condition
                // true forever, so the loop stops at it.
                if (nextLabel.TimeLength <= 0f)
                {
                    break;
                }
            }
            Apply();
        }

        // 現在の時間のキーをオブジェクトに反映
        private void Apply()
        {
            // Records the time at which the objects were last posed.
            _fixObjectTime = _currentTime;
            if (_parameter == null || _parameter.AnimationList == null)
            {
                return;
            }
            for (var i = 0; i < _parameter.AnimationList.Count; i++)
            {
                var animation = _parameter.AnimationList[i];
                var target = GetTarget(animation.TargetPath);
                if (target == null || target.GameObject == null || animation.KeyParameter == null)
                {
                    continue;
                }
                var transform = target.GameObject.transform;
                // Each animation drives one axis. The whole local transform is read, one component
                // is replaced from the key, and all three are written back, so animations on the
                // same target build on each other's results.
                var position = transform.localPosition;
                var rotation = transform.localEulerAngles;
                var scale = transform.localScale;
                var key = animation.KeyParameter;
                switch (animation.TransformFlag)
                {
                    case FlTransformAnimationFlags.PositionX: position.x = key.GetValue(position.x, this, ref _startIndexList[i]); break;
                    case FlTransformAnimationFlags.PositionY: position.y = key.GetValue(position.y, this, ref _startIndexList[i]); break;
                    case FlTransformAnimationFlags.PositionZ: position.z = key.GetValue(position.z, this, ref _startIndexList[i]); break;
                    case FlTransformAnimationFlags.RotateX:   rotation.x = key.GetValue(rotation.x, this, ref _startIndexList[i]); break;
                    case FlTransformAnimationFlags.RotateY:   rotation.y = key.GetValue(rotation.y, this, ref _startIndexList[i]); break;
                    case FlTransformAnimationFlags.RotateZ:   rotation.z = key.GetValue(rotation.z, this, ref _startIndexList[i]); break;
                    case FlTransformAnimationFlags.ScaleX:    scale.x = key.GetValue(scale.x, this, ref _startIndexList[i]); break;
                    case FlTransformAnimationFlags.ScaleY:    scale.y = key.GetValue(scale.y, this, ref _startIndexList[i]); break;
                    case FlTransformAnimationFlags.ScaleZ:    scale.z = key.GetValue(scale.z, this, ref _startIndexList[i]); break;
                    // Flags other than the nine single axes leave the transform untouched.
                    default: continue;
                }
                transform.localPosition = position;
                transform.localEulerAngles = rotation;
                transform.localScale = scale;
            }
        }

        // 対象オブジェクト取得(モーションのオブジェクトからのパス)
        private FlBase GetTarget(string path)
        {
            if (string.IsNullOrEmpty(path) || _root == null)
            {
                return null;
            }
            FlBase target;
            if (!_targetTable.TryGetValue(path, out target))
            {
                // The path is resolved from this motion's GameObject, not from the root's.
                target = FlUtility.FindUI<FlBase>(_root, _gameObject, path, false);
                _targetTable.Add(path, target);
            }
            return target;
        }
    }
}
