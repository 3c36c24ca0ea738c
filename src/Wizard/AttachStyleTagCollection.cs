/*
 * Holds tags that add AI style policies. HasWhenPlayTag reports whether any tag would act on play,
 * and ExecuteAttachStyleWhenPlay adds to the field AI's StyleQuery the policy of each such tag
 * whose condition holds.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Policies a card adds to the AI's style when it is played.
	/// </summary>
	public class AttachStyleTagCollection : TagCollection
	{
		public AttachStyleTagCollection() { }

		private AttachStyleTagCollection(AttachStyleTagCollection param) : base(param) { }

		public override TagCollection Clone()
		{
			return new AttachStyleTagCollection(this);
		}

		public bool HasWhenPlayTag
		{
			get
			{
				for (int i = 0; i < TagList.Count; i++)
				{
					var style = TagList[i].ArgumentExpressions as AIAttachStyle;
					if (style != null && style.Timing == AIScriptTokenArgType.WHEN_PLAY && style.Policy != null)
					{
						return true;
					}
				}
				return false;
			}
		}

		public void ExecuteAttachStyleWhenPlay(AIVirtualCard provider, AIVirtualField field, List<int> playPtn, AISituationInfo situation)
		{
			for (int i = 0; i < TagList.Count; i++)
			{
				AIPlayTag tag = TagList[i];
				var style = tag.ArgumentExpressions as AIAttachStyle;
				if (style == null || style.Timing != AIScriptTokenArgType.WHEN_PLAY || style.Policy == null)
				{
					continue;
				}
				// Every passing tag adds its policy, so two tags add two; field.AI must be set for
				// this call.
				if (tag.CheckCondition(provider, playPtn, field, situation))
				{
					field.AI.StyleQuery.AddPolicy(style.Policy);
				}
			}
		}
	}
}
