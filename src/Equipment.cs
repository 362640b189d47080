/// <summary>
/// What a player wears, one item a slot; an empty slot holds an empty item.
/// </summary>
public class Equipment
{
    public const int SLOT_COUNT = 8;

    private readonly ItemValue[] items = new ItemValue[SLOT_COUNT];

    public Equipment()
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = new ItemValue(0);
        }
    }

    /// <summary>
    /// Puts the item into the slot; an empty item empties it.
    /// </summary>
    public void SetSlotItem(int _slot, ItemValue _item)
    {
        items[_slot] = _item;
    }

    public ItemValue[] GetItems()
    {
        return items;
    }
}
