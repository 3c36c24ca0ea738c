/*
 * Read-only description of one tag given to receivers: the filters that pick receivers and
 * triggers, the tag, when it is removed, and how many receivers are chosen and how.
 */
using System.Collections.Generic;

namespace Wizard
{
	public class AIAttachTagReceiverInformation
	{
		public List<AIScriptTokenBase> TriggerFilters { get; private set; }

		public List<AIScriptTokenBase> ReceiverFilters { get; private set; }

		public AIPlayTag ReceiveTag { get; private set; }

		public AIScriptTokenArgType RemoveTiming { get; private set; }

		public AIScriptTokenArgType SelectType { get; private set; }

		public int SelectCount { get; private set; }

		/// <summary>
		/// Receiver filters come before trigger filters here. Omitted selection arguments mean
		/// ALL_SELECT with a count of 1.
		/// </summary>
		public AIAttachTagReceiverInformation(List<AIScriptTokenBase> receiverFilters, List<AIScriptTokenBase> triggerFilters, AIPlayTag tag, AIScriptTokenArgType removeTiming, AIScriptTokenArgType selectType = AIScriptTokenArgType.ALL_SELECT, int selectCount = 1)
		{
			ReceiverFilters = receiverFilters;
			TriggerFilters = triggerFilters;
			ReceiveTag = tag;
			RemoveTiming = removeTiming;
			SelectType = selectType;
			SelectCount = selectCount;
		}
	}
}
