using UnityEngine;

/// <summary>
/// Anything that lives in the world.
/// </summary>
public class Entity : MonoBehaviour
{
    public int entityId;
}
