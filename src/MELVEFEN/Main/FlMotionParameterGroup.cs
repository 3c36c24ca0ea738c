/*
 * Keeps a list of motion parameters and a Hashtable built from it for lookup by ID. Initialize
 * creates the table, so it must run before GetMotionParameter. It initializes each parameter and
 * indexes it by its ID. GetMotionParameter returns null for a null or unknown id.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MELVEFEN.Main
{
    // モーションパラメータグループ
    [Serializable]
    public class FlMotionParameterGroup
    {
        public List<FlMotionParameter> _motionParameterList;   // モーションパラメータリスト
        /// <summary>
        /// Built by Initialize from _motionParameterList, and null until then.
        /// </summary>
        private Hashtable              _motionParameterTable;  // モーションパラメータテーブル

        // プロパティ・モーションパラメータリスト
        public List<FlMotionParameter> MotionParameterList
        {
            get { return _motionParameterList; }
            set { _motionParameterList = value; }
        }

        // プロパティ・モーションパラメータテーブル
        public Hashtable MotionParameterTable
        {
            get { return _motionParameterTable; }
            set { _motionParameterTable = value; }
        }

        // モーションパラメータ初期化
        public void Initialize()
        {
            // A fresh table is made on each call, so running Initialize again does not collide
            // with the keys from an earlier build.
            _motionParameterTable = new Hashtable();

            for (var i = 0; i < _motionParameterList.Count; i++)
            {
                _motionParameterList[i].Initialize();
                // Hashtable.Add throws on a duplicate or null key, so every ID in the list must be
                // unique and non-null.
                _motionParameterTable.Add(_motionParameterList[i].ID, _motionParameterList[i]);
            }
        }

        // モーションパラメータ取得
        public FlMotionParameter GetMotionParameter(string id)
        {
            // Checked first because Hashtable.ContainsKey throws on a null key.
            if (id == null)
            {
                return null;
            }
            if (!_motionParameterTable.ContainsKey(id))
            {
                return null;
            }
            // The as cast yields null if the stored value is not an FlMotionParameter.
            return _motionParameterTable[id] as FlMotionParameter;
        }
    }
}
