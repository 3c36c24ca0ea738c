/*
 * Displays a value by stopping the bar's motion and pausing it at the time that matches the
 * value's share of the min to max range; the value starts at the minimum.
 */
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
    /// <summary>
    /// A bar shown by pausing its motion: the value's place between the minimum and the maximum is
    /// the same place in the motion's label.
    /// </summary>
    public class FlProgressBar : FlUIBase
    {
        private float _minValue;
        private float _maxValue;
        private float _currentValue;

        public float MinValue
        {
            get { return _minValue; }
        }

        public float MaxValue
        {
            get { return _maxValue; }
        }

        public float Value
        {
            get { return _currentValue; }
        }

        public FlProgressBar(FlRoot root, GameObject rootObject, string motionPath = "MOT_", float minValue = 0f, float maxValue = 100f) : base(root, rootObject, motionPath)
        {
            _title = "ProgressBar";
            _logColor = FlLog.ColorTypes.Blue;
            _minValue = minValue;
            _maxValue = maxValue;
            _currentValue = minValue;
            Create();
        }

        protected override void Create()
        {
            base.Create();
            if (!_exist)
            {
                return;
            }
            _motion.SetMotionStop();
            UpdateMotion();
        }

        private void UpdateMotion()
        {
            var range = _maxValue - _minValue;
            // Example: with a range of 0 to 100, a value of 25 gives 0.25; values outside the
            // range clamp to 0 or 1, and a range of zero or less always gives 0.
            var percent = range > 0f ? Mathf.Clamp01((_currentValue - _minValue) / range) : 0f;
            // One frame is taken off the label length so a full bar pauses on the last frame, not
            // at the label's end.
            _motion.SetMotionPause(percent * (_motion.CurrentLabelTimeLength - _root.Parameter.OneFrameTime));
        }

        public override void Release()
        {
            base.Release();
            _exist = false;
        }
    }
}
