using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A vehicle: its model and its parts. Its per-frame update updates each part, and an event of one
/// part reaches the other parts that handle events of that type.
/// </summary>
public class Vehicle
{
    public Transform meshTransform;

    private readonly List<VehiclePart> parts = new List<VehiclePart>();

    public Vehicle(Transform _meshTransform)
    {
        meshTransform = _meshTransform;
    }

    public void AddPart(VehiclePart _part)
    {
        _part.vehicle = this;
        parts.Add(_part);
    }

    public void Update(float _dt)
    {
        foreach (VehiclePart part in parts)
        {
            part.Update(_dt);
        }
    }

    public void EmitEvent(VehiclePart _from, Enum _event)
    {
        Type[] signature = new Type[] { _event.GetType() };
        foreach (VehiclePart part in parts)
        {
            if (part == _from)
            {
                continue;
            }
            MethodInfo handler = part.GetType().GetMethod("HandleEvent", BindingFlags.Public | BindingFlags.Instance, null, signature, null);
            if (handler != null)
            {
                handler.Invoke(part, new object[] { _event });
            }
        }
    }
}
