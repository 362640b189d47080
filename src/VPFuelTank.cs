/*
 * Tracks a vehicle's fuel level within a tank size, clamping every change through SetFuelLevel and
 * reporting empty or full to the vehicle as events. Engine start and stop events turn on a
 * per-update check that repeats FuelDepleted while the tank is empty. Add, remove and resize
 * requests arrive through the action handler. A broken tank reads zero on every getter and answers
 * every action with FuelDepleted.
 */
using UnityEngine;

public class VPFuelTank : VehiclePart
{
    public enum Event
    {
        FuelDepleted,
        FuelFilled
    }

    public enum Action
    {
        RemoveFuel,
        AddFuel,
        SetTankSize
    }

    private float fuelLevel;
    /// <summary>
    /// Set only by engine Started and Stopped, and gates the check in Update.
    /// </summary>
    private bool updateFuel;
    private float fuelTankSize = 4;

    public VPFuelTank()
    {
        fuelLevel = 0;
        updateFuel = false;
    }


    public override void Update(float _dt)
    {
        if (IsBroken())
        {
            return;
        }

        if (!updateFuel)
        {
            return;
        }

        // While the engine runs and the tank is empty, FuelDepleted fires on every update, not
        // once.
        if (fuelLevel <= 0)
        {
            FireEvent(Event.FuelDepleted);
            return;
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
            case VPEngine.Event.Started:
                updateFuel = true;
                break;
            case VPEngine.Event.Stopped:
                updateFuel = false;
                break;
        }
    }

    public void HandleEvent(VPFuelTank.Action _event, float _amount)
    {
        if (IsBroken())
        {
            // The requested action is dropped, whatever it was.
            FireEvent(Event.FuelDepleted);
            return;
        }

        switch (_event)
        {
            case VPFuelTank.Action.AddFuel:
                AddFuel(_amount);
                break;
            case VPFuelTank.Action.RemoveFuel:
                RemoveFuel(_amount);
                break;
            case VPFuelTank.Action.SetTankSize:
                fuelTankSize = _amount;
                // With the debug menu on, resizing also fills the tank to the new size without
                // firing FuelFilled.
                if (GamePrefs.GetBool(EnumGamePrefs.DebugMenuEnabled)) fuelLevel = fuelTankSize;
                break;
        }
    }

    /// <summary>
    /// A broken tank reads 0 here although fuelLevel keeps its value.
    /// </summary>
    public float GetFuelLevel()
    {
        if (IsBroken())
        {
            return 0;
        }
        return fuelLevel;
    }

    public float GetMaxFuelLevel()
    {
        if (IsBroken())
        {
            return 0;
        }

        return fuelTankSize;
    }

    public float GetFuelLevelNrm()
    {
        if (IsBroken())
        {
            return 0;
        }
        // Level 1 in a tank of 4 gives 0.25.
        return fuelLevel / fuelTankSize;
    }

    /// <summary>
    /// Zero or below clamps to 0 and fires FuelDepleted. The tank size or above clamps to the size
    /// and fires FuelFilled. A value equal to the current level changes nothing.
    /// </summary>
    public void SetFuelLevel(float _fuelLevel)
    {
        // Calling with zero while already empty fires FuelDepleted again.
        if (_fuelLevel <= 0)
        {
            fuelLevel = 0;
            FireEvent(Event.FuelDepleted);
        }
        else if (_fuelLevel >= fuelTankSize)
        {
            fuelLevel = fuelTankSize;
            FireEvent(Event.FuelFilled);
        }
        else if (_fuelLevel < fuelLevel)
        {
            fuelLevel = _fuelLevel;
        }
        else if (_fuelLevel > fuelLevel)
        {
            fuelLevel = _fuelLevel;
        }
    }

    /// <summary>
    /// Only the magnitude counts: 2 and -2 both lower a level of 3 to 1. Unlike the action handler,
    /// this does not check IsBroken.
    /// </summary>
    public void RemoveFuel(float _amount)
    {
        if (_amount > 0)
        {
            SetFuelLevel(fuelLevel - _amount);
        }
        else
        {
            SetFuelLevel(fuelLevel + _amount);
        }
    }

    /// <summary>
    /// Only the magnitude counts: 1 and -1 both raise a level of 2 to 3, and any result of 4 or
    /// more clamps to the tank size.
    /// </summary>
    public void AddFuel(float _amount)
    {
        if (_amount > 0)
        {
            SetFuelLevel(fuelLevel + _amount);
        }
        else
        {
            SetFuelLevel(fuelLevel - _amount);
        }
    }

    private void FireEvent( Event _event)
    {
        // The tank passes itself as the sender, so the vehicle receives the event together with
        // this part.
        vehicle.EmitEvent(this, _event);
    }
}
