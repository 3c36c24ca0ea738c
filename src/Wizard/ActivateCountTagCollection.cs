namespace Wizard
{
	/// <summary>
	/// Tags counting how often a skill of the card may still fire. Each tag has a hash, so the
	/// counts kept for it can be found again after the card is copied.
	/// </summary>
	public class ActivateCountTagCollection : TagCollection
	{
		private readonly AIPlayTagType[] _managedTagTypes = new[]
		{
			AIPlayTagType.PlayActivateCount, AIPlayTagType.AttackActivateCount, AIPlayTagType.ClashActivateCount,
			AIPlayTagType.BreakActivateCount, AIPlayTagType.BanishActivateCount, AIPlayTagType.SurvivedActivateCount,
			AIPlayTagType.BuffActivateCounnt, AIPlayTagType.TurnEndActivateCount, AIPlayTagType.HealActivateCount,
		};

		protected override AIPlayTagType[] MANAGED_TAG_TYPES => _managedTagTypes;

		public ActivateCountTagCollection() { }

		private ActivateCountTagCollection(ActivateCountTagCollection param) : base(param) { }

		public override TagCollection Clone()
		{
			return new ActivateCountTagCollection(this);
		}

		/// <summary>
		/// A hash of the tag at the index: its type, its words and its place in the list.
		/// </summary>
		public ulong GetTagHash(int index)
		{
			AIPlayTag tag = TagList[index];
			ulong hash = 14695981039346656037UL;
			string text = tag.Type.ToString() + "|" + tag.Condition.Text + "|" + tag.ArgumentExpressions.Text;
			for (int i = 0; i < text.Length; i++)
			{
				hash ^= text[i];
				hash *= 1099511628211UL;
			}
			return hash + (ulong)index * 7919UL;
		}

		public bool IsRegistedTagHash(ulong hash)
		{
			for (int i = 0; i < TagList.Count; i++)
			{
				if (GetTagHash(i) == hash)
				{
					return true;
				}
			}
			return false;
		}
	}
}
