using UnityEngine;

/// <summary>
/// Inverse kinematics on a model. It drives the engine's animation, so it does nothing here.
/// </summary>
public class IKController : MonoBehaviour
{
}
