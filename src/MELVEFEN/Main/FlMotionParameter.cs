/*
 * Serializable data for motions: labels that name time ranges of a motion, and the keyed values
 * the motion animates on target objects. FlMotionParameter.Initialize must run before GetLabel or
 * ExistLabel, because it builds the name table they read, and until then both report no label.
 * Initialize also prepares every animation's key parameter from its key list.
 */
using System;
using System.Collections.Generic;

namespace MELVEFEN.Main
{
    // ラベルパラメータ(モーション内の一区間)
    [Serializable]
    public class FlLabelParameter
    {
        public string _name;            // ラベル名
        public float  _startTime;       // 開始時間(秒)
        public float  _endTime;         // 終了時間(秒)
        public string _nextLabelName;   // 終了後に再生するラベル(自身ならループ、空なら停止)

        public string Name
        {
            get { return _name; }
        }

        public float StartTime
        {
            get { return _startTime; }
        }

        public float EndTime
        {
            get { return _endTime; }
        }

        /// <summary>
        /// Length in seconds; e.g. start 1.5 and end 4.0 give 2.5. It is negative if the end comes
        /// before the start, since nothing here orders them.
        /// </summary>
        public float TimeLength
        {
            get { return _endTime - _startTime; }
        }

        public string NextLabelName
        {
            get { return _nextLabelName; }
        }
    }

    // アニメーションパラメータ(一つのオブジェクトの一つの値のキー)
    [Serializable]
    public class FlAnimationParameter
    {
        public string                    _targetPath;      // モーションから見た対象オブジェクトのパス
        public FlTransformAnimationFlags _transformFlag;   // 対象の値
        public FlKeyParameter            _keyParameter;    // キー
        /// <summary>
        /// Not serialized, so after loading it is zero until something sets it.
        /// </summary>
        [NonSerialized]
        public int                       _startIndex;      // キー探索の開始位置

        public string TargetPath
        {
            get { return _targetPath; }
        }

        public FlTransformAnimationFlags TransformFlag
        {
            get { return _transformFlag; }
        }

        public FlKeyParameter KeyParameter
        {
            get { return _keyParameter; }
        }
    }

    // モーションパラメータ
    [Serializable]
    public class FlMotionParameter
    {
        public string                     _id;              // ID(モーションのオブジェクト名)
        public List<FlLabelParameter>     _labelList;       // ラベルリスト
        public List<FlAnimationParameter> _animationList;   // アニメーションリスト

        [NonSerialized]
        private Dictionary<string, FlLabelParameter> _labelTable;

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public List<FlLabelParameter> LabelList
        {
            get { return _labelList; }
        }

        public List<FlAnimationParameter> AnimationList
        {
            get { return _animationList; }
        }

        // 最初のラベル(再生開始時・リセット時のラベル)
        public FlLabelParameter DefaultLabel
        {
            // Null when the list is null or empty.
            get { return _labelList != null && _labelList.Count > 0 ? _labelList[0] : null; }
        }

        // 初期化
        public void Initialize()
        {
            // Rebuilt from scratch on each call, so calling again picks up an edited label list.
            _labelTable = new Dictionary<string, FlLabelParameter>();
            if (_labelList != null)
            {
                foreach (var label in _labelList)
                {
                    // Null entries and null names are skipped. With duplicate names the first in
                    // list order wins; e.g. two labels named "loop" resolve to the earlier one.
                    if (label != null && label.Name != null && !_labelTable.ContainsKey(label.Name))
                    {
                        _labelTable.Add(label.Name, label);
                    }
                }
            }

            // The key count is not serialized; setting it here turns the keys on.
            if (_animationList != null)
            {
                foreach (var animation in _animationList)
                {
                    if (animation != null && animation.KeyParameter != null)
                    {
                        // A null key list counts as zero keys.
                        var keyList = animation.KeyParameter.KeyList;
                        animation.KeyParameter._keyCount = keyList != null ? keyList.Count : 0;
                    }
                }
            }
        }

        // ラベルの有無
        public bool ExistLabel(string labelName)
        {
            return GetLabel(labelName) != null;
        }

        // ラベル取得
        public FlLabelParameter GetLabel(string labelName)
        {
            // A null name would throw in TryGetValue, so it returns null first. A table that
            // Initialize has not built also gives null.
            if (labelName == null || _labelTable == null)
            {
                return null;
            }
            FlLabelParameter label;
            return _labelTable.TryGetValue(labelName, out label) ? label : null;
        }
    }
}
