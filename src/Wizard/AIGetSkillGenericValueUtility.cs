/*
 * Reads a generic value from the owner's skill apply information. A numeric token is used as an
 * index into the value array, and an ID token is used as a string key into the key-value
 * dictionary. Any lookup that misses returns 0.
 */
using System.Collections.Generic;

namespace Wizard
{
    /// <summary>
    /// スキル側の汎用値を取得するやつ
    /// </summary>
	public static class AIGetSkillGenericValueUtility
    {
        /// <summary>
        /// スキル側の汎用値を取得する
        /// </summary>
        /// <param name="tagOwner">持ち主</param>
        /// <param name="arg">汎用値の引数 数値なら配列で、固有IDならスキルの汎用値Dictで管理</param>
        /// <returns></returns>
        public static int GetGenericValue(AIVirtualCard tagOwner, AIScriptTokenBase arg)
        {
            // IDが入ってるかどうかで分岐
            AIScriptIDToken id = arg as AIScriptIDToken;

            // 1つ目の引数が数値型
            if (id == null)
            {
                int[] genericValues = tagOwner.BaseCard.SkillApplyInformation.SkillGenericValueArray;
                // For example, index 1 reads the array's second element. A negative index, an
                // index at or past the length, or a null array all fall through to 0.
                int index = (int)arg.Value;

                if (genericValues != null && 0 <= index && index < genericValues.Length)
                {
                    return genericValues[index];
                }
            }
            // 固有ID
            else
            {
                // The ID is converted to its string form to match the dictionary's string keys.
                string key = id.ID.ToString();
                Dictionary<string, int> keyAndValues = tagOwner.BaseCard.SkillApplyInformation.SkillGenericKeyAndValue;
                if (keyAndValues.ContainsKey(key))
                {
                    return keyAndValues[key];
                }
            }
            // This return is reached for both a missed index and a missing key.
            return 0;
        }
    }
}
