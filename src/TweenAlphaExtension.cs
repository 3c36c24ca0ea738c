/*
 * Sets from and to so the tween raises or lowers alpha as asked, swapping them when the direction
 * is not Forward, then restarts and plays forward.
 */
using UnityEngine;

public static class TweenAlphaExtension
{
	//行ったり戻ったり出来るやつ
	public static void PlayPingPong (this TweenAlpha tweenAlpha, bool isIncreaseAlpha)
	{
		float fromAlpha = tweenAlpha.from;
		float toAlpha = tweenAlpha.to;

		// For example from 1, to 0 with isIncreaseAlpha true becomes 0 to 1.
		if (isIncreaseAlpha && fromAlpha > toAlpha || !isIncreaseAlpha && fromAlpha < toAlpha) {
			var temp = fromAlpha;
			fromAlpha = toAlpha;
			toAlpha = temp;
		}

		bool isForward = tweenAlpha.direction == AnimationOrTween.Direction.Forward;

		tweenAlpha.from = isForward ? fromAlpha : toAlpha;
		tweenAlpha.to = isForward ? toAlpha : fromAlpha;

		tweenAlpha.ResetToBeginning ();
		tweenAlpha.PlayForward ();
	}
}
