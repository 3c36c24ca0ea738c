/*
 * Reassigns shaders on a list of materials once at Start, choosing the behavior by iMode. Mode 0
 * looks up each material's current shader again by name. Mode 1 does the same only for materials
 * whose main texture is named sleeve_1, and switches those named sleeve_2 to sleeve_6 to
 * Custom/Card/Unlit Diffuse. Any other mode does nothing.
 */
using UnityEngine;

public class SetResetShader : MonoBehaviour {
    public Material[] matResetMaterials;
    public int iMode=0;

    public void Start() {
        OnUpdate(true);
    }

    public void OnUpdate(bool bReset)
    {
        if (bReset) {
            bReset = false;
            //HOME:1
            //BATTLE:0

            switch (iMode) {
                case 0:
                    foreach ( var m in matResetMaterials) {
                        try {
                            // Object.ToString appends the type in parentheses, and removing it
                            // leaves the shader name for Shader.Find. Any exception for a
                            // material, such as a null entry, is swallowed and the loop continues.
                            var name = m.shader.ToString().Replace(" (UnityEngine.Shader)", "");
                            m.shader = Shader.Find(name);
                        } catch { }
                    }
                    break;
                case 1:
                    foreach (var m in matResetMaterials)
                    {
                        if (m != null)
                        {
                            // In mode 1 each non-null material needs a Texture2D in _MainTex,
                            // because the cast result is read without a check and no try surrounds
                            // this step.
                            var texName = ((m.GetTexture("_MainTex") as Texture2D).name).ToString().Replace(" (UnityEngine.Shader)", "");
                            switch (texName) {
                                case "sleeve_1":
                                    var name1 = m.shader.ToString().Replace(" (UnityEngine.Shader)", "");
                                    m.shader = Shader.Find(name1);
                                    break;

                                case "sleeve_2":
                                case "sleeve_3":
                                case "sleeve_4":
                                case "sleeve_5":
                                case "sleeve_6":
                                    m.shader = Shader.Find("Custom/Card/Unlit Diffuse");
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    break;
            }
        }
    }
}
