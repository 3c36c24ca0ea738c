namespace Wizard
{
	/// <summary>
	/// The targets of an action by group: the first target, the second target and the reverse
	/// target.
	/// </summary>
	public class AISelectedTargetInfoSet
	{
		public const int LENGTH = 3;

		private const int FIRST_INDEX = 0;
		private const int SECOND_INDEX = 1;
		private const int REVERSE_INDEX = 2;

		private readonly AISelectedTargetInfo[] _infos = new AISelectedTargetInfo[LENGTH];

		/// <summary>
		/// The slot of a select group; -1 for a group that chooses no target.
		/// </summary>
		public static int GetIndex(AIScriptTokenArgType selectGroup)
		{
			switch (selectGroup)
			{
			case AIScriptTokenArgType.TARGET_SELECT:
				return FIRST_INDEX;
			case AIScriptTokenArgType.SECOND_TARGET_SELECT:
				return SECOND_INDEX;
			case AIScriptTokenArgType.REVERSE_TARGET:
				return REVERSE_INDEX;
			default:
				return -1;
			}
		}

		public AISelectedTargetInfo Get(int index)
		{
			return (0 <= index && index < LENGTH) ? _infos[index] : null;
		}

		public AISelectedTargetInfo Get(AIScriptTokenArgType selectGroup)
		{
			return Get(GetIndex(selectGroup));
		}

		public void Set(AIScriptTokenArgType selectGroup, AISelectedTargetInfo info)
		{
			int index = GetIndex(selectGroup);
			if (index >= 0)
			{
				_infos[index] = info;
			}
		}

		public AISelectedTargetInfoSet Clone()
		{
			var clone = new AISelectedTargetInfoSet();
			for (int i = 0; i < LENGTH; i++)
			{
				clone._infos[i] = _infos[i];
			}
			return clone;
		}
	}
}
