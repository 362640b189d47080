/// <summary>
/// The vehicle's engine; its events tell the other parts that it started or stopped.
/// </summary>
public class VPEngine : VehiclePart
{
    public enum Event
    {
        Started,
        Stopped
    }
}
