/*
 * Represents a room visitor as a Player that is never the owner, has no deck, and ignores room
 * creation and closing.
 */
using UnityEngine;

namespace Wizard.RoomMatch
{ 
	public class RoomVisitor : Player
	{
		public override bool IsOwner => false;

		public override DeckData Deck => null;

		public override void CreateRoom() { }

		public override void CloseRoom() { }
	}
}
