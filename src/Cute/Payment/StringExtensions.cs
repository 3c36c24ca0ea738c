/*
 * Splits a string into pieces of count characters each, in order, where only the last piece may be
 * shorter.
 */
using System;
using System.Collections.Generic;

namespace Cute.Payment
{
	public static class StringExtensions
	{
		public static string[] SubstringAtCount(this string self, int count)
		{
			var list = new List<string>();

			// For example, length 7 and count 3 give 3 pieces, "abc", "def" and "g"; an empty
			// string gives none.
			var numCuts = (int) Math.Ceiling((double) self.Length / count);

			for (var i = 0; i < numCuts; i++)
			{
				var startIndex = count * i;
				if (self.Length <= startIndex)
				{
					break;
				}

				if (self.Length < startIndex + count)
				{
					// 終端部分
					list.Add(self.Substring(startIndex));
				}
				else
				{
					// 中間部分（あるいは、終端だけど単数の場合もここに＝全文字が割り切れる場合）
					list.Add(self.Substring(startIndex, count));
				}
			}

			return list.ToArray();
		}
	}
}
