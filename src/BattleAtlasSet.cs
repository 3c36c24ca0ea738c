/*
 * A UIBase subclass that starts the inherited assetSetting coroutine after asset bundles finish.
 */
using UnityEngine;

public class BattleAtlasSet : UIBase
{
	public override void onFirstStart()
	{
		base.onFirstStart();
	}
	public override void assetBundleEnd()
	{
		base.assetBundleEnd();
		StartCoroutine(assetSetting());
	}
}
