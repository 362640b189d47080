/*
 * Reads the archetype file once, on the first use of Instance, into a dictionary keyed by name,
 * and answers lookups from it. load walks each archetype element and fills the flags and optional
 * hair colour from its attributes. It fills the DNA through ReadDna, the body and preview slots
 * through readSlots, and the face from an optional expression element. ReadDna is public and reads
 * the dna children of any element given to it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using UMA;

/// <summary>
/// The game's archetypes by name, from Data/Config/archetypes.xml beside the build.
/// </summary>
public class Archetypes
{
    private static Archetypes instance;

    private readonly Dictionary<string, Archetype> archetypes = new Dictionary<string, Archetype>();

    public static Archetypes Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Archetypes();
                // The first read of Instance loads the file; each later read returns the same
                // object without reading the file again.
                instance.load(XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Data", "Config", "archetypes.xml")).Root);
            }
            return instance;
        }
    }

    /// <summary>
    /// The archetype of that name, or null.
    /// </summary>
    public Archetype GetArchetype(string _name)
    {
        Archetype archetype = null;
        // A Dictionary lookup throws on a null key, so a null name gives null here instead.
        if (_name != null)
        {
            archetypes.TryGetValue(_name, out archetype);
        }
        return archetype;
    }

    private void load(XElement _root)
    {
        foreach (XElement element in _root.Elements("archetype"))
        {
            Archetype archetype = new Archetype();
            archetype.Name = (string)element.Attribute("name");
            // The explicit bool casts of XAttribute throw when the attribute is absent, so male
            // and canCustomize are required on every archetype.
            archetype.IsMale = (bool)element.Attribute("male");
            archetype.CanCustomize = (bool)element.Attribute("canCustomize");
            // Without altHairColor the field keeps its cyan default.
            if (element.Attribute("altHairColor") != null)
            {
                archetype.AltHairColor = Utils.ParseColor32((string)element.Attribute("altHairColor"));
            }
            archetype.Dna = ReadDna(element);
            archetype.BaseSlots = readSlots(element.Elements("slot"));
            archetype.PreviewSlots = readSlots(element.Elements("preview_slot"));
            XElement expression = element.Element("expression");
            if (expression != null)
            {
                archetype.ExpressionData.BlinkingEnabled = (bool)expression.Attribute("blinking");
                archetype.ExpressionData.BlinkMinDelay = (float)expression.Attribute("blinkMinDelay");
                archetype.ExpressionData.BlinkMaxDelay = (float)expression.Attribute("blinkMaxDelay");
                archetype.ExpressionData.SaccadesEnabled = (bool)expression.Attribute("saccades");
                foreach (XElement pose in expression.Elements("pose"))
                {
                    // A repeated pose name keeps its last value.
                    archetype.ExpressionData.ExpressionValues[(string)pose.Attribute("name")] = (float)pose.Attribute("value");
                }
            }
            // A later archetype with the same name replaces the earlier one; a missing name
            // attribute gives a null key, which the dictionary rejects.
            archetypes[archetype.Name] = archetype;
        }
    }

    /// <summary>
    /// The DNA values of a profile or archetype: one dna element a value.
    /// </summary>
    public static UMADnaBase ReadDna(XElement _element)
    {
        UMADnaBase dna = new UMADnaBase();
        foreach (XElement value in _element.Elements("dna"))
        {
            // A repeated dna name keeps its last value; an element with no dna children yields a
            // DNA with no values.
            dna.values[(string)value.Attribute("name")] = (float)value.Attribute("value");
        }
        return dna;
    }

    private static List<ArchetypeSlotData> readSlots(IEnumerable<XElement> _slots)
    {
        List<ArchetypeSlotData> slots = new List<ArchetypeSlotData>();
        foreach (XElement element in _slots)
        {
            ArchetypeSlotData slot = new ArchetypeSlotData();
            slot.Name = (string)element.Attribute("name");
            slot.Index = (int)element.Attribute("index");
            // Enum.Parse matches equipSlot by name, case-sensitively, and throws on a name the
            // enum lacks.
            slot.EquipmentSlot = (XMLData.Item.EnumEquipmentSlot)Enum.Parse(typeof(XMLData.Item.EnumEquipmentSlot), (string)element.Attribute("equipSlot"));
            // The layer is read as an integer and cast to EquipmentLayers with no check that it
            // names a member.
            slot.EquipmentLayer = (EquipmentLayers)(int)element.Attribute("layer");
            // Each overlay adds one texture and one colour, so Textures[i] and Colors[i] belong to
            // the same overlay.
            foreach (XElement overlay in element.Elements("overlay"))
            {
                slot.Textures.Add((string)overlay.Attribute("name"));
                slot.Colors.Add(Utils.ParseColor32((string)overlay.Attribute("color")));
            }
            slots.Add(slot);
        }
        return slots;
    }
}
