using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shaders listed here are loaded together with this component's object.
/// </summary>
public class ShaderCommonList : MonoBehaviour
{
	/// <summary>
	/// Shader Preload用
	/// </summary>
	public List<Shader> PreloadShaders = new List<Shader>();
}
