/// <summary>
/// The vehicle's ignition; its events tell the other parts that it was switched on or off.
/// </summary>
public class VPIgnition : VehiclePart
{
    public enum Event
    {
        On,
        Off
    }
}
