/*
 * Gives the renderer a private copy of its material with _ScrollSpeed set, and reapplies the speed
 * on every re-enable.
 */
using UnityEngine;

public class Field_UVScroll : MonoBehaviour {
public float ScrollSpeed;
Renderer rend;
Material mat;

	void Start () 
	{
 		rend = gameObject.GetComponent<Renderer>();
		mat = new Material(rend.sharedMaterial);

		mat.SetFloat("_ScrollSpeed", ScrollSpeed);
		rend.material = mat;
	}

	void OnEnable()
	{
		// On first activation OnEnable runs before Start, while mat is still null; this check
		// skips that call.
		if (null != mat)
		{
			mat.SetFloat("_ScrollSpeed", ScrollSpeed);
		}
	}

}
