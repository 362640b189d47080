using UnityEngine;

/// <summary>
/// The ragdoll's setup: the physics components a bone gets. It drives the engine's physics, so the
/// components it adds simulate nothing.
/// </summary>
public class RagdollAsset : ScriptableObject
{
    public void AddRagdollComponents(Transform _bone)
    {
        _bone.gameObject.AddComponent<Rigidbody>();
        _bone.gameObject.AddComponent<Collider>();
        _bone.gameObject.AddComponent<CharacterJoint>();
        _bone.gameObject.AddComponent<RagdollWhenHit>();
    }
}
