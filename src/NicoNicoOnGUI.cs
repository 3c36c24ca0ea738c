using UnityEngine;




/// <summary>
/// ニコニコ動画(tv)埋め込み用スクリプト
/// </summary>
public class NicoNicoOnGUI : MonoBehaviour 
{
	/// <summary>
	/// Draws nothing, so attaching this has no visible effect.
	/// </summary>
	void OnGUI ()
	{
	}
}
