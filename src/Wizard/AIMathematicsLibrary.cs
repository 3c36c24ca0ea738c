using System.Collections.Generic;

namespace Wizard
{
	public static class AIMathematicsLibrary
	{
		/// <summary>
		/// The items whose bits are set in the pattern: bit i (from the lowest) picks item i.
		/// </summary>
		public static List<T> GetPatternList<T>(List<T> items, int pattern)
		{
			var result = new List<T>();
			for (int i = 0; i < items.Count && i < 31; i++)
			{
				if ((pattern & (1 << i)) != 0)
				{
					result.Add(items[i]);
				}
			}
			return result;
		}
	}
}
