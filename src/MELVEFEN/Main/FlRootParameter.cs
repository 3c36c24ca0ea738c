/*
 * Asset data from which FlRoot builds a layout, together with per-object parameters matched by
 * GameObject name. Initialize must run before GetObjectParameter and GetMotionParameter. It
 * initializes the motion and mesh parameters and builds the name table that GetObjectParameter
 * reads. FlRoot.Create calls it before building nodes, and until it runs, lookups return null.
 */
using System;
using System.Collections.Generic;

namespace MELVEFEN.Main
{
    // オブジェクトパラメータ(オブジェクト名ごとの種類・画像・当たり判定)
    [Serializable]
    public class FlObjectParameter
    {
        public string               _name;                // オブジェクト名
        public FlObjectTypes        _objectType;          // 種類
        public string               _textureName;         // 画像名(プレーンのみ)
        public FlShaderTypes        _shaderType;          // シェーダー(プレーンのみ)
        public FlCollisionParameter _collisionParameter;  // 当たり判定

        public string Name
        {
            get { return _name; }
        }

        public FlObjectTypes ObjectType
        {
            get { return _objectType; }
        }

        public string TextureName
        {
            get { return _textureName; }
        }

        public FlShaderTypes ShaderType
        {
            get { return _shaderType; }
        }

        public FlCollisionParameter CollisionParameter
        {
            get
            {
                // Type None counts as no collision, so callers need only a null check.
                // FlObjectBase then builds no collider and leaves pass-through false.
                if (_collisionParameter == null || _collisionParameter.CollisionType == FlCollisionTypes.None)
                {
                    return null;
                }
                return _collisionParameter;
            }
        }
    }

    /// <summary>
    /// Everything one FlRoot is built from: frame rate, the base size of nulls and colliders, the
    /// motions, the meshes and the per-object parameters.
    /// </summary>
    public class FlRootParameter : FlScriptableObject
    {
        /// <summary>
        /// Default 30; OneFrameTime is its reciprocal.
        /// </summary>
        public float                   _frameRate = 30f;          // フレームレート
        public float                   _baseNullSize = 100f;      // ヌルの基本サイズ
        public FlMotionParameterGroup  _motionParameterGroup;     // モーションパラメータ
        public FlMeshParameter         _meshParameter;            // メッシュパラメータ
        public List<FlObjectParameter> _objectParameterList;      // オブジェクトパラメータ

        [NonSerialized]
        private Dictionary<string, FlObjectParameter> _objectParameterTable;

        public float FrameRate
        {
            get { return _frameRate; }
        }

        // 1フレームの時間(秒)
        public float OneFrameTime
        {
            // E.g. 30 gives about 0.0333 s. Zero or negative rates give 0 instead of dividing.
            get { return _frameRate > 0f ? 1f / _frameRate : 0f; }
        }

        public float BaseNullSize
        {
            get { return _baseNullSize; }
        }

        public FlMotionParameterGroup MotionParameterGroup
        {
            get { return _motionParameterGroup; }
        }

        public FlMeshParameter MeshParameter
        {
            get { return _meshParameter; }
        }

        // 初期化
        public void Initialize()
        {
            // Each sub-parameter is initialized only when its list exists.
            if (_motionParameterGroup != null && _motionParameterGroup.MotionParameterList != null)
            {
                _motionParameterGroup.Initialize();
            }
            if (_meshParameter != null && _meshParameter.MeshParameterGroupList != null)
            {
                _meshParameter.Initialize();
            }
            // Rebuilt on every call, so the entries reflect the current list.
            _objectParameterTable = new Dictionary<string, FlObjectParameter>();
            if (_objectParameterList != null)
            {
                foreach (var objectParameter in _objectParameterList)
                {
                    // Null entries and null names are skipped. For a repeated name the first entry
                    // wins; e.g. two "OBJ_hit" entries resolve to the earlier one.
                    if (objectParameter != null && objectParameter.Name != null && !_objectParameterTable.ContainsKey(objectParameter.Name))
                    {
                        _objectParameterTable.Add(objectParameter.Name, objectParameter);
                    }
                }
            }
        }

        // モーションパラメータ取得
        public FlMotionParameter GetMotionParameter(string id)
        {
            // A group without a built table gives null instead of being called.
            if (_motionParameterGroup == null || _motionParameterGroup.MotionParameterTable == null)
            {
                return null;
            }
            return _motionParameterGroup.GetMotionParameter(id);
        }

        // オブジェクトパラメータ取得
        public FlObjectParameter GetObjectParameter(string name)
        {
            // A null name would throw in the dictionary lookup, so it returns null first.
            if (name == null || _objectParameterTable == null)
            {
                return null;
            }
            FlObjectParameter objectParameter;
            return _objectParameterTable.TryGetValue(name, out objectParameter) ? objectParameter : null;
        }
    }
}
