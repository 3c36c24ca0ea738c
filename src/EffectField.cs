/*
 * At start, each renderer on this object or its children gets the shader named with a "(BG)"
 * suffix when one exists, or else its own shader looked up again by name.
 */
using UnityEngine;
using Cute;


public class EffectField : MonoBehaviour
{
    void Start()
    {
        ChangeShader();
    }

    //シェーダを変える
    //Unlitだと、ライティングが効かないので。
    void ChangeShader()
    {
        Renderer[] renders = gameObject.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renders.Length; i++)
        {
            // Reading Renderer.material gives each renderer its own material instance, so the swap
            // does not change shared materials.
            if (Shader.Find(renders[i].material.shader.name + "(BG)") != null)
            {
                renders[i].material.shader = Shader.Find(renders[i].material.shader.name + "(BG)");
            }
            else
            {
                renders[i].material.shader = Shader.Find(renders[i].material.shader.name);
            }
        }
    }

}
