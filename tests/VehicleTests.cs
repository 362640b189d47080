/*
 * Checks the fuel tank, ignition, engine, exhaust and chassis parts working through one vehicle
 * that passes events between them. The constructor builds a model with an inactive Smoke child for
 * the exhaust, turns the debug menu pref off and adds all six parts. xUnit makes a new instance
 * per test, so each test gets fresh parts and an empty listener.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class VehicleTests
{
    /// <summary>A part that hears the fuel tank's events, as the vehicle hands them on.</summary>
    public class FuelListener : VehiclePart
    {
        /// <summary>
        /// Holds fuel events in the order the vehicle handed them on; tests compare it with
        /// expected lists.
        /// </summary>
        public readonly List<VPFuelTank.Event> heard = new List<VPFuelTank.Event>();

        public void HandleEvent(VPFuelTank.Event _event)
        {
            heard.Add(_event);
        }
    }

    private readonly Vehicle vehicle;
    private readonly VPIgnition ignition = new VPIgnition();
    private readonly VPEngine engine = new VPEngine();
    private readonly VPFuelTank tank = new VPFuelTank();
    /// <summary>
    /// The name matches the Smoke child made in the constructor, which the exhaust shows and hides.
    /// </summary>
    private readonly VPExhaust exhaust = new VPExhaust { particleTransformName = "Smoke" };
    private readonly VPChassis chassis = new VPChassis();
    private readonly FuelListener listener = new FuelListener();
    private readonly GameObject smoke;

    public VehicleTests()
    {
        Host.ResetScene();
        // The pref is off so SetTankSize leaves the level alone until a test turns it on.
        GamePrefs.SetBool(EnumGamePrefs.DebugMenuEnabled, false);
        GameObject model = new GameObject("Model");
        smoke = new GameObject("Smoke");
        smoke.transform.parent = model.transform;
        smoke.SetActive(false);
        vehicle = new Vehicle(model.transform);
        foreach (VehiclePart part in new VehiclePart[] { ignition, engine, tank, exhaust, chassis, listener })
            vehicle.AddPart(part);
    }

    [Fact]
    public void FillDrainAndResizeTheTank()
    {
        // As asserted, adding 3 and then -1 leaves both the level and the maximum at 4 with one
        // FuelFilled heard; adding 2 more brings a second FuelFilled and a full tank.
        tank.AddFuel(3f);
        tank.AddFuel(-1f);
        Assert.Equal(4f, tank.GetFuelLevel());
        Assert.Equal(4f, tank.GetMaxFuelLevel());
        Assert.Equal(new[] { VPFuelTank.Event.FuelFilled }, listener.heard);
        tank.AddFuel(2f);
        Assert.Equal(1f, tank.GetFuelLevelNrm());
        // RemoveFuel with -1 and then 1 leaves the tank half full.
        tank.RemoveFuel(-1f);
        tank.RemoveFuel(1f);
        Assert.Equal(0.5f, tank.GetFuelLevelNrm());

        // Removing more than the level stops at 0 and reports FuelDepleted.
        tank.HandleEvent(VPFuelTank.Action.RemoveFuel, 5f);
        Assert.Equal(0f, tank.GetFuelLevel());
        Assert.Equal(new[] { VPFuelTank.Event.FuelFilled, VPFuelTank.Event.FuelFilled, VPFuelTank.Event.FuelDepleted }, listener.heard);

        // With the debug menu off, a new size changes only the maximum. With it on, the level is
        // also set to the new size, and adding fuel past it stays at 8.
        tank.HandleEvent(VPFuelTank.Action.SetTankSize, 10f);
        Assert.Equal(10f, tank.GetMaxFuelLevel());
        Assert.Equal(0f, tank.GetFuelLevel());
        GamePrefs.SetBool(EnumGamePrefs.DebugMenuEnabled, true);
        tank.HandleEvent(VPFuelTank.Action.SetTankSize, 8f);
        Assert.Equal(8f, tank.GetFuelLevel());
        tank.HandleEvent(VPFuelTank.Action.AddFuel, 2f);
        Assert.Equal(8f, tank.GetFuelLevel());
    }

    [Fact]
    public void AnEmptyTankReportsDepletionOnEveryUpdateWhileTheEngineRuns()
    {
        // Before the engine starts, an empty tank reports nothing; once it starts, each update
        // reports once, giving two.
        vehicle.Update(0.1f);
        Assert.Empty(listener.heard);
        vehicle.EmitEvent(engine, VPEngine.Event.Started);
        vehicle.Update(0.1f);
        vehicle.Update(0.1f);
        Assert.Equal(2, listener.heard.Count);
        // With fuel in the tank, an update adds no event.
        tank.AddFuel(1f);
        vehicle.Update(0.1f);
        Assert.Equal(2, listener.heard.Count);
        // The third event is expected from the update after the level is set to 0 and the engine
        // stop event is sent.
        tank.SetFuelLevel(0f);
        vehicle.EmitEvent(engine, VPEngine.Event.Stopped);
        vehicle.Update(0.1f);
        Assert.Equal(3, listener.heard.Count);
    }

    [Fact]
    public void ABrokenTankReadsEmptyAndReportsDepletionOnEachRequest()
    {
        tank.AddFuel(2f);
        // While broken, the tank reads 0 for level, maximum and fraction, and an add request
        // reports FuelDepleted instead of filling.
        tank.SetBroken(true);
        Assert.Equal(0f, tank.GetFuelLevel());
        Assert.Equal(0f, tank.GetMaxFuelLevel());
        Assert.Equal(0f, tank.GetFuelLevelNrm());
        tank.HandleEvent(VPFuelTank.Action.AddFuel, 1f);
        Assert.Equal(new[] { VPFuelTank.Event.FuelDepleted }, listener.heard);
        vehicle.EmitEvent(engine, VPEngine.Event.Started);
        // Once repaired, the 2 units added earlier are back, and an update with the engine running
        // and fuel in the tank reports nothing more.
        tank.SetBroken(false);
        vehicle.Update(0.1f);
        Assert.Equal(2f, tank.GetFuelLevel());
        Assert.Single(listener.heard);
    }

    [Fact]
    public void ExhaustSmokeFollowsTheIgnitionAndTheEngine()
    {
        // Ignition on shows the smoke; an engine stop or ignition off hides it.
        vehicle.EmitEvent(ignition, VPIgnition.Event.On);
        Assert.True(smoke.activeInHierarchy);
        vehicle.EmitEvent(engine, VPEngine.Event.Stopped);
        Assert.False(smoke.activeInHierarchy);
        vehicle.EmitEvent(ignition, VPIgnition.Event.On);
        vehicle.EmitEvent(ignition, VPIgnition.Event.Off);
        Assert.False(smoke.activeInHierarchy);

        vehicle.EmitEvent(ignition, VPIgnition.Event.On);
        // A broken exhaust no longer follows these events, so the smoke stays shown.
        exhaust.SetBroken(true);
        vehicle.EmitEvent(ignition, VPIgnition.Event.Off);
        vehicle.EmitEvent(engine, VPEngine.Event.Stopped);
        Assert.True(smoke.activeInHierarchy);
    }

    [Fact]
    public void TheChassisIsAPlainPartOfTheVehicle()
    {
        // AddPart sets the part's vehicle, and ignition plus an update leave the chassis unbroken.
        Assert.Same(vehicle, chassis.vehicle);
        vehicle.EmitEvent(ignition, VPIgnition.Event.On);
        vehicle.Update(0.1f);
        Assert.False(chassis.IsBroken());
    }
}
