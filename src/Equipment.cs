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

    public ItemValue[] GetItems()
    {
        return items;
    }
}
