/*
 * Holds a virtual card's necromance-related AI play tags for battle simulation. Execute applies
 * the effects of NecromanceAttachTag tags whose conditions hold. GetNecromanceCount answers how
 * many cemetery cards a Necromance tag spends at a given timing.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// What the owner does when its side necromances.
	/// </summary>
	public class WhenNecromanceTagCollection : TagCollection
	{
		private readonly AIPlayTagType[] _managedTagTypes = new[] { AIPlayTagType.NecromanceAttachTag, AIPlayTagType.Necromance };

		protected override AIPlayTagType[] MANAGED_TAG_TYPES => _managedTagTypes;

		public WhenNecromanceTagCollection() { }

		private WhenNecromanceTagCollection(WhenNecromanceTagCollection param) : base(param) { }

		public override TagCollection Clone()
		{
			return new WhenNecromanceTagCollection(this);
		}

		public void Execute(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn)
		{
			// A dead owner applies no effects.
			if (tagOwner.IsDead)
			{
				return;
			}
			for (int i = 0; i < TagList.Count; i++)
			{
				AIPlayTag tag = TagList[i];
				// Necromance tags are skipped here; only GetNecromanceCount reads them.
				if (tag.Type == AIPlayTagType.NecromanceAttachTag && tag.CheckCondition(tagOwner, playPtn, field, null))
				{
					tag.ArgumentExpressions.Execute(tagOwner, field, playPtn, null);
				}
			}
		}

		/// <summary>
		/// How many cemetery cards the owner spends at the timing; -1 when it spends none.
		/// </summary>
		public int GetNecromanceCount(AIVirtualCard tagOwner, List<int> playPtn, AIScriptTokenArgType timing)
		{
			AIVirtualField field = tagOwner.SelfField;
			for (int i = 0; i < TagList.Count; i++)
			{
				AIPlayTag tag = TagList[i];
				if (tag.Type != AIPlayTagType.Necromance || !tag.CheckCondition(tagOwner, playPtn, field, null))
				{
					continue;
				}
				// Argument 0 is compared with the timing and argument 1 is the count. The first
				// tag whose condition and timing both match wins: matching tags with counts 2 then
				// 4 give 2.
				if ((int)tag.EvalArg(tagOwner, playPtn, field, null, 0) == (int)timing)
				{
					return (int)tag.EvalArg(tagOwner, playPtn, field, null, 1);
				}
			}
			return -1;
		}
	}
}
