/*
 * Reads the item config once, on the first lookup by id, into a static table of item classes. Each
 * class holds its id, its name and its numeric attributes. Where the item has an uma element, it
 * also holds how the worn item looks. GetForId starts load, and load hands each uma element to
 * readUmaSlot.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

/// <summary>
/// A class of items, from the game's item config, Data/Config/items.xml beside the build.
/// </summary>
public class ItemClass
{
    /// <summary>
    /// Null until the first GetForId; a later item with an id already read replaces the earlier one
    /// in the table.
    /// </summary>
    private static Dictionary<int, ItemClass> list;

    public int Id;
    public string Name;
    public UMASlot UmaSlotData;
    private readonly Dictionary<string, float> attributes = new Dictionary<string, float>();

    /// <summary>
    /// The item class of that id, or null where there is none.
    /// </summary>
    public static ItemClass GetForId(int _id)
    {
        if (list == null)
        {
            load();
        }
        ItemClass itemClass;
        list.TryGetValue(_id, out itemClass);
        return itemClass;
    }

    /// <summary>
    /// The value of the attribute of that name, 0 where the class has none.
    /// </summary>
    public float GetAttribute(string _name)
    {
        float value;
        // On a miss TryGetValue leaves value at 0, so an absent attribute reads as 0.
        attributes.TryGetValue(_name, out value);
        return value;
    }

    private static UMASlot readUmaSlot(XElement _uma)
    {
        UMASlot slot = new UMASlot();
        slot.Name = (string)_uma.Attribute("slot");
        slot.Index = (int)_uma.Attribute("index");
        // Enum.Parse is case-sensitive, so equipSlot="Chest" gives Chest (3); a missing attribute
        // or an unknown name throws.
        slot.EquipmentSlot = (XMLData.Item.EnumEquipmentSlot)Enum.Parse(typeof(XMLData.Item.EnumEquipmentSlot), (string)_uma.Attribute("equipSlot"));
        // A missing showAltHair attribute counts as false.
        slot.ShowAltHair = (bool?)_uma.Attribute("showAltHair") ?? false;
        foreach (XElement overlay in _uma.Elements("overlay"))
        {
            // Textures and Colors are filled in step, so entry i of each belongs to the same
            // overlay; an overlay without a color attribute adds null, which keeps them aligned.
            slot.Textures.Add((string)overlay.Attribute("name"));
            slot.Colors.Add((string)overlay.Attribute("color"));
        }
        foreach (XElement mask in _uma.Elements("mask"))
        {
            UMASlot.Mask m = new UMASlot.Mask();
            m.Index = (int)mask.Attribute("index");
            slot.Masks.Add(m);
        }
        return slot;
    }

    private static void load()
    {
        list = new Dictionary<int, ItemClass>();
        foreach (XElement item in XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Data", "Config", "items.xml")).Root.Elements("item"))
        {
            ItemClass itemClass = new ItemClass();
            itemClass.Id = (int)item.Attribute("id");
            itemClass.Name = (string)item.Attribute("name");
            foreach (XElement attribute in item.Elements("attribute"))
            {
                // Parsed with the invariant culture, so value="1.5" reads as 1.5 whatever the
                // machine's locale; a missing value attribute throws.
                itemClass.attributes[(string)attribute.Attribute("name")] = float.Parse((string)attribute.Attribute("value"), CultureInfo.InvariantCulture);
            }
            XElement uma = item.Element("uma");
            if (uma != null)
            {
                itemClass.UmaSlotData = readUmaSlot(uma);
            }
            list[itemClass.Id] = itemClass;
        }
    }
}
