/*
 * Update adds elapsed time and maps the clamped progress through the chosen curve into
 * CurrentBlendValue, which always stays between 0 and 1. Call Reset before each new blend, since
 * time only accumulates. Subclasses read the value to blend their own data.
 */
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
    /// <summary>
    /// Runs from 0 to 1 over the blend time along a curve: Linear, Up (slow start), Down (slow
    /// end) or UpDown (slow at both ends).
    /// </summary>
    public class FlBlendBase
    {
        public enum BlendTypes
        {
            Linear,
            Up,
            Down,
            UpDown,
        }

        protected BlendTypes _blendType = BlendTypes.Linear;
        protected float      _blendTime = 1f;
        protected float      _currentTime;
        protected float      _currentBlendValue;

        public float BlendTime
        {
            get { return _blendTime; }
        }

        // 曲線を通した現在値(0~1)
        public float CurrentBlendValue
        {
            get { return _currentBlendValue; }
        }

        public void SetBlendType(BlendTypes blendType)
        {
            _blendType = blendType;
        }

        public void SetBlendTime(float blendTime)
        {
            _blendTime = blendTime;
        }

        public virtual void Reset()
        {
            _currentTime = 0f;
            _currentBlendValue = 0f;
        }

        public virtual void Update(float deltaTime)
        {
            _currentTime += deltaTime;
            // A blend time of 0 or less finishes at once (t = 1). E.g. with a blend time of 2, t
            // is 0.25 after 0.5 s.
            var t = _blendTime > 0f ? Mathf.Clamp01(_currentTime / _blendTime) : 1f;
            switch (_blendType)
            {
                case BlendTypes.Up:
                    // With t = 0.25 this gives 0.0625.
                    t = t * t;
                    break;
                case BlendTypes.Down:
                    // With t = 0.25 this gives 0.4375.
                    t = 1f - (1f - t) * (1f - t);
                    break;
                case BlendTypes.UpDown:
                    // Smoothstep; with t = 0.25 this gives 0.15625. Every curve keeps 0 at 0 and 1
                    // at 1.
                    t = t * t * (3f - 2f * t);
                    break;
            }
            _currentBlendValue = t;
        }
    }
}
