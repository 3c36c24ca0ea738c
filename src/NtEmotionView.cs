using UnityEngine;
/// <summary>
/// 表情兑换
/// </summary>
public class NtEmotionView : MonoBehaviour
{
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
