/*
 * Wraps one scenario GameObject and applies position, rotation, scale and fades to it. The last
 * applied values are cached, so repeated calls with unchanged values skip the transform write.
 * Position and base scale are derived from the UIManager root's current scale, and fade-outs go
 * through iTween.
 */
using UnityEngine;

namespace Wizard.ScenarioData
{
    public class _3dObjectData
    {
        readonly ScenarioUI _scenarioUI;
        readonly GameObject _gameObj;
        float _fadeoutTime;
        float _posX;
        float _posY;
        float _posZ;
        float _rotateX;
        float _rotateY;
        float _rotateZ;
        /// <summary>
        /// Starts at 1 to match the base local scale the constructor sets, since SetScale works
        /// relative to it.
        /// </summary>
        float _scale = 1f;
        /// <summary>
        /// Set when a fade-out starts, so the next activation restores full alpha.
        /// </summary>
        bool _isDidFadeout;
        public _3dObjectData(ScenarioUI scenarioUI, string id, GameObject gameObj, float fadeoutTime)
        {
            _scenarioUI = scenarioUI;
            _gameObj = gameObj;
            _fadeoutTime = fadeoutTime;
            Vector3 scale = UIManager.GetInstance().UIManagerRoot.transform.localScale;
            // The base local scale is the reciprocal of the UI root's scale; for example, a root
            // scale of 0.5 gives 2.
            _gameObj.transform.localScale = new Vector3(1f/scale.x, 1f/scale.y, 1f/scale.z);

            _gameObj.SetActive(false);           
            // Forced because the cached fields already hold 0, which would otherwise skip writing
            // the transform.
            SetPos(0f, 0f, 0f, true);
        }

        public void SetActive(bool active)
        {
            if (active)
            {
                _gameObj.SetActive(true);
                if (_isDidFadeout)
                {
                    // An earlier fade-out left alpha at 0, so alpha is reset to 1 instantly.
                    iTween.FadeTo(_gameObj, 1f, 0f);
                    _isDidFadeout = false;
                }
            }
            else
            {
                
                if (_fadeoutTime > 0f)
                {
                   
                    if(_gameObj.GetComponent<TweenColor>()==null){
                        _gameObj.AddComponent<TweenColor>();
                    }
                    // The object stays active while alpha fades over _fadeoutTime; iTween then
                    // calls OnEndFadeoutPrefab on the scenario UI root, passing this object.
                    iTween.FadeTo(_gameObj, iTween.Hash("alpha", 0f, "time", _fadeoutTime, "oncomplete", "OnEndFadeoutPrefab", "oncompleteparams", _gameObj, "oncompletetarget", _scenarioUI.GetRootObj()));
                    _isDidFadeout = true;
                } else
                {
					_gameObj.SetActive(false);
				}
            }
        }

        public void SetVisibility(bool isOn){
            if (_gameObj.GetComponent<TweenColor>() == null)
            {
                _gameObj.AddComponent<TweenColor>();
            }
            // Sets alpha instantly, without touching the active state or _isDidFadeout.
            iTween.FadeTo(_gameObj, isOn ? 1F : 0F, 0f);
        }

        /// <summary>
        /// A null axis keeps its cached value; other axes are written when they differ or isForce
        /// is set. The world position is the cached value times the root scale, so x 200 at root
        /// scale 0.005 gives 1.
        /// </summary>
        public void SetPos(float? x, float? y, float? z, bool isForce = false)
        {
            bool change = false;
            if ((isForce || _posX != x) && x != null)
            {
                _posX = (float)x;
                change = true;
            }
            if ((isForce || _posY != y) && y != null)
            {
                _posY = (float)y;
                change = true;
            }
            if ((isForce || _posZ != z) && z != null)
            {
                _posZ = (float)z;
                change = true;
            }                       

            if (change)
            {
                Vector3 scale = UIManager.GetInstance().UIManagerRoot.transform.localScale;
                _gameObj.transform.position = new Vector3(_posX*scale.x, _posY*scale.y, _posZ*scale.z);
            }
        }

        /// <summary>
        /// Uses the same null and change rules as SetPos, with Euler angles applied as local
        /// rotation and no root scaling.
        /// </summary>
        public void SetRotate(float? x, float? y, float? z, bool isForce = false)
        {
            bool change = false;
            if ((isForce || _rotateX != x) && x != null)
            {
                _rotateX = (float)x;
                change = true;
            }
            if ((isForce || _rotateY != y) && y != null)
            {
                _rotateY = (float)y;
                change = true;
            }
            if ((isForce || _rotateZ != z) && z != null)
            {
                _rotateZ = (float)z;
                change = true;
            }

            if (change)
            {
                _gameObj.transform.localRotation = Quaternion.Euler(new Vector3(_rotateX, _rotateY, _rotateZ));
            }
        }

        /// <summary>
        /// Scales relative to the current factor, so going from 2 to 3 multiplies local scale by
        /// 1.5. From 0 that ratio would divide by zero, so the scale is rebuilt from the root scale
        /// instead.
        /// </summary>
        public void SetScale(float scale)
        {
            if (_scale == scale) return;
            if (_scale == 0f)
            {
                Vector3 rootScale = UIManager.GetInstance().UIManagerRoot.transform.localScale;
                _gameObj.transform.localScale = new Vector3(scale/rootScale.x, scale/rootScale.y, scale/rootScale.z);
            }
            else
            {
                _gameObj.transform.localScale *= scale/_scale;
            }
            _scale = scale;
        }
    }
}
