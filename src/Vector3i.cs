/*
 * Holds integer block coordinates with value equality, so they can key dictionaries such as
 * World's chunk table; a Vector3 converts by flooring each part.
 */
using System;
using UnityEngine;

/// <summary>
/// A position in whole blocks.
/// </summary>
public struct Vector3i : IEquatable<Vector3i>
{
    public static readonly Vector3i zero = new Vector3i(0, 0, 0);

    public int x;
    public int y;
    public int z;

    public Vector3i(int _x, int _y, int _z)
    {
        x = _x;
        y = _y;
        z = _z;
    }

    /// <summary>
    /// The block that holds the point: each part rounded down.
    /// </summary>
    public Vector3i(Vector3 _v)
    {
        // Flooring, not truncation: (-0.5, 1.7, 2.0) gives (-1, 1, 2), which is the block that
        // holds the point on the negative side too.
        x = Mathf.FloorToInt(_v.x);
        y = Mathf.FloorToInt(_v.y);
        z = Mathf.FloorToInt(_v.z);
    }

    public static Vector3i operator +(Vector3i _a, Vector3i _b)
    {
        return new Vector3i(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z);
    }

    public Vector3 ToVector3()
    {
        return new Vector3(x, y, z);
    }

    public bool Equals(Vector3i _other)
    {
        return x == _other.x && y == _other.y && z == _other.z;
    }

    public override bool Equals(object _other)
    {
        return _other is Vector3i && Equals((Vector3i)_other);
    }

    public override int GetHashCode()
    {
        // Equal vectors give equal hashes, as dictionaries need; HashCode.Combine is seeded per
        // process, so the value must not be stored.
        return HashCode.Combine(x, y, z);
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ", " + z + ")";
    }
}
