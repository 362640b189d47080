using UnityEngine;

/// <summary>
/// Helpers on transforms.
/// </summary>
public static class TransformExtensions
{
    /// <summary>
    /// The first transform of that name among the children, their children and so on; null where
    /// there is none.
    /// </summary>
    public static Transform FindInChilds(this Transform _t, string _name)
    {
        for (int i = 0; i < _t.childCount; i++)
        {
            Transform child = _t.GetChild(i);
            if (child.name == _name)
                return child;
            Transform found = child.FindInChilds(_name);
            if (found != null)
                return found;
        }
        return null;
    }
}
