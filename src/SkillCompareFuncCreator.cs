using System;
using System.Collections.Generic;

/// <summary>
/// Turns the comparison signs of skill texts into functions: "=", "!=", "&lt;", "&gt;", "&lt;=",
/// "&gt;=". A ':' in the sign (as in "&lt;:=") only marks that the filter also keeps the best match,
/// so it compares like the sign without it. An empty sign asks for a value other than the right side.
/// </summary>
public static class SkillCompareFuncCreator
{
	public static Func<int, int, bool> Create(string op)
	{
		string sign = (op ?? string.Empty).Replace(":", string.Empty).Trim();
		switch (sign)
		{
		case "=":
		case "==":
			return (l, r) => l == r;
		case "!=":
		case "!":
		case "":
			return (l, r) => l != r;
		case "<":
			return (l, r) => l < r;
		case ">":
			return (l, r) => l > r;
		case "<=":
			return (l, r) => l <= r;
		case ">=":
			return (l, r) => l >= r;
		default:
			throw new ArgumentException("unknown comparison: " + op);
		}
	}

	/// <summary>
	/// The first item whose key is the greatest; default(T) for no items.
	/// </summary>
	public static T FindMax<T, TKey>(IEnumerable<T> items, Func<T, TKey> key) where TKey : IComparable<TKey>
	{
		T best = default(T);
		TKey bestKey = default(TKey);
		bool found = false;
		foreach (T item in items)
		{
			TKey k = key(item);
			if (!found || k.CompareTo(bestKey) > 0)
			{
				best = item;
				bestKey = k;
				found = true;
			}
		}
		return best;
	}
}
