/// <summary>
/// What an entity carries: whether the item in its hands is to be set up again.
/// </summary>
public class Inventory
{
    public bool holdingItemChanged;

    /// <summary>
    /// The held item is to be set up again on the entity's model.
    /// </summary>
    public void ForceHoldingItemUpdate()
    {
        holdingItemChanged = true;
    }
}
