/*
 * Feeds six global shader values that wobble three light directions over time. Awake reads a
 * direction angle, speed and amplitude for each of three layers from the assigned material. Start
 * turns each angle into a unit vector of its sine and cosine. Update then scales each vector by a
 * cosine at its layer's speed and by its amplitude. Layers 1 to 3 go out in order as x and y
 * pairs, _LightMulti_Factor1 to Factor6.
 */
using UnityEngine;

public class SetShaderGlobalVariablesForLightMulti : MonoBehaviour {
    [SerializeField] private Material MaterialLightMulti;

    private Vector2 m_Direction1;
    private Vector2 m_Direction2;
    private Vector2 m_Direction3;

    private float m_ShaderProperty_Direction1;
    private float m_ShaderProperty_Direction2;
    private float m_ShaderProperty_Direction3;
    private float m_ShaderProperty_Speed1;
    private float m_ShaderProperty_Speed2;
    private float m_ShaderProperty_Speed3;
    private float m_ShaderProperty_Amplitude1;
    private float m_ShaderProperty_Amplitude2;
    private float m_ShaderProperty_Amplitude3;

    void Awake()
    {
        // These values are read only once, so later edits to the material are not picked up by
        // this instance.
        m_ShaderProperty_Direction1 = MaterialLightMulti.GetFloat("_Direction1");
        m_ShaderProperty_Direction2 = MaterialLightMulti.GetFloat("_Direction2");
        m_ShaderProperty_Direction3 = MaterialLightMulti.GetFloat("_Direction3");
        m_ShaderProperty_Speed1 = MaterialLightMulti.GetFloat("_Speed1");
        m_ShaderProperty_Speed2 = MaterialLightMulti.GetFloat("_Speed2");
        m_ShaderProperty_Speed3 = MaterialLightMulti.GetFloat("_Speed3");
        m_ShaderProperty_Amplitude1 = MaterialLightMulti.GetFloat("_Amplitude1");
        m_ShaderProperty_Amplitude2 = MaterialLightMulti.GetFloat("_Amplitude2");
        m_ShaderProperty_Amplitude3 = MaterialLightMulti.GetFloat("_Amplitude3");
    }

    void Start ()
    {
        // Mathf.Sin and Mathf.Cos work in radians. For example, an angle of 0 gives (0, 1),
        // pointing along y.
        m_Direction1 = new Vector2(Mathf.Sin(m_ShaderProperty_Direction1), Mathf.Cos(m_ShaderProperty_Direction1));
        m_Direction2 = new Vector2(Mathf.Sin(m_ShaderProperty_Direction2), Mathf.Cos(m_ShaderProperty_Direction2));
        m_Direction3 = new Vector2(Mathf.Sin(m_ShaderProperty_Direction3), Mathf.Cos(m_ShaderProperty_Direction3));
    }
	
	void Update ()
    {
        // This is a small jitter shared by all six values: a slow sine at 0.5 times a fast sine at
        // 5. Because the product is at most 1 in size, the jitter never exceeds 0.001.
        float ranged = Mathf.Sin(Time.timeSinceLevelLoad * 0.5f) * Mathf.Sin(Time.timeSinceLevelLoad * 5)* 0.001f;

        float factor1 = Mathf.Cos(Time.timeSinceLevelLoad * m_ShaderProperty_Speed1);
        float factor2 = Mathf.Cos(Time.timeSinceLevelLoad * m_ShaderProperty_Speed2);
        float factor3 = Mathf.Cos(Time.timeSinceLevelLoad * m_ShaderProperty_Speed3);

        // Each value is direction component × cos(time × speed) × amplitude + jitter. For example,
        // direction (0, 1) with amplitude 0.2 at time 0 gives x = 0 and y = 0.2.
        float factor1_x = m_Direction1.x * factor1 * m_ShaderProperty_Amplitude1 + ranged;
        float factor1_y = m_Direction1.y * factor1 * m_ShaderProperty_Amplitude1 + ranged;

        float factor2_x = m_Direction2.x * factor2 * m_ShaderProperty_Amplitude2 + ranged;
        float factor2_y = m_Direction2.y * factor2 * m_ShaderProperty_Amplitude2 + ranged;

        float factor3_x = m_Direction3.x * factor3 * m_ShaderProperty_Amplitude3 + ranged;
        float factor3_y = m_Direction3.y * factor3 * m_ShaderProperty_Amplitude3 + ranged;

        Shader.SetGlobalFloat("_LightMulti_Factor1", factor1_x);
        Shader.SetGlobalFloat("_LightMulti_Factor2", factor1_y);
        Shader.SetGlobalFloat("_LightMulti_Factor3", factor2_x);
        Shader.SetGlobalFloat("_LightMulti_Factor4", factor2_y);
        Shader.SetGlobalFloat("_LightMulti_Factor5", factor3_x);
        Shader.SetGlobalFloat("_LightMulti_Factor6", factor3_y);
    }
}
