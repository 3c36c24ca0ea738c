using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A table that the engine can serialize: kept as a list of key and value pairs, read as a
/// dictionary.
/// </summary>
public class Serialize
{
	[Serializable]
	public class TableBase<TKey, TValue, TPair> where TPair : KeyAndValue<TKey, TValue>
	{
		[SerializeField]
		private List<TPair> list = new List<TPair>();

		private Dictionary<TKey, TValue> table;

		/// <summary>
		/// The pairs as a dictionary, built on the first call; a repeated key keeps its last value.
		/// </summary>
		public Dictionary<TKey, TValue> GetTable()
		{
			if (table == null)
			{
				table = new Dictionary<TKey, TValue>();
				foreach (TPair pair in list)
				{
					table[pair.Key] = pair.Value;
				}
			}
			return table;
		}
	}

	[Serializable]
	public class KeyAndValue<TKey, TValue>
	{
		public TKey Key;
		public TValue Value;

		public KeyAndValue(TKey key, TValue value)
		{
			Key = key;
			Value = value;
		}
	}
}
