using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The owner may attack the opposing leader only while one of these tags holds.
	/// </summary>
	public class AttackableClassTagCollection : TagCollection
	{
		public AttackableClassTagCollection() { }

		private AttackableClassTagCollection(AttackableClassTagCollection param) : base(param) { }

		public override TagCollection Clone()
		{
			return new AttackableClassTagCollection(this);
		}

		public void ChangeAttackableClassStatus(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn)
		{
			if (!HasTag)
			{
				return;
			}
			bool isAttackable = false;
			for (int i = 0; i < TagList.Count; i++)
			{
				if (TagList[i].CheckCondition(tagOwner, playPtn, field, null))
				{
					isAttackable = true;
					break;
				}
			}
			tagOwner.SetCantAttackClass(!isAttackable);
		}
	}
}
