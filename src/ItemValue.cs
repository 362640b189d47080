/// <summary>
/// An item: type is the id of its item class.
/// </summary>
public class ItemValue
{
    public int type;

    public ItemValue(int _type)
    {
        type = _type;
    }
}
