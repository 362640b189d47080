namespace XMLData.Item
{
    /// <summary>
    /// Where on the body an item is worn. With the layer it gives the avatar's slot index: slot +
    /// 8 × layer.
    /// </summary>
    public enum EnumEquipmentSlot
    {
        Head = 0,
        Eyes = 1,
        Face = 2,
        Chest = 3
    }
}
