using UnityEngine;

/// <summary>
/// A model's physics body: the colliders under its root, bound to it.
/// </summary>
public class PhysicsBodyInstance
{
    public Collider[] colliders = new Collider[0];
    private readonly Transform root;

    public PhysicsBodyInstance(Transform _root)
    {
        root = _root;
    }

    public void BindColliders()
    {
        colliders = root.GetComponentsInChildren<Collider>();
    }
}
