/*
 * Every frame, publishes a global cosine of twice the level time, both raw in -1..1 and mapped
 * into MinCos..MaxCos.
 */
using UnityEngine;

public class SetShaderGlobalVariables : MonoBehaviour {
    public float MinCos = -1.0f;
    public float MaxCos = 1.0f;

    private float CosTime2 = 0f;


    void Update () {
        CosTime2 = Mathf.Cos( Time.timeSinceLevelLoad * 2f);
        Shader.SetGlobalFloat("_CosTime2", CosTime2 );

        // For example, MinCos 0 and MaxCos 1 give range 0.5 and offset 0.5, so the mapped wave
        // spans 0 to 1.
        var range = (MaxCos - MinCos) * 0.5f;
        var offset = MinCos + range;
        Shader.SetGlobalFloat("_CosTime2Ranged", CosTime2 * range + offset);
    }
}
