/*
 * Holds one selectable skin card read from a JSON object's card_id, leader_skin_id and
 * has_leader_skin fields, tagged with the class it is listed under.
 */
using LitJson;

namespace Wizard
{
	public class SelectSkinCardInfo
	{
		public int CardId { get; private set; }

		public CardBasePrm.ClanType Class { get; private set; }

		public int SkinId { get; private set; }

		public bool HasSkin { get; private set; } = false;

		public SelectSkinCardInfo(JsonData data, CardBasePrm.ClanType classType)
		{
			this.CardId = data["card_id"].ToInt();
			this.Class = classType;
			this.SkinId = data["leader_skin_id"].ToInt();
			this.HasSkin = data["has_leader_skin"].ToBoolean();
		}
	}
}
