/// <summary>
/// The layers of equipment on the body, from the skin outwards.
/// </summary>
public enum EquipmentLayers
{
    Inner = 0
}
