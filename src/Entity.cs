using UnityEngine;

/// <summary>
/// Anything that lives in the world: its id, its entity class and whether another machine runs it.
/// </summary>
public class Entity : MonoBehaviour
{
    public int entityId;
    public int entityClass;
    public bool isEntityRemote;
}
