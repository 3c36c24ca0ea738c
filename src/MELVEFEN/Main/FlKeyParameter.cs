/*
 * Evaluates a keyframed float where each key in KeyList is a (time, value) pair. GetValue
 * interpolates linearly between keys at the motion's _fixObjectTime. _keyCount is not serialized,
 * so it stays 0 after loading until it is assigned, and until then GetValue returns the original
 * value. startIndex is passed by ref between calls so a forward-playing motion resumes its key
 * search where the last call stopped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELVEFEN.Main
{
    // キーパラメータ
    [Serializable]
    public class FlKeyParameter
    {
        public List<Vector2> _keyList;       // キーリスト
        [NonSerialized]
        public int           _keyCount = 0;  // キーの数

        // プロパティ・キーリスト
        public List<Vector2> KeyList
        {
            get { return _keyList; }
            set { _keyList = value; }
        }

        // 値の取得
        public float GetValue(float original, FlMotion motion, ref int startIndex)
        {
            if (_keyCount == 0)
            {
                return original;
            }

            // Before the first key the value holds at the first key's value.
            if (motion._fixObjectTime <= _keyList[0].x)
            {
                startIndex = 0;
                return _keyList[0].y;
            }

            // After the last key the value holds at the last key's value.
            if (motion._fixObjectTime >= _keyList[_keyCount - 1].x)
            {
                startIndex = _keyCount - 1;
                return _keyList[_keyCount - 1].y;
            }

            // If time moved backwards, the cached position may be past the right key, so the
            // search restarts from key 0.
            if (motion._currentTime < motion._prevTime)
            {
                startIndex = 0;
            }
            var index = 0;
            // Finds the last key whose time is not after the current time, which needs keys in
            // ascending time order.
            for (var i = startIndex; i < _keyCount; i++)
            {
                if (motion._fixObjectTime < _keyList[i].x)
                {
                    break;
                }
                index = i;
            }

            startIndex = index;

            var t = _keyList[index + 1].x - _keyList[index].x;
            // Keys less than 0.001 apart would divide by nearly zero, so the later key's value is
            // used.
            if (t < 0.001f)
            {
                return _keyList[index + 1].y;
            }
            var t2 = motion._fixObjectTime - _keyList[index].x;
            // For keys (0,0) and (2,10) at time 0.5, t is 2 and t2 is 0.5, giving 0 + 10 * 0.5 / 2
            // = 2.5.
            return _keyList[index].y + (_keyList[index + 1].y - _keyList[index].y) * t2 / t;
        }
    }
}
