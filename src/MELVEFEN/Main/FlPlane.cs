/*
 * Builds a textured quad at construction. It asks the root's mesh parameter for the mesh matching
 * the texture name and attaches it through a MeshFilter. It adds a MeshRenderer when the base
 * found none and assigns the material for the stored shader type. SetGrayscale later swaps that
 * renderer between the grayscale material and the stored shader type's material.
 */
using UnityEngine;

namespace MELVEFEN.Main
{
    /// <summary>
    /// A textured quad. Its mesh and material come from the root's mesh parameter by the texture
    /// name of its object parameter; grayscale swaps in the grayscale material of that texture.
    /// </summary>
    public class FlPlane : FlObjectBase
    {
        private string        _textureName;
        private FlShaderTypes _shaderType;
        private bool          _isGrayscale;
        private Mesh          _mesh;

        public FlPlane(FlRoot root, GameObject gameObject, FlBase parent, FlObjectParameter parameter) : base(root, gameObject, parent, parameter)
        {
            // Without these there is no mesh source. The node then stays a bare FlObjectBase with
            // a null texture name, and that also makes SetMaterial do nothing.
            if (parameter == null || root == null || root.Parameter == null || root.Parameter.MeshParameter == null)
            {
                return;
            }
            _textureName = parameter.TextureName;
            _shaderType = parameter.ShaderType;

            // メッシュ生成
            FlMeshInfoParameter meshInfo = null;
            // CreateMesh is given the root's mesh list, which FlRoot.Release destroys. On failure
            // no filter, renderer or material is added.
            if (!root.Parameter.MeshParameter.CreateMesh(_textureName, root.MeshList, ref meshInfo, ref _mesh))
            {
                FlLog.Log("Cannot find mesh " + _textureName, FlLog.ColorTypes.Yellow, "Plane", gameObject);
                return;
            }

            var meshFilter = gameObject.GetComponent<MeshFilter>() ?? gameObject.AddComponent<MeshFilter>();
            meshFilter.sharedMesh = _mesh;
            // A new renderer takes its sort from the root, matching what the base already stored
            // when it found no renderer.
            if (_renderer == null)
            {
                _renderer = gameObject.AddComponent<MeshRenderer>();
                _renderer.sortingLayerName = root.SortLayerName;
                _renderer.sortingOrder = root.SortOrder;
                _sortLayerName = root.SortLayerName;
                _sortOrder = root.SortOrder;
            }
            SetMaterial(_shaderType);
        }

        public string TextureName
        {
            get { return _textureName; }
        }

        public bool IsGrayscale
        {
            get { return _isGrayscale; }
        }

        // グレースケール切り替え
        public void SetGrayscale(bool grayscale)
        {
            _isGrayscale = grayscale;
            // Turning grayscale off returns to the shader type from the object parameter.
            SetMaterial(grayscale ? FlShaderTypes.Grayscale : _shaderType);
        }

        private void SetMaterial(FlShaderTypes shaderType)
        {
            if (_renderer == null || _textureName == null)
            {
                return;
            }
            Material material = null;
            // If no material exists for this texture and shader type, the current material stays.
            if (_root.Parameter.MeshParameter.GetMaterial(_textureName, shaderType, ref material))
            {
                _renderer.sharedMaterial = material;
            }
        }
    }
}
