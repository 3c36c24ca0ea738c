/*
 * An NGUI sprite whose shader can be swapped at run time. The material getter copies the atlas
 * sprite material, sets the chosen shader on the copy, and caches it in a static two-level
 * dictionary. The first level is keyed by atlas; the second by shader when shared, or by this
 * sprite when unique. SetShader stores the new shader and flags the widget as changed, so the next
 * material read resolves again. OnDestroy destroys and uncaches only unique materials; shared ones
 * stay in the static cache.
 */
using Cute;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
    //動的にシェーダーを変更可能に
    public class UIShaderSprite : UISprite
    {
        [SerializeField]
        Shader _shader;
        bool _isSharedMaterial = true; //shareMaterialを変更してよいかどうか
        /// <summary>
        /// Outer key is the atlas instance ID; inner key is the shader instance ID when shared, or
        /// this sprite's instance ID when unique.
        /// </summary>
        static Dictionary<int, Dictionary<int, Material>> _materialDic = new Dictionary<int, Dictionary<int, Material>>(); //共有マテリアル

        Material _material;
        public override Material material
        {
            get
            {
                if (_shader != null && atlas != null)
                {
                    // The cache is looked up again only when no material is held yet or NGUI's
                    // mChanged flag is set, which SetShader does.
                    if (_material == null || mChanged)
                    {
                        //ユニークマテリアルの取得できるようにしてあります。
                        Dictionary<int, Material> matList;
                        if (_materialDic.TryGetValue(atlas.GetInstanceID(), out matList) == false)
                        {
                            _materialDic[atlas.GetInstanceID()] = matList = new Dictionary<int, Material>(); //共有マテリアル格納用
                        }
                        // For example, two sprites on one atlas with the same shader and
                        // _isSharedMaterial true get the same key and one Material; with false,
                        // each gets its own.
                        int key = _isSharedMaterial ? _shader.GetInstanceID() : GetInstanceID();
                        // A cached entry whose Material was destroyed compares equal to null in
                        // Unity, so it is replaced like a missing one.
                        if (matList.TryGetValue(key, out _material) == false || _material == null)
                        {
                            if (atlas != null)
                            {
                                matList[key] =_material = new Material(atlas.spriteMaterial) { shader = _shader };
                            }
                        }
                        else if (!_isSharedMaterial)
                        {
                            _material.shader = _shader;
                        }
                    }
                    return _material;
                }
                else
                {
                    // With no custom shader, the atlas's own material is used; with no atlas, the
                    // result is null.
                    return atlas ? atlas.spriteMaterial : null;
                }
            }
        }

        //動的にシェーダーを切り替え
        public void SetShader(Shader shader, bool isSharedMaterial = true)
        {
            _shader = shader;
            _isSharedMaterial = isSharedMaterial;
            mChanged = true;
            // The shader is also pushed straight onto the current draw call, if one exists.
            if (drawCall != null)
            {
                drawCall.shader = shader;
            }
        }

        void OnDestroy()
        {
            // Shared materials are left alone because other sprites with the same atlas and shader
            // may use them.
            if (!_isSharedMaterial)
            {
                //ユニークマテリアルの削除
                if (_shader != null && atlas != null)
                {
                    Dictionary<int, Material> matList;
                    if (_materialDic.TryGetValue(atlas.GetInstanceID(), out matList))
                    {
                        Material mat = null;
                        int key = GetInstanceID();
                        if (matList.TryGetValue(key, out mat))
                        {
                            Destroy(mat);
                            matList.Remove(key);
                        }
                    }
                }
            }
        }
    }
}
