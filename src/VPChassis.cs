/*
 * Declares a vehicle part that adds nothing to VehiclePart.
 */
using UnityEngine;

public class VPChassis : VehiclePart
{
}
