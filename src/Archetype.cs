using System.Collections.Generic;
using UMA;
using UnityEngine;

/// <summary>
/// A character's base look: gender, DNA, the slots of its body (and of its preview), whether a
/// player may customise it, the colour of the short hair under headgear, and its expressions.
/// </summary>
public class Archetype
{
    public string Name;
    public bool IsMale;
    public UMADnaBase Dna = new UMADnaBase();
    public bool CanCustomize;
    public List<ArchetypeSlotData> BaseSlots = new List<ArchetypeSlotData>();
    public List<ArchetypeSlotData> PreviewSlots = new List<ArchetypeSlotData>();

    /// <summary>
    /// Cyan means unset: the hair's own colour is used instead.
    /// </summary>
    public Color AltHairColor = Color.cyan;
    public ArchetypeExpressionData ExpressionData = new ArchetypeExpressionData();
}
