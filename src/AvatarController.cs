using UnityEngine;

/// <summary>
/// Drives an entity's animation. The engine's animation is not here: it holds whether the avatar
/// is shown, and animates nothing.
/// </summary>
public class AvatarController : MonoBehaviour
{
    public virtual void SetVisible(bool _b)
    {
    }
}
