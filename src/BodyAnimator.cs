using UnityEngine;

/// <summary>
/// A body's animator and whether the body is shown. It drives the engine's animation, so it holds
/// this state and animates nothing.
/// </summary>
public class BodyAnimator
{
    public enum EnumState
    {
        Visible,
        Hidden
    }

    public Animator Animator { get; set; }

    public EnumState State { get; private set; }

    public void SetVisible(bool _b)
    {
        State = _b ? EnumState.Visible : EnumState.Hidden;
    }
}
