using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The game's texts by key, from Data/Config/Localization.txt beside the build: a line a key, the
/// key and its text separated by a tab.
/// </summary>
public static class Localization
{
    private static Dictionary<string, string> texts;

    /// <summary>
    /// The key's text, or the key itself where there is none.
    /// </summary>
    public static string Get(string _key, string _language)
    {
        if (texts == null)
        {
            texts = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Data", "Config", "Localization.txt")))
            {
                string[] parts = line.Split('\t');
                texts[parts[0]] = parts[1];
            }
        }
        string text;
        return texts.TryGetValue(_key, out text) ? text : _key;
    }
}
