/*
 * Shows and hides the game's loading overlays: resource download, general in-scene, centered,
 * matching, battle, network-offline and a background-download info panel. Each overlay is
 * instantiated on first request under UIManager's loading layer and kept in its field for reuse.
 * Later create calls reactivate it and fade it in, and close calls fade it out without destroying
 * it; only the background-download panel is destroyed. CreateResourceDownload and every in-scene
 * create and close method do no work while UIManager reports isNoAvailMemory. Two force flags let
 * a forced show be dismissed only by a forced close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard
{
    public class LoadingViewManager
    {
        /// <summary>
        /// General in-scene overlay. It is created by the first CreateInScene call and then reused,
        /// never destroyed here.
        /// </summary>
        private LoadingInScene _lodingInSceneObj = null;

        /// <summary>
        /// OR-accumulated from every CreateInScene force argument. While true, CloseInScene(false)
        /// is ignored; a successful close clears it.
        /// </summary>
        private bool _loadingInSceneForce = false;

        /// <summary>
        /// Same rule as _loadingInSceneForce, applied to the centered overlay by
        /// CreateInSceneCenter and CloseInSceneCenter.
        /// </summary>
        private bool _loadingInSceneCenterForce = false;

        private LoadingInScene _lodingInSceneCenterObj = null;

        private LoadingInScene _lodingInSceneMatchingObj = null;

        private LoadingInScene _lodingInSceneBattleObj = null;

        private LoadingBase _loadingInDownLoad;

        private LoadingInScene _loadingInNetworkOffline;

        private GameObject _bgDownloadInfo;

        /// <summary>
        /// Last percent given to UpdateLoadingNum, used as the start of the next tween;
        /// CreateResourceDownload resets it to 0.
        /// </summary>
        private int _loadingCnt = 0;

        private static readonly float LOADINGINSCENE_ALPHA = 1f;

        /// <summary>
        /// Fade duration used only by the general overlay; the matching, battle, centered and
        /// offline overlays pass 0.5 directly.
        /// </summary>
        private static readonly float LOADINGINSCENE_PANELFADEINDUR = 0.1f;

        /// <summary>
        /// The counter is reset even when the download overlay already exists, so the next progress
        /// tween starts from 0.
        /// </summary>
        public void CreateResourceDownload()
        {
            if (!(UIManager.GetInstance().isNoAvailMemory))
            {
                _loadingCnt = 0;
                LoadingBase loadingBase = UIManager.GetInstance().LoadingInDownLoadPrefab;
                if (loadingBase == null)
                {
                    // Fallback when UIManager holds no prefab; the as-cast yields null if the
                    // loaded asset is not a LoadingBase.
                    loadingBase = (Resources.Load("UI/layoutParts/LoadingInDownload", typeof(LoadingBase)) as LoadingBase);
                }
                if (_loadingInDownLoad == null)
                {
                    _loadingInDownLoad = (UnityEngine.Object.Instantiate(loadingBase) as LoadingBase);
                    // Assigning transform.parent keeps the world transform, so local position and
                    // scale are reset afterwards to sit at the layer's origin at unit scale.
                    _loadingInDownLoad.transform.parent = UIManager.GetInstance().LoadingLayerObject.transform;
                    _loadingInDownLoad.transform.localPosition = Vector3.zero;
                    _loadingInDownLoad.transform.localScale = Vector3.one;
                    // Runs only when the overlay is first instantiated, not on later calls.
                    UIManager.GetInstance().CreatFadeObj();
                }
            }
        }

        public void FadeOutResourceDownload()
        {
            if (_loadingInDownLoad != null)
            {
                _loadingInDownLoad.fadeOutLoading();
            }
        }

        public void CloseResourceDownload()
        {
            if (_loadingInDownLoad != null)
            {
                _loadingInDownLoad.closeLoading();
            }
        }

        /// <summary>
        /// Uses activeSelf, so an overlay still counts as open while fading out if its object is
        /// active. The network-offline overlay and the background-download panel are not checked.
        /// </summary>
        public bool IsOpenAny()
        {
            if (_loadingInDownLoad != null && _loadingInDownLoad.gameObject.activeSelf)
            {
                return true;
            }
            if (_lodingInSceneObj != null && _lodingInSceneObj.gameObject.activeSelf)
            {
                return true;
            }
            if (_lodingInSceneCenterObj != null && _lodingInSceneCenterObj.gameObject.activeSelf)
            {
                return true;
            }
            if (_lodingInSceneMatchingObj != null && _lodingInSceneMatchingObj.gameObject.activeSelf)
            {
                return true;
            }
            if (_lodingInSceneBattleObj != null && _lodingInSceneBattleObj.gameObject.activeSelf)
            {
                return true;
            }
            return false;
        }

        public bool IsEnableInSceneCenterObj()
        {
            // Unlike IsOpenAny, this uses activeInHierarchy, so it returns false when a parent
            // such as the loading layer is inactive.
            if (_lodingInSceneCenterObj != null && _lodingInSceneCenterObj.gameObject.activeInHierarchy)
            {
                return true;
            }
            return false;
        }

        public void CreateInScene(bool notBlack = false, bool notCollider = false, bool force = true, int playIndex = -1)
        {
            if (UIManager.GetInstance().isNoAvailMemory)
            {
                return;
            }
            // Accumulated before the existence check. Example: CreateInScene(force: true) then
            // CreateInScene(force: false) leaves the flag true, so CloseInScene(false) does
            // nothing until CloseInScene(true).
            _loadingInSceneForce |= force;
            if (_lodingInSceneObj == null)
            {
                _lodingInSceneObj = UnityEngine.Object.Instantiate(UIManager.GetInstance().LoadingInScenePrefab);
                _lodingInSceneObj.transform.parent = UIManager.GetInstance().LoadingLayerObject.transform;
                _lodingInSceneObj.transform.localScale = Vector3.one;
                _lodingInSceneObj.FadeIn(notBlack, notCollider, LOADINGINSCENE_ALPHA, LOADINGINSCENE_PANELFADEINDUR);
            }
            else if (!_lodingInSceneObj.isActiveAndEnabled || _lodingInSceneObj.IsFadeout)
            {
                _lodingInSceneObj.gameObject.SetActive(value: true);
                _lodingInSceneObj.FadeIn(notBlack, notCollider, LOADINGINSCENE_ALPHA, LOADINGINSCENE_PANELFADEINDUR);
            }
        }

        public void CloseInScene(bool force = true)
        {
            // A non-forced close only takes effect when no forced show is pending.
            if (!UIManager.GetInstance().isNoAvailMemory && _lodingInSceneObj != null && (force || !_loadingInSceneForce))
            {
                _lodingInSceneObj.FadeOut();
                _loadingInSceneForce = false;
            }
        }

        public LoadingInScene CreateInSceneMatching(bool notBlack = false, bool notCollider = false)
        {
            if (UIManager.GetInstance().isNoAvailMemory)
            {
                return null;
            }
            if (_lodingInSceneMatchingObj == null)
            {
                _lodingInSceneMatchingObj = UnityEngine.Object.Instantiate(UIManager.GetInstance().LoadingInSceneMatchingPrefab);
                _lodingInSceneMatchingObj.transform.parent = UIManager.GetInstance().LoadingLayerObject.transform;
                _lodingInSceneMatchingObj.transform.localScale = Vector3.one;
                _lodingInSceneMatchingObj.FadeIn(notBlack, notCollider, LOADINGINSCENE_ALPHA, 0.5f);
            }
            else if (!_lodingInSceneMatchingObj.isActiveAndEnabled || _lodingInSceneMatchingObj.IsFadeout)
            {
                _lodingInSceneMatchingObj.gameObject.SetActive(value: true);
                _lodingInSceneMatchingObj.FadeIn(notBlack, notCollider, LOADINGINSCENE_ALPHA, 0.5f);
            }
            // The matching head is shown on every call, even when the overlay was already visible
            // and no fade ran.
            isShowMatchingHead(isShow: true);
            return _lodingInSceneMatchingObj;
        }

        public LoadingInScene CloseInSceneMatching()
        {
            if (UIManager.GetInstance().isNoAvailMemory)
            {
                return null;
            }
            if (_lodingInSceneMatchingObj != null)
            {
                _lodingInSceneMatchingObj.FadeOut();
            }
            // Returns the overlay, possibly null if never created, so the caller can keep working
            // with it during the fade-out.
            return _lodingInSceneMatchingObj;
        }

        public LoadingInScene CreateInSceneBattle(bool notBlack = false, bool notCollider = false)
        {
            // Called before the memory check, so it runs even when no overlay is created;
            // CloseInSceneBattle makes the matching call with false.
            NtCustomPlugin.HideMiniSizeBtn(enable: true);
            if (UIManager.GetInstance().isNoAvailMemory)
            {
                return null;
            }
            // isOpened is set only when the overlay really opens. The asset counter reset and the
            // progress setup then run once per showing, not on every call.
            bool isOpened = false;
            if (_lodingInSceneBattleObj == null)
            {
                _lodingInSceneBattleObj = UnityEngine.Object.Instantiate(UIManager.GetInstance().LoadingInSceneBattlePrefab);
                _lodingInSceneBattleObj.transform.parent = UIManager.GetInstance().LoadingLayerObject.transform;
                _lodingInSceneBattleObj.transform.localScale = Vector3.one;
                _lodingInSceneBattleObj.FadeIn(notBlack, notCollider, LOADINGINSCENE_ALPHA, 0.5f);
                isOpened = true;
            }
            else if (!_lodingInSceneBattleObj.isActiveAndEnabled || _lodingInSceneBattleObj.IsFadeout)
            {
                _lodingInSceneBattleObj.gameObject.SetActive(value: true);
                _lodingInSceneBattleObj.FadeIn(notBlack, notCollider, LOADINGINSCENE_ALPHA, 0.5f);
                isOpened = true;
            }
            // The asset load count and progress setup run only when the overlay actually opened,
            // never for a call on an already visible one.
            if (isOpened)
            {
                Cute.Toolbox.AssetManager.ResetLoadCount();
                _lodingInSceneBattleObj.SetShowProgress(true, true);
                // The bool cast uses Unity's object conversion, which is false for both a null and
                // a destroyed object.
                if ((bool)_lodingInSceneBattleObj.ProgressObj)
                {
                    _lodingInSceneBattleObj.ProgressObj.setLoadingComment(Data.SystemText.Get("System_0001"));
                    _lodingInSceneBattleObj.ProgressObj.setMaxAssetsNum(true, 145f);
                }
            }
            return _lodingInSceneBattleObj;
        }

        public LoadingInScene CloseInSceneBattle()
        {
            NtCustomPlugin.HideMiniSizeBtn(enable: false);
            if (UIManager.GetInstance().isNoAvailMemory)
            {
                return null;
            }
            if (_lodingInSceneBattleObj != null)
            {
                _lodingInSceneBattleObj.FadeOut();
            }
            return _lodingInSceneBattleObj;
        }

        public void CreateInSceneCenter(bool notBlack = false, bool notCollider = false, bool force = true, string overrideText = null)
        {
            if (!UIManager.GetInstance().isNoAvailMemory)
            {
                // The caller's notBlack is ignored; this overlay always receives false.
                notBlack = false;
                if (_lodingInSceneCenterObj == null)
                {
                    _lodingInSceneCenterObj = UnityEngine.Object.Instantiate(UIManager.GetInstance().LoadingInSceneCenterPrefab);
                    _lodingInSceneCenterObj.transform.parent = UIManager.GetInstance().LoadingLayerObject.transform;
                    _lodingInSceneCenterObj.transform.localScale = Vector3.one;
                }
                // Accumulated only after the overlay is known to exist. Unlike the other overlays,
                // activation and FadeIn run on every call, so a visible centered overlay restarts
                // its fade and picks up the new overrideText.
                _loadingInSceneCenterForce |= force;
                _lodingInSceneCenterObj.gameObject.SetActive(value: true);
                _lodingInSceneCenterObj.FadeIn(notBlack, notCollider, LOADINGINSCENE_ALPHA, 0.5f, overrideText);
            }
        }

        public void CloseInSceneCenter(bool force = true, bool disableCollider = false)
        {
            if (!UIManager.GetInstance().isNoAvailMemory && _lodingInSceneCenterObj != null && (force || !_loadingInSceneCenterForce))
            {
                // disableCollider is passed through to the overlay's own FadeOut.
                _lodingInSceneCenterObj.FadeOut(disableCollider);
                _loadingInSceneCenterForce = false;
            }
        }

        public void CreateInSceneNetworkOffline()
        {
            if (!UIManager.GetInstance().isNoAvailMemory)
            {
                if (_loadingInNetworkOffline == null)
                {
                    _loadingInNetworkOffline = UnityEngine.Object.Instantiate(UIManager.GetInstance().LoadingForNetworkOfflinePrefab);
                    _loadingInNetworkOffline.transform.parent = UIManager.GetInstance().LoadingLayerObject.transform;
                    _loadingInNetworkOffline.transform.localScale = Vector3.one;
                }
                _loadingInNetworkOffline.gameObject.SetActive(value: true);
                // Fixed arguments: notBlack false, notCollider true, and 0.5 for both alpha and
                // duration, unlike the full alpha the other overlays use.
                _loadingInNetworkOffline.FadeIn(false, true, 0.5f, 0.5f);
            }
        }

        /// <summary>
        /// Fades out the overlay made by CreateInSceneNetworkOffline, if it exists.
        /// </summary>
        public void CloseInSceneNotNetwork()
        {
            if (!UIManager.GetInstance().isNoAvailMemory && _loadingInNetworkOffline != null)
            {
                _loadingInNetworkOffline.FadeOut();
            }
        }

        /// <summary>
        /// Has no memory check. The panel is created once, and later calls do nothing while it
        /// exists.
        /// </summary>
        public void CreateBackgroundDownloadInfo()
        {
            if (!(_bgDownloadInfo != null))
            {
                // Loaded without a type filter and cast to GameObject afterwards.
                _bgDownloadInfo = (UnityEngine.Object.Instantiate(Resources.Load("UI/layoutParts/BgDownloadInfo")) as GameObject);
                _bgDownloadInfo.transform.parent = UIManager.GetInstance().LoadingLayerObject.transform;
                _bgDownloadInfo.transform.localPosition = Vector3.zero;
                _bgDownloadInfo.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// The only loading object destroyed here. Clearing the field lets
        /// CreateBackgroundDownloadInfo build a fresh one.
        /// </summary>
        public void DestroyBackgroundDownloadInfo()
        {
            if (_bgDownloadInfo != null)
            {
                UnityEngine.Object.Destroy(_bgDownloadInfo);
                _bgDownloadInfo = null;
            }
        }

        /// <summary>
        /// Tweens from the previous percent to the new one over 0.25 seconds on UIManager's
        /// GameObject, and iTween sends UpdateHandler to it on each update. Example: after a call
        /// with 40, a call with 70 tweens 40 to 70. The field is updated at once, so a following
        /// call with 90 tweens 70 to 90 even if the previous tween has not finished.
        /// </summary>
        public void UpdateLoadingNum(int percent)
        {
            int loadingCnt = _loadingCnt;
            _loadingCnt = percent;
            iTween.ValueTo(UIManager.GetInstance().gameObject, iTween.Hash("from", loadingCnt, "to", _loadingCnt, "time", 0.25f, "onupdate", "UpdateHandler"));
        }

        /// <summary>
        /// Does nothing until CreateInSceneMatching has created the matching overlay.
        /// </summary>
        public void setMatcingCharaIdNt(int charaId)
        {
            if (_lodingInSceneMatchingObj != null)
            {
                _lodingInSceneMatchingObj.setHeadTexture(charaId);
            }
        }

        /// <summary>
        /// Also called by CreateInSceneMatching with true. It has no effect before the matching
        /// overlay exists.
        /// </summary>
        public void isShowMatchingHead(bool isShow)
        {
            if (_lodingInSceneMatchingObj != null)
            {
                _lodingInSceneMatchingObj.isShowMatchingHead(isShow);
            }
        }
    }
}
