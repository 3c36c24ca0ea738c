using System.Collections.Generic;

namespace Wizard.Battle.View
{
    public static class DictionaryExtension
    {
        /// <summary>The value under the key, or the given default when the key is absent.</summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            TValue value;
            return dictionary != null && dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }
    }
}
