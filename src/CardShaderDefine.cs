using UnityEngine;

/// <summary>
/// Card materials come with the shaders they were built with; before a material goes on a card
/// its shader is swapped for the game's own shader of the same name.
/// </summary>
public static class CardShaderDefine
{
    public static void ReplaceShader(Material material)
    {
        if (material == null || material.shader == null)
        {
            return;
        }
        var shader = Shader.Find(material.shader.name);
        if (shader != null)
        {
            material.shader = shader;
        }
    }
}
