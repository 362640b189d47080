using System;
using System.IO;
using System.Xml.Linq;
using UMA;
using UnityEngine;

/// <summary>
/// A player's character: archetype, gender, DNA, colours, hair and beard. Profiles come from
/// Data/Config/profiles.xml beside the build; its local attribute names this machine's profile.
/// </summary>
public class PlayerProfile
{
    public string Archetype;
    public bool IsMale = true;
    public UMADnaBase Dna = new UMADnaBase();
    public Color SkinColor = Color.white;
    public Color EyeColor = Color.white;
    public Color HairColor = Color.white;
    public string HairName = string.Empty;
    public string BeardName = string.Empty;

    /// <summary>
    /// The profile of that name; a new profile with the defaults where there is none.
    /// </summary>
    public static PlayerProfile LoadProfile(string _name)
    {
        return findProfile(loadProfiles(), _name);
    }

    public static PlayerProfile LoadLocalProfile()
    {
        XElement profiles = loadProfiles();
        return findProfile(profiles, (string)profiles.Attribute("local"));
    }

    private static PlayerProfile findProfile(XElement _profiles, string _name)
    {
        foreach (XElement element in _profiles.Elements("profile"))
        {
            if ((string)element.Attribute("name") == _name)
            {
                return read(element);
            }
        }
        return new PlayerProfile();
    }

    private static XElement loadProfiles()
    {
        return XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Data", "Config", "profiles.xml")).Root;
    }

    private static PlayerProfile read(XElement _element)
    {
        PlayerProfile profile = new PlayerProfile();
        profile.Archetype = (string)_element.Attribute("archetype");
        profile.IsMale = (bool)_element.Attribute("male");
        profile.Dna = Archetypes.ReadDna(_element);
        profile.SkinColor = Utils.ParseColor32((string)_element.Attribute("skinColor"));
        profile.EyeColor = Utils.ParseColor32((string)_element.Attribute("eyeColor"));
        profile.HairColor = Utils.ParseColor32((string)_element.Attribute("hairColor"));
        profile.HairName = (string)_element.Attribute("hairName") ?? string.Empty;
        profile.BeardName = (string)_element.Attribute("beardName") ?? string.Empty;
        return profile;
    }
}
