using UnityEngine;

/// <summary>
/// Hands the events of a model's animations on to its entity. There is no animation here.
/// </summary>
public class AnimationEventBridge : MonoBehaviour
{
}
