using System;
using System.Collections.Generic;

public static class ListExtension
{
	/// <summary>
	/// The first element with the smallest key, or the default of T when the list is empty.
	/// </summary>
	public static T FindMin<T, TKey>(this List<T> list, Func<T, TKey> key) where TKey : IComparable<TKey>
	{
		T min = default(T);
		bool found = false;
		TKey minKey = default(TKey);
		foreach (T item in list)
		{
			TKey itemKey = key(item);
			if (!found || itemKey.CompareTo(minKey) < 0)
			{
				min = item;
				minKey = itemKey;
				found = true;
			}
		}
		return min;
	}
}
