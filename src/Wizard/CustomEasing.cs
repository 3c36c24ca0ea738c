using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// A value moved from a start to an end over a time along an easing curve, read frame by frame.
    /// </summary>
    public class CustomEasing
    {
        public enum eType
        {
            linear,
            outQuad,
        }

        private readonly eType _type;
        private readonly float _start;
        private readonly float _end;
        private readonly float _duration;
        private float _time;

        /// <summary>Whether the end has not been reached yet.</summary>
        public bool IsMoving
        {
            get { return _time < _duration; }
        }

        public CustomEasing(eType type, float start, float end, float duration)
        {
            _type = type;
            _start = start;
            _end = end;
            _duration = duration;
        }

        /// <summary>Moves on by deltaTime and gives the value there (the end once the time is up).</summary>
        public float GetCurVal(float deltaTime)
        {
            _time += deltaTime;
            if (_duration <= 0f || _time >= _duration)
            {
                _time = Mathf.Max(_time, _duration);
                return _end;
            }
            float t = _time / _duration;
            switch (_type)
            {
            case eType.outQuad:
                t = t * (2f - t);
                break;
            }
            return _start + (_end - _start) * t;
        }
    }
}
