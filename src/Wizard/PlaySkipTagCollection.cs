using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Tags that hold a card back: PlaySkip (play after the attacks) and PlaySkipWithEvo (play after
	/// an evolution).
	/// </summary>
	public class PlaySkipTagCollection : TagCollection
	{
		private readonly AIPlayTagType[] _managedTagTypes = new[] { AIPlayTagType.PlaySkip, AIPlayTagType.PlaySkipWithEvo };

		protected override AIPlayTagType[] MANAGED_TAG_TYPES => _managedTagTypes;

		public PlaySkipTagCollection() { }

		private PlaySkipTagCollection(PlaySkipTagCollection param) : base(param) { }

		public override TagCollection Clone()
		{
			return new PlaySkipTagCollection(this);
		}

		/// <summary>
		/// The hold-back of the card when one of its tags holds; null otherwise.
		/// </summary>
		public AIPlaySkipInfo RegisterPlaySkipInfo(AIVirtualCard tagOwner, List<int> playPtn)
		{
			AIVirtualField field = tagOwner.SelfField;
			bool isSkipped = false;
			List<AIPlaySkipWithEvo> evoConditions = null;
			for (int i = 0; i < TagList.Count; i++)
			{
				AIPlayTag tag = TagList[i];
				if (!tag.CheckCondition(tagOwner, playPtn, field, null))
				{
					continue;
				}
				isSkipped = true;
				var withEvo = tag.ArgumentExpressions as AIPlaySkipWithEvo;
				if (withEvo != null)
				{
					evoConditions = AIParamQuery.AddElementToList(withEvo, evoConditions, false);
				}
			}
			return isSkipped ? new AIPlaySkipInfo(tagOwner, playPtn, evoConditions) : null;
		}
	}
}
