/*
 * Shows the shared think-message object: a load step for the prefab, then a step that puts it on
 * the FrontUI layer, activates it and positions it. One constructor places it once at a fixed
 * point. The other attaches UpdatePositionWithFunc with the given function and also sets the first
 * position right away.
 */
using System;
using UnityEngine;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
	public class ThinkIconShowVfx : SequentialVfxPlayer
	{
		/// <summary>
		/// Shared with ThinkIconHideVfx so both address the same object.
		/// </summary>
		public const string MESAGE_PREFAB_PATH = "UI/Battle/ThinkMessage";

		public ThinkIconShowVfx(Vector3 position, IBattleResourceMgr resourceMgr)
		{
			this.Register(resourceMgr.LoadShardObject(MESAGE_PREFAB_PATH, false));

			this.Register(InstantVfx.Create(() =>
			{
				CreateMessageObject(resourceMgr).transform.position = position;
			}));
		}

		public ThinkIconShowVfx(Func<Vector3> getPosition, IBattleResourceMgr resourceMgr)
		{
			this.Register(resourceMgr.LoadShardObject(MESAGE_PREFAB_PATH, false));

			this.Register(InstantVfx.Create(() =>
			{
				GameObject msgObj = CreateMessageObject(resourceMgr);
				msgObj.gameObject.AddMissingComponent<UpdatePositionWithFunc>().GetPosition = getPosition;
				msgObj.transform.position = getPosition();

			}));
		}

		private GameObject CreateMessageObject(IBattleResourceMgr resourceMgr)
		{
			var msgObj = resourceMgr.GetSharedObject(MESAGE_PREFAB_PATH);
			msgObj.layer = LayerMask.NameToLayer("FrontUI");
			msgObj.SetActive(true);
			return msgObj;
		}
	}
}
