/*
 * Runs two things each frame: a lightmap blend and a reaction to the shader quality level. When
 * bUseLightmap is set, FixedUpdate holds the blend value for 240 steps, then sweeps it by 0.01 per
 * step to the other end of 0..1. Update pushes each change into the renderers under goLightmapTop.
 * Update also compares its cached level with the one on the _ShaderLevelMgr object. On a
 * difference, or when bUpdateSetMaterials is set, it re-runs Start here and on the linked
 * SetShaderGlobalColorBG.
 */
using UnityEngine;

public class SetMaterialShaderManager : MonoBehaviour {
    [System.Serializable]
    public struct SSetMaterial
    {
        public bool bEnable;
        public string strFindObject;
        public Material[] matSetLowMaterials;
        public Material[] matSetMiddleMaterials;
        public Material[] matSetHighMaterials;
    };

    public SetShaderGlobalColorBG sSetShaderGlobalColorBG;

    private ShaderLevelMgr.EShaderLevel sEShaderLevel = ShaderLevelMgr.EShaderLevel.None;
    private ShaderLevelMgr sShaderLevelManager;

    public bool bUseLightmap;
    public GameObject goLightmapTop;
    [Range(0, 1)]
    public float fChangeLightmap;
    public float fChangeLightmapAdd = 0.01f;
    private float fChangeLightmapB;
    private int iChangeLightmap;
    public Color colChangeLightmapColorSource = Color.white;
    public Color colChangeLightmapColorDest = Color.white;

    public bool bUpdateSetMaterials = false;
    public SSetMaterial[] sSSetMaterials;

    public void Start() {
        sShaderLevelManager = GameObject.Find("_ShaderLevelMgr").GetComponent<ShaderLevelMgr>();
    }

    public void FixedUpdate()
    {
        if (bUseLightmap)
        {
            iChangeLightmap++;
            // For example, starting from 0 the value climbs 0.01 per step for about 100 steps
            // until it reaches 1. The counter then resets to 0 and the next 240-step pause begins.
            if(iChangeLightmap > 240)
            {
                if (fChangeLightmap <= 0)
                {
                    fChangeLightmapAdd = 0.01f;
                }
                if (fChangeLightmap >= 1)
                {
                    fChangeLightmapAdd = -0.01f;
                }
                fChangeLightmap += fChangeLightmapAdd;

                if (fChangeLightmap <= 0 || fChangeLightmap >= 1)
                {
                    iChangeLightmap = 0;
                }
            }
        }
    }

    #region Update
    public void Update()
    {
        if (bUseLightmap && fChangeLightmapB != fChangeLightmap)
        {
            fChangeLightmapB = fChangeLightmap;
            foreach (Renderer rRenderer in goLightmapTop.GetComponentsInChildren<Renderer>())
            {
                // Renderer.material gives each renderer its own material instance, so the blend is
                // set per renderer and not on a shared asset.
                rRenderer.material.SetFloat("_ChangeLightMap", fChangeLightmap);
                rRenderer.material.SetColor("_ChangeLightMapColor", Color.Lerp(colChangeLightmapColorSource, colChangeLightmapColorDest, fChangeLightmap));
            }
        }

        if (sShaderLevelManager != null)
        {
            if (sEShaderLevel != sShaderLevelManager.ShaderLevel)
            {
                bUpdateSetMaterials = true;
            }
        }

        if (bUpdateSetMaterials)
        {
            bUpdateSetMaterials = false;
            // The manager is read here without a null check, so it must have been found in Start.
            sEShaderLevel = sShaderLevelManager.ShaderLevel;
            Start();
            sSetShaderGlobalColorBG.Start();
        }
    }
    #endregion
}
