/*
 * Reports whether a character, or every character of a string, has code 32 through 126, the
 * printable ASCII range from space to '~'. An empty string returns true.
 */
using UnityEngine;

namespace Wizard
{
    public class Font
    {
        const int MIN_TsukuAOldMin = 32;
        const int MAX_TsukuAOldMin = 126;

        public static bool IsSupported_TsukuAOldMin(string str)
        {
            for (int i = 0; i < str.Length; ++i)
            {
                if (!IsSupported_TsukuAOldMin(str[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsSupported_TsukuAOldMin(char ch)
        {
            int code = ch;
            if(MIN_TsukuAOldMin <= code && code <= MAX_TsukuAOldMin)
            {
                return true;
            }
            return false;
        }
    }
}
