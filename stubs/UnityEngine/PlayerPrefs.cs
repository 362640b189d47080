// Stand-in for the Unity engine's saved preferences: strings by key, kept in memory.
using System.Collections.Generic;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        /// <summary>
        /// Kept in memory only for the process; Unity persists these between runs.
        /// </summary>
        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static bool HasKey(string key)
        {
            return strings.ContainsKey(key);
        }

        public static string GetString(string key)
        {
            string value;
            return strings.TryGetValue(key, out value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            strings[key] = value;
        }

        public static void DeleteAll()
        {
            strings.Clear();
        }
    }
}
