using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The tags of one card that one kind of behaviour reads. Subclasses add the behaviour; a card
	/// keeps one collection per kind in its tag container.
	/// </summary>
	public class TagCollection
	{
		private readonly List<AIPlayTag> _tagList = new List<AIPlayTag>();

		public List<AIPlayTag> TagList
		{
			get { return _tagList; }
		}

		public bool HasTag
		{
			get { return _tagList.Count > 0; }
		}

		/// <summary>
		/// The tag types the collection reads, when it reads more than one.
		/// </summary>
		protected virtual AIPlayTagType[] MANAGED_TAG_TYPES
		{
			get { return null; }
		}

		public TagCollection()
		{
		}

		public TagCollection(TagCollection tagCollection)
		{
			if (tagCollection != null)
			{
				_tagList.AddRange(tagCollection._tagList);
			}
		}

		public virtual TagCollection Clone()
		{
			return new TagCollection(this);
		}

		public bool HasTagOfType(AIPlayTagType type)
		{
			for (int i = 0; i < _tagList.Count; i++)
			{
				if (_tagList[i].Type == type)
				{
					return true;
				}
			}
			return false;
		}

		public virtual void AddTag(AIPlayTag tag)
		{
			_tagList.Add(tag);
		}

		/// <summary>
		/// What a tag does the moment it is added to a card on the field; most tags do nothing then.
		/// </summary>
		public virtual void ExecuteWhenAddTag(AIVirtualCard card, AIVirtualField field, AIPlayTag tag)
		{
		}

		/// <summary>
		/// Removes the tag; true when it was held.
		/// </summary>
		public virtual bool RemoveTag(AIPlayTag tag)
		{
			return _tagList.Remove(tag);
		}

		public virtual void Clear()
		{
			_tagList.Clear();
		}

		/// <summary>
		/// The indexes of the tags whose condition holds for the owner.
		/// </summary>
		public List<int> GetConditionPassedIndexList(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, AISituationInfo situation)
		{
			List<int> passed = null;
			for (int i = 0; i < _tagList.Count; i++)
			{
				if (_tagList[i].CheckCondition(tagOwner, playPtn, field, situation))
				{
					passed = AIParamQuery.AddElementToList(i, passed, false);
				}
			}
			return passed;
		}

		/// <summary>
		/// Runs the arguments of every tag whose condition holds.
		/// </summary>
		public void ExecuteAll(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, AISituationInfo situation)
		{
			for (int i = 0; i < _tagList.Count; i++)
			{
				if (_tagList[i].CheckCondition(tagOwner, playPtn, field, situation))
				{
					_tagList[i].ArgumentExpressions.Execute(tagOwner, field, playPtn, situation);
				}
			}
		}

		/// <summary>
		/// The sum of the first argument of every tag whose condition holds.
		/// </summary>
		public float SumArguments(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, AISituationInfo situation)
		{
			float sum = 0f;
			for (int i = 0; i < _tagList.Count; i++)
			{
				if (_tagList[i].CheckCondition(tagOwner, playPtn, field, situation))
				{
					sum += _tagList[i].EvalArg(tagOwner, playPtn, field, situation, 0);
				}
			}
			return sum;
		}
	}
}
