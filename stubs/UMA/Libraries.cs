// Stand-in for the UMA avatar library's slot, overlay and race libraries: each holds the named
// placeholder assets of the game's data (Data/Config/uma.xml beside the build), read when it wakes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

namespace UMA
{
    internal static class LibraryData
    {
        public static IEnumerable<XElement> Read(string kind)
        {
            return XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Data", "Config", "uma.xml")).Root.Elements(kind);
        }

        public static string[] List(XElement e, string attribute)
        {
            string text = (string)e.Attribute(attribute);
            return string.IsNullOrEmpty(text) ? new string[0] : text.Split(',');
        }
    }

    public class SlotLibrary : MonoBehaviour
    {
        private readonly Dictionary<string, SlotDataAsset> slots = new Dictionary<string, SlotDataAsset>();

        /// <summary>
        /// This library fills itself from uma.xml when it wakes, as do the overlay and race
        /// libraries here, unlike UMA's libraries, which hold assets set up in the editor.
        /// </summary>
        private void Awake()
        {
            foreach (XElement e in LibraryData.Read("slot"))
            {
                SlotDataAsset asset = new SlotDataAsset { slotName = (string)e.Attribute("name"), tags = LibraryData.List(e, "tags") };
                asset.name = asset.slotName;
                this.slots[asset.slotName] = asset;
            }
        }

        public bool ContainsSlot(string name)
        {
            return name != null && this.slots.ContainsKey(name);
        }

        public SlotData InstantiateSlot(string name)
        {
            // An unknown or null name throws KeyNotFoundException here, where UMA's slot library
            // throws its own not-found exception.
            if (!this.ContainsSlot(name))
                throw new KeyNotFoundException("No slot named " + name + " in the slot library");
            return new SlotData(this.slots[name]);
        }

        public SlotData InstantiateSlot(string name, List<OverlayData> overlayList)
        {
            SlotData slot = this.InstantiateSlot(name);
            foreach (OverlayData overlay in overlayList)
                slot.AddOverlay(overlay);
            return slot;
        }
    }

    public class OverlayLibrary : MonoBehaviour
    {
        private readonly Dictionary<string, OverlayDataAsset> overlays = new Dictionary<string, OverlayDataAsset>();

        private void Awake()
        {
            foreach (XElement e in LibraryData.Read("overlay"))
            {
                OverlayDataAsset asset = new OverlayDataAsset { overlayName = (string)e.Attribute("name") };
                asset.name = asset.overlayName;
                this.overlays[asset.overlayName] = asset;
            }
        }

        public bool ContainsOverlay(string name)
        {
            return name != null && this.overlays.ContainsKey(name);
        }

        public OverlayData InstantiateOverlay(string name)
        {
            if (!this.ContainsOverlay(name))
                throw new KeyNotFoundException("No overlay named " + name + " in the overlay library");
            return new OverlayData(this.overlays[name]);
        }

        public OverlayData InstantiateOverlay(string name, Color color)
        {
            OverlayData overlay = this.InstantiateOverlay(name);
            overlay.SetColor(0, color);
            return overlay;
        }
    }

    public class RaceLibrary : MonoBehaviour
    {
        private readonly Dictionary<string, RaceData> races = new Dictionary<string, RaceData>();

        private void Awake()
        {
            foreach (XElement e in LibraryData.Read("race"))
            {
                RaceData race = new RaceData { raceName = (string)e.Attribute("name") };
                race.name = race.raceName;
                race.boneNames.AddRange(LibraryData.List(e, "bones"));
                this.races[race.raceName] = race;
            }
        }

        /// <summary>The race of that name, or null.</summary>
        public RaceData GetRace(string raceName)
        {
            RaceData race;
            this.races.TryGetValue(raceName, out race);
            return race;
        }
    }
}
