using UnityEngine;

/// <summary>
/// The game's small helpers.
/// </summary>
public static class Utils
{
    /// <summary>
    /// A colour written as its channels from 0 to 255 separated by '+': r+g+b, or r+g+b+a.
    /// </summary>
    public static Color32 ParseColor32(string _s)
    {
        string[] parts = _s.Split('+');
        byte alpha = parts.Length > 3 ? byte.Parse(parts[3]) : byte.MaxValue;
        return new Color32(byte.Parse(parts[0]), byte.Parse(parts[1]), byte.Parse(parts[2]), alpha);
    }

    /// <summary>
    /// Puts the object and everything under it on the layer.
    /// </summary>
    public static void SetLayerRecursively(GameObject _go, int _layer)
    {
        _go.layer = _layer;
        for (int i = 0; i < _go.transform.childCount; i++)
        {
            SetLayerRecursively(_go.transform.GetChild(i).gameObject, _layer);
        }
    }
}
