namespace Wizard
{
	/// <summary>
	/// A tag one card gave another, kept by side and index so it can be found again on another
	/// copy of the field.
	/// </summary>
	public class AIAttachedTagInformation
	{
		public AIPlayTag Tag { get; private set; }

		public AIScriptTokenArgType RemoveTiming { get; private set; }

		public bool IsOwnerAlly { get; private set; }

		public int OwnerCardIndex { get; private set; }

		public bool IsReceiverAlly { get; private set; }

		public int ReceiverCardIndex { get; private set; }

		public AIAttachedTagInformation(AIPlayTag tag, AIScriptTokenArgType removeTiming, AIVirtualCard owner, AIVirtualCard receiver)
		{
			Tag = tag;
			RemoveTiming = removeTiming;
			IsOwnerAlly = owner != null && owner.IsAlly;
			OwnerCardIndex = owner != null ? owner.CardIndex : -1;
			IsReceiverAlly = receiver.IsAlly;
			ReceiverCardIndex = receiver.CardIndex;
		}

		public bool IsReceiver(AIVirtualCard card)
		{
			return card != null && card.IsAlly == IsReceiverAlly && card.CardIndex == ReceiverCardIndex;
		}
	}
}
