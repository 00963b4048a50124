/*
 * Provides an add-or-overwrite helper for string dictionaries, so callers can set the same key
 * repeatedly without the duplicate-key exception Add throws.
 */
using System.Collections.Generic;

namespace SystemMonitorLibrary.Hardware
{
    static class Helper
    {
        public static void DictionaryCheckAssign(ref Dictionary<string, string> objDictionary, string key, string value)
        {
            if (!objDictionary.ContainsKey(key))
            {
                objDictionary.Add(key, value);
            }
            else
            {
                objDictionary[key] = value;
            }
        }
    }
}
