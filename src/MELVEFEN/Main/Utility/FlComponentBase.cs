/*
 * Base MonoBehaviour that ties a GameObject's lifecycle to its FlBase entry. Awake and OnEnable
 * both run Create, which looks the object up in the FlRootManager singleton, sets _exist only when
 * it is found, and then picks a camera. While _exist is true, Update forwards to UpdateComponent,
 * OnValidate to DebugValue, and OnDisable and OnDestroy to Release. Subclasses call base.Create
 * first and then build their own object once, and their Release clears _exist so a destroy
 * following a disable does not release twice.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MELVEFEN.Main.Utility
{
    /// <summary>
    ///  FlBaseのコンポーネントベースクラス
    /// </summary>
    public class FlComponentBase : MonoBehaviour
    {

        // ---- コンポーネント共通情報 ------------------------------------

        /// <summary>
        /// カメラ
        /// </summary>
        protected Camera _camera;

        /// <summary>
        /// 存在フラグ
        /// </summary>
        protected bool _exist;

        /// <summary>
        ///  基底クラス
        /// </summary>
        protected FlBase _objectBase;

        /// <summary>
        /// ----- デバッグ用 ------------------------------------ 
        /// デバッグログを出力
        /// </summary>
        private void OnValidate()
        {
            // 存在しない場合は終了
            if (!_exist)
            {
                return;
            }

            DebugValue();
        }

        // ------------------------------------ デバッグ用 -----

        #region Destroyタイミング
        /// <summary>
        /// Releaseを実行
        /// </summary>
        void OnDestroy()
        {
            // 存在しない場合は終了
            if (!_exist)
            {
                // In subclasses Release clears _exist, so when OnDisable has already released, the
                // OnDestroy that follows returns here.
                return;
            }

            // 解放処理
            Release();
        }

        /// <summary>
        /// 無効になった際
        /// </summary>
        void OnDisable()
        {
            // 存在しない場合は終了
            if (!_exist)
            {
                return;
            }

            // 解放処理
            Release();
        }
        #endregion


        #region Initタイミング
        /// <summary>
        /// Awake
        /// </summary>
        void Awake()
        {
            // 初期化
            Create();
        }

        /// <summary>
        /// 有効になった際
        /// </summary>
        void OnEnable()
        {
            // 初期化
            Create();
        }
        #endregion

        #region Updateタイミング
        /// <summary>
        /// 更新
        /// </summary>
        void Update()
        {
            // 存在しない場合は終了
            if (!_exist)
            {
                return;
            }

            // 更新
            UpdateComponent();
        }
        #endregion

        /// <summary>
        /// 生成
        /// </summary>
        protected virtual void Create()
        {
            // 存在フラグオフ
            _exist = false;

            // 管理元設定されているか判定
            _objectBase = FlMonoSingleton<FlRootManager>.Instance.GetFlBaseFromGameObject<FlBase>(this.gameObject);
            // _exist was cleared at the top of Create, so a GameObject with no FlBase entry leaves
            // the component inactive, even after an earlier Create had succeeded.
            if (_objectBase == null)
            {
                return;
            }

            // 存在フラグオン
            _exist = true;

            // カメラ取得
            _camera = GetCamera();
        }

        /// <summary>
        ///  更新
        /// </summary>
        protected virtual void UpdateComponent()
        {

        }

        /// <summary>
        /// デバッグログ
        /// </summary>
        protected virtual void DebugValue()
        {

        }

        /// <summary>
        /// 開放
        /// </summary>
        protected virtual void Release()
        {

        }

        /// <summary>
        /// カメラの取得<para/>
        /// オーバーライド可能
        /// </summary>
        protected virtual Camera GetCamera()
        {
            // 存在しない場合は終了
            if (!_exist)
            {
                return null;
            }

            // そもそもカメラが存在しない
            if (Camera.allCameras.Length == 0)
            {
                return null;
            }

            // レイヤーとマスクが一致するカメラ、またはオーソゴナルのカメラから取得
            Camera[] cameraList = Camera.allCameras;
            // Cameras are tried in allCameras order; when none qualifies, the fallback after the
            // loop returns the first camera, and the length check above makes that index valid.
            foreach (Camera camera in cameraList)
            {
                // Matches when any bit set in LayerIndex is also set in this camera's cullingMask.
                // Because the orthographic test runs in the same pass, an orthographic camera
                // earlier in the list wins over a later camera that matches the mask.
                if ((camera.cullingMask & _objectBase.LayerIndex) != 0) {
                    return camera;
                }
                if (camera.orthographic) {
                    return camera;
                }
            }

            // それでも存在しない場合は...
            return Camera.allCameras[0];
        }
    }
}
