/*
 * Groups the atlas images of one colour texture and turns image names into meshes and shared
 * materials. Initialize must run first to build the name lookup, and until it does every search
 * fails. CreateMesh and GetMaterial both go through SearchMesh, so an unknown name yields neither
 * a mesh nor a material. A material is made once per shader type and reused by every image in the
 * group until Destroy frees it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELVEFEN.Main
{
    /// <summary>
    /// The images of one texture (and its alpha texture), with one material per shader type made
    /// on first use.
    /// </summary>
    [Serializable]
    public class FlMeshInfoParameterGroup
    {
        public Texture                   _colorTexture;     // カラーテクスチャ
        public Texture                   _alphaTexture;     // アルファテクスチャ
        public FlTextureTypes            _textureType;      // テクスチャタイプ
        public List<FlMeshInfoParameter> _meshInfoList;     // メッシュ情報リスト

        /// <summary>
        /// The lookup tables are not serialized, so they are null after loading until Initialize
        /// builds them.
        /// </summary>
        [NonSerialized]
        private Dictionary<string, FlMeshInfoParameter> _meshInfoTable;
        [NonSerialized]
        private Dictionary<FlShaderTypes, Material>     _materialTable;

        public List<FlMeshInfoParameter> MeshInfoList
        {
            get { return _meshInfoList; }
            set { _meshInfoList = value; }
        }

        // 初期化
        public void Initialize()
        {
            // The name table is rebuilt on every call, while the material table is kept, so
            // materials that were already made stay in use.
            _meshInfoTable = new Dictionary<string, FlMeshInfoParameter>();
            if (_materialTable == null)
            {
                _materialTable = new Dictionary<FlShaderTypes, Material>();
            }
            if (_meshInfoList == null)
            {
                return;
            }
            foreach (var meshInfo in _meshInfoList)
            {
                // The first image of a name wins.
                if (meshInfo != null && meshInfo.TextureName != null && !_meshInfoTable.ContainsKey(meshInfo.TextureName))
                {
                    _meshInfoTable.Add(meshInfo.TextureName, meshInfo);
                }
            }
        }

        // メッシュ探索
        public bool SearchMesh(string textureName, ref FlMeshInfoParameter meshInfo)
        {
            if (textureName == null || _meshInfoTable == null)
            {
                return false;
            }
            FlMeshInfoParameter result;
            if (!_meshInfoTable.TryGetValue(textureName, out result))
            {
                return false;
            }
            meshInfo = result;
            return true;
        }

        // メッシュ生成
        public bool CreateMesh(string textureName, List<Mesh> meshList, ref FlMeshInfoParameter meshInfo, ref Mesh mesh)
        {
            if (!SearchMesh(textureName, ref meshInfo))
            {
                return false;
            }
            // Makes a new mesh on every call; meshList, when given, collects the meshes for
            // whoever destroys them later.
            mesh = meshInfo.CreateMesh();
            if (meshList != null)
            {
                meshList.Add(mesh);
            }
            return true;
        }

        // マテリアル取得
        public bool GetMaterial(string textureName, FlShaderTypes shaderType, ref Material material)
        {
            // The name check also guards the material table: before Initialize the search fails,
            // so the null table is never read.
            FlMeshInfoParameter meshInfo = null;
            if (!SearchMesh(textureName, ref meshInfo))
            {
                return false;
            }
            Material result;
            // A cached material that Unity has destroyed compares equal to null and is rebuilt.
            if (!_materialTable.TryGetValue(shaderType, out result) || result == null)
            {
                // The shader is looked up by the shader type's enum name under the MELVEFEN/
                // folder, and every image in the group shares the resulting material.
                result = new Material(Shader.Find("MELVEFEN/" + shaderType));
                result.mainTexture = _colorTexture;
                // The alpha texture is bound as _AlphaTex only for ColorAndAlpha textures.
                if (_textureType == FlTextureTypes.ColorAndAlpha && _alphaTexture != null)
                {
                    result.SetTexture("_AlphaTex", _alphaTexture);
                }
                _materialTable[shaderType] = result;
            }
            material = result;
            return true;
        }

        // 削除処理
        public void Destroy()
        {
            if (_materialTable == null)
            {
                return;
            }
            // Only materials are destroyed here; meshes from CreateMesh are left to whoever holds
            // them. After Clear, GetMaterial makes fresh materials on demand.
            foreach (var material in _materialTable.Values)
            {
                if (material != null)
                {
                    UnityEngine.Object.Destroy(material);
                }
            }
            _materialTable.Clear();
        }
    }
}
