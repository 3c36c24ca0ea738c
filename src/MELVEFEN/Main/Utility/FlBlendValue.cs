/*
 * Blends a float from a start value to an end value along the base class's curve. Set both values
 * and the blend settings, call Reset, then call Update each frame and read CurrentValue.
 */
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
    // 開始値から終了値へのブレンド
    public class FlBlendValue : FlBlendBase
    {
        private float _startValue;
        private float _endValue;

        public float StartValue
        {
            get { return _startValue; }
        }

        public float EndValue
        {
            get { return _endValue; }
        }

        public float CurrentValue
        {
            // The blend value stays within 0 to 1, so the result lies between the two values; e.g.
            // 10 to 20 at 0.25 gives 12.5.
            get { return Mathf.LerpUnclamped(_startValue, _endValue, _currentBlendValue); }
        }

        public void SetStartValue(float value)
        {
            _startValue = value;
        }

        public void SetEndValue(float value)
        {
            _endValue = value;
        }
    }
}
