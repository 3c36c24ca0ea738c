/*
 * Holds the current shader quality level, Middle by default, and a scene-start flag set by
 * StartScene. SetMaterialShaderManager reads the level and SetTransformLight reads the flag.
 */
using UnityEngine;
using System;
using Wizard;

public class ShaderLevelMgr : MonoBehaviour
{
    [Serializable]
    public enum EShaderLevel
    {
        None = -1,
        Low,
        Middle,
        High
    };

    public ShaderLevelMgr.EShaderLevel ShaderLevel = ShaderLevelMgr.EShaderLevel.Middle;

    public bool bStartScene=false;

    public void StartScene(bool bFlag) {
        bStartScene = bFlag;
    }
}
