using UnityEngine;

/// <summary>
/// A part of a vehicle. The vehicle calls Update each frame and hands the part the events of the
/// vehicle's other parts through its HandleEvent overloads.
/// </summary>
public class VehiclePart
{
    public Vehicle vehicle;

    /// <summary>
    /// The name of the part's particle effect in the vehicle's model.
    /// </summary>
    public string particleTransformName;

    private bool broken;

    public virtual void Update(float _dt)
    {
    }

    public bool IsBroken()
    {
        return broken;
    }

    public void SetBroken(bool _broken)
    {
        broken = _broken;
    }

    public Transform GetParticleTransform()
    {
        return vehicle.meshTransform.Find(particleTransformName);
    }
}
