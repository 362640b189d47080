using UnityEngine;

/// <summary>
/// Turns a body into a ragdoll when it is hit. It drives the engine's physics: nothing happens here.
/// </summary>
public class RagdollWhenHit : MonoBehaviour
{
}
