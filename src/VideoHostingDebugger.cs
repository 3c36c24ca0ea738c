using UnityEngine;

/// <summary>
/// 動画配信用デバッガ
/// </summary>
public class VideoHostingDebugger
{
	
}
