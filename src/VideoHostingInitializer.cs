/*
 * A component whose Start only tests a static GameObject field shared by all instances.
 */
using UnityEngine;


/// <summary>
/// 動画配信初期化器 -> 主に動画用コンポーネントを挿して使用する
/// </summary>
public class VideoHostingInitializer : MonoBehaviour
{
	static GameObject _obj = null;

	void Start() 
	{
		if( null != _obj ){
		}
	}
}
