using UnityEngine;

/// <summary>
/// The UI camera's fit to the screen: the layout is made for 16:9, and on a wider screen it keeps
/// to a 16:9 band in the middle of the long side, leaving the edges clear.
/// </summary>
public class AspectCamera : MonoBehaviour
{
	private const float BASE_ASPECT = 16f / 9f;

	/// <summary>
	/// The part of the screen's long side the layout uses: 1 up to 16:9, less on a wider screen
	/// (a 2:1 screen gives 0.889).
	/// </summary>
	public static float SafeAreaRate
	{
		get
		{
			float longSide = Mathf.Max(Screen.width, Screen.height);
			float shortSide = Mathf.Max(1, Mathf.Min(Screen.width, Screen.height));
			return Mathf.Min(1f, BASE_ASPECT / (longSide / shortSide));
		}
	}
}
