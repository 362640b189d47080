using UnityEngine;

/// <summary>
/// Keeps a preview character's feet on the ground. It drives the engine's animation, so it does
/// nothing here.
/// </summary>
public class ArchetypePreviewIKController : MonoBehaviour
{
}
