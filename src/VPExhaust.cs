/*
 * Shows the exhaust particle object when the ignition switches on and hides it when the ignition
 * switches off or the engine stops. A broken exhaust ignores every event and leaves the particles
 * as they were.
 */
using UnityEngine;

public class VPExhaust : VehiclePart
{
    public void HandleEvent(VPIgnition.Event _event)
    {
        if (IsBroken())
        {
            return;
        }

        switch (_event)
        {
            case VPIgnition.Event.On:
                GetParticleTransform().gameObject.SetActive(true);
                break;
            case VPIgnition.Event.Off:
                GetParticleTransform().gameObject.SetActive(false);
                break;
        }
    }

    public void HandleEvent(VPEngine.Event _event)
    {
        if (IsBroken())
        {
            return;
        }

        switch (_event)
        {
            // Engine Started is not handled here, so only ignition On shows the particles.
            case VPEngine.Event.Stopped:
                GetParticleTransform().gameObject.SetActive(false);
                break;
        }
    }
}
