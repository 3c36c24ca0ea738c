/*
 * Extends the spring panel so a callback runs after every step toward the target. Begin reuses or
 * adds the component, clears onFinished, stores the callback and enables it.
 */
using System;
using UnityEngine;
using Cute;

namespace Wizard
{
	public class SpringPanelWithUpdate : SpringPanel
	{
		public System.Action onUpdate;

		public static SpringPanelWithUpdate Begin(GameObject go, Vector3 pos, float strength, System.Action onUpdate)
		{
			SpringPanelWithUpdate sp = go.GetComponent<SpringPanelWithUpdate>();
			if (sp == null) sp = go.AddComponent<SpringPanelWithUpdate>();
			sp.target = pos;
			sp.strength = strength;
			sp.onFinished = null;
			sp.onUpdate = onUpdate;
			sp.enabled = true;
			return sp;
		}

		protected override void AdvanceTowardsPosition()
		{
			base.AdvanceTowardsPosition();

			onUpdate.Call();
		}
	}
}
