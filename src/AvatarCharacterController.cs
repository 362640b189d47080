/// <summary>
/// The avatar controller of a character: its body's animator.
/// </summary>
public class AvatarCharacterController : AvatarController
{
    public BodyAnimator CharacterBody = new BodyAnimator();

    public override void SetVisible(bool _b)
    {
        CharacterBody.SetVisible(_b);
    }
}
