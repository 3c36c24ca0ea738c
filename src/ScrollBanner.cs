/*
 * Rotates through this object's child banners. Init must run first: it collects each child and its
 * TweenAlpha, fades in banner 0, then schedules AutoBannerScroll every 7 seconds. Each tick fades
 * out the current banner, advances the index (with 3 banners, index 2 wraps to 0), fades in the
 * new one and centers it through UICenterOnChild.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScrollBanner : MonoBehaviour
{
	IList<Transform> BannerList = new List<Transform> ();
	IList<TweenAlpha> AlphaList = new List<TweenAlpha> ();

	int BannerNum;
	int CurrentBannerNum;

	UICenterOnChild m_CenterOn;

	public void Init ()
	{
		m_CenterOn = GetComponent<UICenterOnChild> ();
		BannerNum = transform.childCount;
		for (var i = 0; i < BannerNum; i ++)
		{
			var child = transform.GetChild (i);
			AlphaList.Add (child.GetComponent<TweenAlpha> ());
			BannerList.Add (child);
		}

		//最初のBannerはAlphaのアニメーションを使ってフェードインするように設定
		AlphaList [CurrentBannerNum].PlayForward ();

		//7秒おきに自動スクロール
		InvokeRepeating ("AutoBannerScroll", 7.0f, 7.0f);
	}

	// お知らせの自動スクロール
	void AutoBannerScroll ()
	{
		AlphaList [CurrentBannerNum].PlayReverse ();
		if (CurrentBannerNum >= BannerNum - 1) {
			CurrentBannerNum = 0;
		} else {
			CurrentBannerNum++;
		}
		AlphaList [CurrentBannerNum].PlayForward ();

		m_CenterOn.CenterOn (BannerList [CurrentBannerNum]);
	}
}
