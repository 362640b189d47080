/*
 * Plain data holders: a command entry with text, icon and an enabled flag, and slot records
 * holding an enter pose, pitch and yaw limits, exit poses and view and inventory flags.
 */
using UnityEngine;
using System.Collections.Generic;

public struct EntityActivationCommand {

	public string text;
	public string icon;
	public bool enabled;

	public EntityActivationCommand(string _text, string _icon, bool _enabled) {
		this.text = _text;
		this.icon = _icon;
		this.enabled = _enabled;
	}
}

public class AttachedToEntitySlotExitPosition {

	public Vector3 exitPosition;
	public Vector3 exitRotation;
}

public class AttachedToEntitySlotInfo {

	public int slotIdx;
	public Transform enterParentTransform;
	public Vector3 enterPosition;
	public Vector3 enterRotation;
	public Vector2 pitchRestriction;
	public Vector2 yawRestriction;
	/// <summary>
	/// Starts as an empty list rather than null, so exit poses can be added directly.
	/// </summary>
	public List<AttachedToEntitySlotExitPosition> exitPositions = new List<AttachedToEntitySlotExitPosition>();
	public bool bKeep3rdPersonModelVisible;
	public bool bAllow3rdPerson;
	public bool bReplaceLocalInventory;

}
