using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// While a tag holds, the owner's side counts as in berserk whatever its leader's life.
	/// </summary>
	public class ForceBerserkTagCollection : TagCollection
	{
		public ForceBerserkTagCollection() { }

		private ForceBerserkTagCollection(ForceBerserkTagCollection param) : base(param) { }

		public override TagCollection Clone()
		{
			return new ForceBerserkTagCollection(this);
		}

		public bool IsForceBerserk(AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation)
		{
			AIVirtualField field = tagOwner.SelfField;
			for (int i = 0; i < TagList.Count; i++)
			{
				if (TagList[i].CheckCondition(tagOwner, playPtn, field, situation))
				{
					return true;
				}
			}
			return false;
		}
	}
}
