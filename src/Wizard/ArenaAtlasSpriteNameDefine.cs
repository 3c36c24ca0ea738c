/*
 * Treasure box sprite name format; {0:D2} pads, so 3 gives box_2pick_03_close.
 */
namespace Wizard
{
	public static class ArenaAtlasSpriteNameDefine
	{		
		public const string TREASURE_BOX_FORMAT = "box_2pick_{0:D2}_close";
	}
}
