/*
 * Maps a clip's resource path to the mix level it plays at. The first lookup reads the config:
 * each mix element becomes a SoundMaster linked to its parent, and each of its path children is
 * kept as a prefix for that level. Lookups then choose the level whose prefix is the longest
 * match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using global::AudioManager.Details;

namespace AudioManager
{
    /// <summary>
    /// The game's sound config, Data/Config/sounds.xml beside the build: its mix levels, each with
    /// its volume, its parent level and the clip paths it takes.
    /// </summary>
    public static class AudioManagerConfig
    {
        public static readonly string ConfigPath = Path.Combine(AppContext.BaseDirectory, "Data", "Config", "sounds.xml");

        private static List<KeyValuePair<string, SoundMaster>> s_LevelsByPath;
        private static SoundMaster s_TopLevel;

        /// <summary>
        /// The level whose path is the longest start of the clip's path; the top level otherwise.
        /// </summary>
        public static SoundMaster GetMixLevelForClip(string clipPath)
        {
            if (s_LevelsByPath == null)
            {
                // s_LevelsByPath is assigned only after the whole file is read, so it marks the
                // loaded state; a load that throws leaves it null and the next call reads the file
                // again.
                LoadMixLevels(XDocument.Load(ConfigPath).Root);
            }
            SoundMaster level = s_TopLevel;
            int matched = -1;
            foreach (KeyValuePair<string, SoundMaster> kvp in s_LevelsByPath)
            {
                // Only a strictly longer match wins, so of equal prefixes the first listed is
                // kept. For example, Sounds/ (7) and Sounds/Weapons/ (15) both match
                // Sounds/Weapons/gun, and the second wins. An empty prefix matches every clip at
                // length 0.
                if (clipPath.StartsWith(kvp.Key, StringComparison.Ordinal) && kvp.Key.Length > matched)
                {
                    level = kvp.Value;
                    matched = kvp.Key.Length;
                }
            }
            return level;
        }

        private static void LoadMixLevels(XElement _config)
        {
            Dictionary<string, SoundMaster> byName = new Dictionary<string, SoundMaster>();
            List<KeyValuePair<string, SoundMaster>> byPath = new List<KeyValuePair<string, SoundMaster>>();
            foreach (XElement mix in _config.Elements("mix"))
            {
                string parent = (string)mix.Attribute("parent");
                // A parent must be declared above its child: it is looked up among the levels
                // already read, and an unknown name throws.
                SoundMaster level = new SoundMaster((string)mix.Attribute("name"), new SoundMix((float)mix.Attribute("volume")), parent == null ? null : byName[parent]);
                byName[level.name] = level;
                // The first mix without a parent becomes the top level, the fallback for clips
                // that no prefix matches.
                if (parent == null && s_TopLevel == null)
                {
                    s_TopLevel = level;
                }
                foreach (XElement path in mix.Elements("path"))
                {
                    byPath.Add(new KeyValuePair<string, SoundMaster>(path.Value, level));
                }
            }
            s_LevelsByPath = byPath;
        }
    }
}
