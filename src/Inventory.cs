/// <summary>
/// What an entity carries, and the item it holds in its hands.
/// </summary>
public class Inventory
{
    public int holdingItemIdx;
    public bool holdingItemChanged;

    /// <summary>
    /// The held item is to be set up again on the entity's model.
    /// </summary>
    public void ForceHoldingItemUpdate()
    {
        holdingItemChanged = true;
    }
}
