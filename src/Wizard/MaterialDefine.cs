/*
 * Builds a new stencil mask material from the UIMask shader, setting _StencilMask to the given
 * stencil, which defaults to 1.
 */
namespace Wizard
{
    public static class MaterialDefine
    {
        public static UnityEngine.Material CreateNguiStencilMaskMaterial(int stencil = 1)
        {
            UnityEngine.Material returnValue = new UnityEngine.Material(UnityEngine.Shader.Find("/Unlit/UIMask"));
            returnValue.SetInt("_StencilMask", stencil);
            return returnValue;
        }
    }
}
