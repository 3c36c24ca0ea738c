/*
 * Holds one jump-item row read in fixed column order: integer id, text id string, integer JumpId,
 * then url.
 */
namespace Wizard
{
	public class NtBattleFailJumpItemMaster
	{
		public int id;

		public string text_id = "";

		public int JumpId;

		public string url = "";

		public NtBattleFailJumpItemMaster(string[] columns)
		{
			int index = 0;
			id = int.Parse(columns[index++]);
			text_id = columns[index++];
			JumpId = int.Parse(columns[index++]);
			url = columns[index++];
		}
	}
}
