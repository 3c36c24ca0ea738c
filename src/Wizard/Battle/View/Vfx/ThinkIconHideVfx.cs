/*
 * Loads the shared think-message object at the path ThinkIconShowVfx uses, then deactivates it
 * once the load step is done.
 */
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
	public class ThinkIconHideVfx : SequentialVfxPlayer
	{
		public ThinkIconHideVfx(IBattleResourceMgr resourceMgr)
		{
			this.Register(resourceMgr.LoadShardObject(ThinkIconShowVfx.MESAGE_PREFAB_PATH, false));

			this.Register(InstantVfx.Create(() =>
			{
				resourceMgr.GetSharedObject(ThinkIconShowVfx.MESAGE_PREFAB_PATH).SetActive(false);
			}));
		}
	}
}
