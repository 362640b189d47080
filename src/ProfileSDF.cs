/// <summary>
/// A profile as the profile screens hold it.
/// </summary>
public class ProfileSDF
{
}
