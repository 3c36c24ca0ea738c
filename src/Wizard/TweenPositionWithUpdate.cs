/*
 * A position tween that reports each sampled factor to a callback. Begin reuses or adds the
 * tweener through UITweener.Begin and starts it from the current position.
 */
using System;
using UnityEngine;
using Cute;

namespace Wizard
{
	public class TweenPositionWithUpdate : TweenPosition
	{
		Action<float> _onUpdate;

		/// <summary>
		/// Starts the tweening operation.
		/// </summary>

		static public TweenPosition Begin (GameObject go, float duration, Vector3 pos, System.Action<float> onUpdate)
		{
			TweenPositionWithUpdate comp = UITweener.Begin<TweenPositionWithUpdate>(go, duration);
			// The tween starts from wherever the object currently is.
			comp.from = comp.value;
			comp.to = pos;

			// A zero or negative duration jumps straight to the target and disables the tween. The
			// new callback is stored only afterwards, so it does not see this jump.
			if (duration <= 0f)
			{
				comp.Sample(1f, true);
				comp.enabled = false;
			}
			comp._onUpdate = onUpdate;
			return comp;
		}

		/// <summary>
		/// Starts the tweening operation.
		/// </summary>

		static public TweenPosition Begin (GameObject go, float duration, Vector3 pos, bool worldSpace, System.Action<float> onUpdate)
		{
			TweenPositionWithUpdate comp = UITweener.Begin<TweenPositionWithUpdate>(go, duration);
			// Set before reading value, so the start position is read in the chosen space.
			comp.worldSpace = worldSpace;
			comp.from = comp.value;
			comp.to = pos;

			if (duration <= 0f)
			{
				comp.Sample(1f, true);
				comp.enabled = false;
			}
			comp._onUpdate = onUpdate;
			return comp;
		}

		/// <summary>
		/// Tween the value.
		/// </summary>

		protected override void OnUpdate (float factor, bool isFinished) 
		{
			// Linear blend: factor 0 gives from and 1 gives to, and the callback receives the same
			// factor.
			value = from * (1f - factor) + to * factor;

			_onUpdate.Call(factor);
		}
	}
}
