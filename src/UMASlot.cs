using System.Collections.Generic;

/// <summary>
/// How a wearable item looks on the avatar: its slot's mesh and overlays with their colours, the
/// slot index it takes, the slots it masks, and whether headgear shows the short hair.
/// </summary>
public class UMASlot
{
    public class Mask
    {
        public int Index;
    }

    public string Name;
    public List<string> Textures = new List<string>();
    public List<string> Colors = new List<string>();
    public int Index;
    public List<UMASlot.Mask> Masks = new List<UMASlot.Mask>();
    public XMLData.Item.EnumEquipmentSlot EquipmentSlot;
    public bool ShowAltHair;
}
