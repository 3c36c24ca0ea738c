/*
 * Aggregates mesh info groups and passes each request on to them in list order. CreateMesh,
 * GetMaterial and SearchMesh stop at the first group that returns true. When several groups match
 * the same texture name, the earliest one in _meshParameterGroupList wins. Initialize and Destroy
 * are forwarded to every group.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MELVEFEN.Main
{
    // メッシュパラメータ
    public class FlMeshParameter : FlScriptableObject
    {
        public List<FlMeshInfoParameterGroup> _meshParameterGroupList;  // メッシュ情報パラメータグループリスト

        // プロパティ・メッシュ情報パラメータグループ
        public List<FlMeshInfoParameterGroup> MeshParameterGroupList
        {
            get { return _meshParameterGroupList; }
            set { _meshParameterGroupList = value; }
        }

        // メッシュパラメータ初期化
        public void Initialize()
        {
            // Groups are initialized in list order.
            for (var i = 0; i < _meshParameterGroupList.Count; i++)
            {
                _meshParameterGroupList[i].Initialize();
            }
        }

        // メッシュ生成
        public bool CreateMesh(string textureName, List<Mesh> meshList, ref FlMeshInfoParameter meshInfo, ref Mesh mesh)
        {
            foreach (var meshInfoParameterGroup in _meshParameterGroupList)
            {
                // The ref outputs come from the group that reports success.
                if (meshInfoParameterGroup.CreateMesh(textureName, meshList, ref meshInfo, ref mesh))
                {
                    return true;
                }
            }
            // False means no group handled textureName.
            return false;
        }

        // マテリアル作成
        public bool GetMaterial(string textureName, FlShaderTypes shaderType, ref Material material)
        {
            foreach (var meshInfoParameterGroup in _meshParameterGroupList)
            {
                // This is the same first-match search as CreateMesh, keyed by texture name and
                // shader type.
                if (meshInfoParameterGroup.GetMaterial(textureName, shaderType, ref material))
                {
                    return true;
                }
            }
            return false;
        }

        // 削除処理
        public void Destroy()
        {
            // Every group is told to destroy, with no early exit.
            foreach (var meshInfoParameterGroup in _meshParameterGroupList)
            {
                meshInfoParameterGroup.Destroy();
            }
        }

        // メッシュ探索
        public bool SearchMesh(string textureName, ref FlMeshInfoParameterGroup meshInfoParamGroup, ref FlMeshInfoParameter meshInfoParam)
        {
            // Unlike the other searches, this one also reports which group held the match.
            foreach (var t in _meshParameterGroupList)
            {
                if (t.SearchMesh(textureName, ref meshInfoParam))
                {
                    // meshInfoParamGroup is written only on success and keeps the caller's value
                    // when false is returned.
                    meshInfoParamGroup = t;
                    return true;
                }
            }
            return false;
        }
    }
}
