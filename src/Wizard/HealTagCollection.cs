/*
 * Keeps the heal-related tags and also tracks the attach tags in a side list. AddTag, RemoveTag,
 * Clear and the copy constructor keep that side list in step with the base list.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// What the owner does when cards are healed; the attach tags among them are also kept apart.
	/// </summary>
	public class HealTagCollection : TagCollection
	{
		private readonly AIPlayTagType[] _managedTagTypes = new[]
		{
			AIPlayTagType.HealAttachTag, AIPlayTagType.HealDamage, AIPlayTagType.HealBuff, AIPlayTagType.HealToken, AIPlayTagType.HealHeal,
		};

		protected override AIPlayTagType[] MANAGED_TAG_TYPES => _managedTagTypes;

		public List<AIPlayTag> HealAttachTagList { get; private set; }

		public bool HasHealAttachTag
		{
			// The side list is created on the first attach tag and set back to null by Clear, so
			// null and empty both mean none.
			get { return HealAttachTagList != null && HealAttachTagList.Count > 0; }
		}

		public HealTagCollection() { }

		private HealTagCollection(HealTagCollection param) : base(param)
		{
			HealAttachTagList = AIPlayTagInitializingUtility.CloneTagList(param.HealAttachTagList);
		}

		public override TagCollection Clone()
		{
			return new HealTagCollection(this);
		}

		public override void AddTag(AIPlayTag tag)
		{
			base.AddTag(tag);
			if (tag.Type == AIPlayTagType.HealAttachTag)
			{
				HealAttachTagList = AIParamQuery.AddElementToList(tag, HealAttachTagList, false);
			}
		}

		public override bool RemoveTag(AIPlayTag tag)
		{
			// The tag is removed from the side list first. Removing a tag that is not in the side
			// list does nothing there.
			if (HealAttachTagList != null)
			{
				HealAttachTagList.Remove(tag);
			}
			return base.RemoveTag(tag);
		}

		public override void Clear()
		{
			base.Clear();
			HealAttachTagList = null;
		}
	}
}
