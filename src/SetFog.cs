/*
 * Turns on a linear distance fog while this component is enabled, and restores default values when
 * it is disabled or destroyed. Each switch sets the fog shader keyword, Unity's RenderSettings
 * fog, and matching global shader values.
 */
using UnityEngine;

public class SetFog : MonoBehaviour {
    private static readonly Color kFogColor = Color.clear;
    private const float kFogStartDistance = 0.0f;
    private const float kFogEndDistance = 1000.0f;

    public Color fogColor = kFogColor;
    public float fogStartDistance = 0.0f;      // カメラから見てオブジェクトが保持するシェーダが影響を受けるまでの距離．
    public float fogEndDistance = 1000.0f;       // 100%影響を受けるまでの距離．

    void Awake()
    {
        // Awake clears the fog first, and OnEnable then applies this component's settings.
        fogOnOff(false);
    }

    void OnEnable()
    {
        fogOnOff(true);
    }
    void OnDisable()
    {
        fogOnOff(false);
    }
    void OnDestroy()
    {
        fogOnOff(false);
    }

    private void fogOnOff(bool on) {
        Color color;
        float startDistance;
        float endDistance;

        if (on) {
            Shader.EnableKeyword("WIZARD_FOG_ON");
            color = this.fogColor;
            startDistance = this.fogStartDistance;
            endDistance = this.fogEndDistance;
        } else {
            Shader.DisableKeyword("WIZARD_FOG_ON");
            color = kFogColor;
            startDistance = kFogStartDistance;
            endDistance = kFogEndDistance;
        }
        RenderSettings.fogMode = FogMode.Linear;
        RenderSettings.fogColor = color;
        RenderSettings.fogStartDistance = startDistance;
        RenderSettings.fogEndDistance = endDistance;
        Shader.SetGlobalColor("_ColorFog", color);
        Shader.SetGlobalFloat("_DistFogStart", startDistance);
        Shader.SetGlobalFloat("_DistFogEnd", endDistance);
        // These are precomputed linear fog factors: d * v1 + v2 is 1 at the start distance and 0
        // at the end. For example, 0 to 1000 gives v1 = -0.001 and v2 = 1. Equal start and end
        // distances make both values infinite.
        float v1 = -1.0f / (endDistance - startDistance);
        float v2 = endDistance / (endDistance - startDistance);
        Shader.SetGlobalFloat("_FogParam0", v1);
        Shader.SetGlobalFloat("_FogParam1", v2);
    }
}
