/*
 * Builds a 2D gacha effect under a root object and fits it to an NGUI stencil mask. `Setup`
 * destroys any effect from a finished earlier setup and, for a positive stencil, gives the mask
 * texture a stencil material. It then starts the `SetupEffect` coroutine. The coroutine loads the
 * effect asset, creates the effect inactive and waits for its material callback. It then activates
 * the effect, raises particle sorting and swaps mask shaders when stenciled, rescales child
 * positions, copies this object's layer and marks setup complete.
 */
using Cute;
using static Cute.Toolbox;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// ガチャ演出エフェクトレイアウト
    /// </summary>
    public class GachaLayoutEffect : MonoBehaviour
    {
        /// <summary>
        /// Parent under which the effect instance is created.
        /// </summary>
        [SerializeField] private GameObject _effectRoot; //!< エフェクトルート
        /// <summary>
        /// Only given a new material when `Setup` gets a stencil above zero.
        /// </summary>
        [SerializeField] private UITexture _maskTexture; //!< マスク用テクスチャ

        /// <summary>
        /// Becomes true only after the coroutine reaches its last step, so `Setup` tears down an
        /// old effect only once that effect is fully built.
        /// </summary>
        private bool _isCompleteSetup = false; //!< セットアップ済みか

        /// <summary>
        /// Created inside the coroutine, so it stays null until the asset has loaded.
        /// </summary>
        private GameObject _effectObj; //!< エフェクトオブジェクト

        /// <summary>
        /// Assigned to every particle renderer of a stenciled effect.
        /// </summary>
        private const int EFFECT_SORTING_ORDER = 1;

        /// <summary>
        /// ガチャ演出エフェクトセットアップ
        /// </summary>
        /// <param name="effectName">エフェクト名</param>
        /// <param name="stencil">ステンシル値</param>
        /// <param name="resourceList">ロードしたアセット一覧</param>
        public void Setup(string effectName, int stencil, List<string> resourceList)
        {
            // A rebuild destroys the previous instance and clears the flag before the new load
            // starts.
            if (_isCompleteSetup)
            {
                // 作り直しの場合は破棄する
                Destroy(_effectObj);
                _effectObj = null;
                _isCompleteSetup = false;
            }

            // Zero or negative stencil values skip both the mask material here and the sorting and
            // shader changes in the coroutine.
            if (stencil > 0)
            {
                // ステンシルマスク
                SetupStencilMaskMaterial(stencil);
            }

            // セットアップ
            StartCoroutine(SetupEffect(effectName, stencil, resourceList));
        }

        /// <summary>
        /// ステンシルマスク用マテリアル設定
        /// </summary>
        /// <param name="stencil">ステンシル</param>
        private void SetupStencilMaskMaterial(int stencil)
        {
            _maskTexture.material = MaterialDefine.CreateNguiStencilMaskMaterial(stencil);
        }

        /// <summary>
        /// エフェクトセットアップ
        /// </summary>
        /// <param name="effectName">エフェクト名</param>
        /// <param name="stencil">ステンシル値</param>
        /// <param name="resourceList">ロードしたアセット一覧</param>
        private IEnumerator SetupEffect(string effectName, int stencil, List<string> resourceList)
        {
            // マテリアルのセットアウトが完了したか
            var isCompleteMaterialSet = false;

            // The effect name is resolved to a single Effect2D asset path, and that path is loaded
            // as a one-item group.
            var effectAssets = new List<string> { Cute.Toolbox.ResourcesManager.GetAssetTypePath(effectName, Cute.ResourcesManager.AssetLoadPathType.Effect2D) };

            // エフェクトロード
            yield return Cute.Toolbox.ResourcesManager.LoadAssetGroup(effectAssets, () =>
            {
                // The loaded path is appended to the caller's list, which is also handed to the
                // effect as its unload list.
                resourceList.AddRange(effectAssets);
            });

            // エフェクトのセットアップ
            _effectObj = EffectUtility.CreateEffect2D(new Effect2dCreateParam
            {
                Parent = _effectRoot,
                EffectName = effectName,
                ColorCode = default,
                InitActive = false,
                MaterialSetEndCallback = () => { isCompleteMaterialSet = true; },
                UnloadAssetList = resourceList
            });
            // マテリアルの実体化を待つ
            while (!isCompleteMaterialSet)
            {
                // Yields one frame per pass until `MaterialSetEndCallback` sets the flag.
                yield return null;
            }
            // エフェクト生成後にSetActiveを変更するとエラーが発生する場合があるので
            // ここでActiveを設定する
            _effectObj.SetActive(true);

            // サイクロイドなどのエフェクトに設定されているSortingOrderより高くするため、
            // ソーティングオーダーを上書きする
            if (stencil > 0)
            {
                // Covers nested children, so every particle system in the effect hierarchy is
                // adjusted.
                foreach(var particleRenderer in _effectObj.GetComponentsInChildren<ParticleSystemRenderer>())
                {
                    particleRenderer.sortingOrder = EFFECT_SORTING_ORDER;

                    // Each renderer gets its own material instance before `ChangeMaskShader` runs
                    // on the effect.
                    Material copyMat = new Material(particleRenderer.material);
                    particleRenderer.material = copyMat;
                }

                GameMgr.GetIns().GetEffectMgr().ChangeMaskShader(_effectObj, stencil);
            }

            // エフェクト生成時にScale値が0.01等で与えられる場合があり、
            // 座標位置もずれて表示崩れが発生するため、補正する
            float scaleRatio = 1.0f / _effectObj.transform.localScale.x;

            // `GetComponentsInChildren` includes the root's own Transform, so the root position is
            // scaled too.
            foreach(var trans in _effectObj.GetComponentsInChildren<Transform>())
            {
                Vector3 pos = trans.localPosition;
                pos *= scaleRatio;

                trans.localPosition = pos;
            }

            // マスカー対象レイヤーを設定する
            _effectObj.SetLayer(gameObject.layer);

            _isCompleteSetup = true;
        }
    }
}
