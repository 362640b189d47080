/*
 * Loads every entity class when the type is first used and keeps them in list, keyed by id. load
 * reads each entity_class element's name and properties into DynamicProperties, then parses three
 * of those properties into typed fields. FromString searches list for a name and returns its id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// A kind of entity, from the game's entity classes (Data/Config/entityclasses.xml beside the
/// build); its id is its place in that file.
/// </summary>
public class EntityClass
{
    /// <summary>
    /// The static initializer runs load, so a missing file or a bad entry throws, as a
    /// TypeInitializationException, when the class is first touched.
    /// </summary>
    public static readonly Dictionary<int, EntityClass> list = load();

    public string entityClassName;
    public float RagdollOnDeathChance;
    public bool HasRagdoll;
    public bool bIsMale;
    public GameObject mesh;
    public DynamicProperties Properties = new DynamicProperties();

    /// <summary>
    /// The id of the entity class of that name, or -1.
    /// </summary>
    public static int FromString(string _name)
    {
        foreach (KeyValuePair<int, EntityClass> kvp in list)
        {
            if (kvp.Value.entityClassName == _name)
            {
                return kvp.Key;
            }
        }
        // No match gives -1, which is never a key of list.
        return -1;
    }

    private static Dictionary<int, EntityClass> load()
    {
        Dictionary<int, EntityClass> classes = new Dictionary<int, EntityClass>();
        foreach (XElement element in XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Data", "Config", "entityclasses.xml")).Root.Elements("entity_class"))
        {
            EntityClass ec = new EntityClass();
            ec.entityClassName = (string)element.Attribute("name");
            foreach (XElement property in element.Elements("property"))
            {
                string name = (string)property.Attribute("name");
                ec.Properties.Values[name] = (string)property.Attribute("value");
                // An absent param1 or param2 is stored as null; a repeated property name keeps its
                // last values.
                ec.Properties.Params1[name] = (string)property.Attribute("param1");
                ec.Properties.Params2[name] = (string)property.Attribute("param2");
            }
            // These three properties are required: a missing one throws KeyNotFoundException. The
            // chance is parsed in the invariant culture, so 0.5 is written with a dot.
            ec.RagdollOnDeathChance = float.Parse(ec.Properties.Values["RagdollOnDeathChance"], CultureInfo.InvariantCulture);
            ec.HasRagdoll = bool.Parse(ec.Properties.Values["HasRagdoll"]);
            ec.bIsMale = bool.Parse(ec.Properties.Values["IsMale"]);
            // The key is the count so far, which gives ids 0, 1, 2 in file order: the third
            // entity_class gets id 2.
            classes[classes.Count] = ec;
        }
        return classes;
    }
}
