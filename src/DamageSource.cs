/// <summary>
/// Where damage came from, with the name of the body part it hit.
/// </summary>
public class DamageSource
{
    private readonly string hitTransformName;

    public DamageSource(string _hitTransformName)
    {
        hitTransformName = _hitTransformName;
    }

    public string getHitTransformName()
    {
        return hitTransformName;
    }
}
