using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
	public static class EnumerableExtension
	{
		/// <summary>
		/// True when the sequence exists and holds at least one element.
		/// </summary>
		public static bool IsNotNullOrEmpty<T>(this IEnumerable<T> source)
		{
			return source != null && source.Any();
		}
	}
}
