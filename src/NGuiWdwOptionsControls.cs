using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The options window of the key bindings. When it wakes it becomes the window that CustomInputs
/// tells of each new binding, and it shows each action's binding by name.
/// </summary>
public class NGuiWdwOptionsControls : MonoBehaviour
{
    public readonly Dictionary<int, string> shownNames = new Dictionary<int, string>();

    private void Awake()
    {
        CustomInputs.Instance.ControlWindow = this;
    }

    public void ControlOnSet(int _actionIndex, string _displayName)
    {
        shownNames[_actionIndex] = _displayName;
    }
}
