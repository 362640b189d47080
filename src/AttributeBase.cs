/// <summary>
/// An attribute of an item, named after its class (AttributeVehicleMaxSpeed is VehicleMaxSpeed),
/// with its value taken from the item's class.
/// </summary>
public class AttributeBase
{
    public string GetName()
    {
        return Localization.Get(this.GetType().Name.Substring("Attribute".Length), string.Empty);
    }

    public float GetValue(ItemValue _itemValue)
    {
        return ItemClass.GetForId(_itemValue.type).GetAttribute(this.GetType().Name.Substring("Attribute".Length));
    }

    public virtual string GetInfoString(ItemValue _itemValue)
    {
        return this.GetName() + ": " + this.GetValue(_itemValue);
    }

    public virtual string GetColoredInfoString(ItemValue _itemValue)
    {
        return this.GetName() + ": [FFFFFF]" + this.GetValue(_itemValue) + "[-]";
    }
}
