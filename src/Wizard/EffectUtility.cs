/*
 * Instantiates a 2D effect prefab under an NGUI parent as an Effect2dCreateParam describes,
 * optionally recolouring its particle systems and switching them to UI particle shaders. Asset
 * names returned by the shader step are appended to the caller's UnloadAssetList, which the caller
 * keeps and owns.
 */
using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Wizard
{
    public static class EffectUtility
    {
        public static GameObject CreateEffect2D(Effect2dCreateParam param)
        {
            GameObject prefab = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(param.EffectName, ResourcesManager.AssetLoadPathType.Effect2D, true), true, false) as GameObject;
            GameObject returnValue = NGUITools.AddChild(param.Parent, prefab);
            // Divides by the UI root's x scale, so a root scale of 0.5 doubles the effect's local
            // scale.
            returnValue.transform.localScale /= UIManager.GetInstance().UIManagerRoot.transform.localScale.x;

            if(param.ColorCode.HasValue)
            {
                MotionUtils.ChangeParticleSystemColor(returnValue, ColorCode.Get(param.ColorCode.Value));
            }
            
            param.UnloadAssetList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(returnValue, param.MaterialSetEndCallback));
            returnValue.SetActive(param.InitActive);
            return returnValue;
        }
    }

    public class Effect2dCreateParam
    {
        public GameObject Parent { get; set; }
        public string EffectName { get; set; }
        public eColorCodeId? ColorCode { get; set; }
        public bool InitActive { get; set; }
        public System.Action MaterialSetEndCallback { get; set; }
        public List<string> UnloadAssetList { get; set; }

        /// <summary>
        /// Requires the three references CreateEffect2D passes on or appends to; ColorCode and
        /// MaterialSetEndCallback may stay null.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return Parent != null && EffectName != null && UnloadAssetList != null;
            }
        }
    }
}
