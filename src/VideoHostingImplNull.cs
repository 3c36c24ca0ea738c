using UnityEngine;

/// <summary>
/// 空動画ホスティング-> この手の機能を持った場合にMonoBehaviourにアタッチできるスクリプトを示す識別用アタッチャー
/// </summary>
public class VideoHostingImplNull : VideoHostingImplBase 
{
	
}
