/*
 * Holds a skip-everything flag and a list of result codes for callers to test against.
 */
using System;
using System.Collections.Generic;

namespace Cute
{
	internal class SkipCuteCheckResultCodes
	{
		// 引数でtrueを渡した場合はCuteCheckをスキップする
		private bool skipAll = false;
		public void setSkipAll(bool pSkipAll)
		{
			this.skipAll = pSkipAll;
		}
		public bool isSkipAll()
		{
			return skipAll;
		}

		/// <summary>
		/// Duplicates are kept, and Contains scans the list linearly. Clear empties the codes but
		/// does not reset skipAll.
		/// </summary>
		private List<int> resultCodes = new List<int>();
		public void Add(int resultCode)
		{
			resultCodes.Add(resultCode);
		}
		public void Add(List<int> pResultCodes)
		{
			resultCodes.AddRange(pResultCodes);
		}
		public bool Contains(int resultCode)
		{
			return resultCodes.Contains(resultCode);
		}
		public void Clear()
		{
			resultCodes.Clear();
		}
	}
}
