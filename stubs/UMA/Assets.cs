// Stand-in for the UMA avatar library's assets: named placeholders that the libraries read from
// the game's data (Data/Config/uma.xml). They hold names, tags and bone names; no meshes or textures.
using System.Collections.Generic;
using UnityEngine;

namespace UMA
{
    public class SlotDataAsset : ScriptableObject
    {
        public string slotName;
        public string[] tags = new string[0];
    }

    public class OverlayDataAsset : ScriptableObject
    {
        public string overlayName;
        public Color color = Color.white;
    }

    public class RaceData : ScriptableObject
    {
        public string raceName;
        public List<string> boneNames = new List<string>();
    }

    /// <summary>The DNA of an avatar: its shape values by name.</summary>
    public class UMADnaBase
    {
        public Dictionary<string, float> values = new Dictionary<string, float>();
    }

    /// <summary>A slot of an avatar's recipe: its asset and its overlays, in order.</summary>
    public class SlotData
    {
        private readonly List<OverlayData> overlayList = new List<OverlayData>();

        public SlotData(SlotDataAsset asset)
        {
            this.asset = asset;
        }

        public SlotDataAsset asset { get; private set; }

        public int OverlayCount
        {
            get { return this.overlayList.Count; }
        }

        public void AddOverlay(OverlayData overlay)
        {
            this.overlayList.Add(overlay);
        }

        /// <summary>The overlay at that place, or null past the end.</summary>
        public OverlayData GetOverlay(int index)
        {
            return index >= 0 && index < this.overlayList.Count ? this.overlayList[index] : null;
        }

        public List<OverlayData> GetOverlayList()
        {
            return this.overlayList;
        }
    }

    /// <summary>An overlay of a slot: its asset and a colour per channel, the asset's own until set.</summary>
    public class OverlayData
    {
        private readonly List<Color32> colors = new List<Color32>();

        public OverlayData(OverlayDataAsset asset)
        {
            this.asset = asset;
            this.colors.Add(asset.color);
        }

        public OverlayDataAsset asset { get; private set; }

        /// <summary>The colour of the first channel.</summary>
        public Color color
        {
            get { return this.colors[0]; }
        }

        public void SetColor(int channel, Color32 color)
        {
            while (this.colors.Count <= channel)
                this.colors.Add(this.asset.color);
            this.colors[channel] = color;
        }
    }
}
