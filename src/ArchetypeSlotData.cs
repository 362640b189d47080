using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One slot of an archetype: the mesh, its overlays with a colour each, the recipe index it takes,
/// and the equipment slot and layer it stands for.
/// </summary>
public class ArchetypeSlotData
{
    public string Name;
    public List<string> Textures = new List<string>();
    public List<Color> Colors = new List<Color>();
    public int Index;
    public XMLData.Item.EnumEquipmentSlot EquipmentSlot;
    public EquipmentLayers EquipmentLayer;
}
