/*
 * Tests the shared CustomInputs instance: bindings saved to PlayerPrefs as '*'-joined strings and
 * loaded by new instances, per-frame held, pressed and released flags from keys and axes, blocking
 * with a whitelist, and rebinding from whatever key, mouse button, joystick button or axis is
 * held, with duplicates cleared and the controls window told the new name. Input.SetKey,
 * Input.SetAxis and Host.RunFrame drive it one 0.02 s frame at a time. Because the instance is
 * shared, the constructor puts its settings back before each test.
 */
using UnityEngine;
using Xunit;

public class CustomInputsTests
{
    /// <summary>
    /// Action indexes into the binding and flag arrays.
    /// </summary>
    private const int Forward = 4, Back = 5, Run = 8, Jump = 9, LookUp = 0, LookLeft = 2;
    private readonly CustomInputs inputs = CustomInputs.Instance;
    private readonly NGuiWdwOptionsControls window;

    public CustomInputsTests()
    {
        // The controller option starts off; one test turns it on partway through.
        GamePrefs.SetBool(EnumGamePrefs.OptionsAllowController, false);
        GameScene.Start();
        window = new GameObject("Controls").AddComponent<NGuiWdwOptionsControls>();
        // Bindings, duplicates, blocking and key config are reset on the shared instance so no
        // test sees another's changes.
        inputs.ResetToDefaults();
        inputs.allowDuplicates = false;
        inputs.UnblockInput();
        inputs.startKeyConfig();
    }

    /// <summary>
    /// Sets the key, then runs one 0.02 s frame, in which the flags are computed.
    /// </summary>
    private static void Frame(KeyCode key, bool down)
    {
        Input.SetKey(key, down);
        Host.RunFrame(0.02f);
    }

    private static void Frame(string axis, float value)
    {
        Input.SetAxis(axis, value);
        Host.RunFrame(0.02f);
    }

    private void AssertInput(int action, bool held, bool pressed, bool released)
    {
        // Compares the three flags as one array so a failure shows them together.
        Assert.Equal(new[] { held, pressed, released }, new[] { inputs.isInput[action], inputs.isInputDown[action], inputs.isInputUp[action] });
    }

    [Fact]
    public void AFirstStartSavesTheDefaultsAndANewInstanceLoadsWhatWasSaved()
    {
        // With nothing saved, the first instance falls back to the defaults and saves them.
        PlayerPrefs.DeleteAll();
        CustomInputs first = new CustomInputs();
        Assert.Equal(KeyCode.W, first.inputKeysPrimary[Forward]);
        Assert.Equal("1st Axis +", first.joystickStringPrimary[LookUp]);
        Assert.True(first.joystickActivePrimary[LookUp]);
        Assert.Equal(KeyCode.JoystickButton8, first.inputKeysSecondary[Run]);
        // Key codes are saved as numbers: slots 0 to 3 hold 0, which is None, and Forward and Back
        // hold 119 and 115, the values of W and S.
        Assert.StartsWith("0*0*0*0*119*115*", PlayerPrefs.GetString("KeyConfigKeyCodesPrimary"));

        first.inputKeysPrimary[Forward] = KeyCode.Z;
        first.inputNamesPrimary[Forward] = "Z";
        // A saved joystick string marks its slot active on load: X360 A in the secondary Jump slot
        // makes that slot active and leaves the primary one inactive.
        first.joystickStringSecondary[Jump] = "X360 A";
        first.SaveKeyConfig();
        CustomInputs second = new CustomInputs();
        Assert.Equal(KeyCode.Z, second.inputKeysPrimary[Forward]);
        Assert.Equal("Z", second.inputNamesPrimary[Forward]);
        Assert.True(second.joystickActiveSecondary[Jump]);
        Assert.False(second.joystickActivePrimary[Jump]);

        // A names string too short for all actions makes the next instance drop what was saved,
        // returning to defaults such as W, and write fresh names that split into 43 pieces on '*'.
        PlayerPrefs.SetString("KeyConfigNamesPrimary", "W*S*");
        CustomInputs third = new CustomInputs();
        Assert.Equal(KeyCode.W, third.inputKeysPrimary[Forward]);
        Assert.Equal("X360 Y", third.joystickStringSecondary[24]);
        Assert.Equal(43, PlayerPrefs.GetString("KeyConfigNamesPrimary").Split('*').Length);
    }

    [Fact]
    public void KeysAreHeldPressedAndReleasedFrameByFrame()
    {
        // Pressed and released last only for the frame of the change; held lasts while the key is
        // down.
        Frame(KeyCode.W, true);
        AssertInput(Forward, true, true, false);
        Frame(KeyCode.W, true);
        AssertInput(Forward, true, false, false);
        Frame(KeyCode.W, false);
        AssertInput(Forward, false, false, true);
        Frame(KeyCode.W, false);
        AssertInput(Forward, false, false, false);
    }

    [Fact]
    public void SpareKeysCountOnlyWithTheControllerOption()
    {
        // With the controller option off, JoystickButton0 does not trigger Jump and the X360 LT
        // axis does not trigger Forward.
        Frame(KeyCode.JoystickButton0, true);
        AssertInput(Jump, false, false, false);
        Frame(KeyCode.JoystickButton0, false);
        Frame("X360 LT", 1f);
        AssertInput(Forward, false, false, false);
        Frame("X360 LT", 0f);
        AssertInput(Forward, false, false, false);
        GamePrefs.SetBool(EnumGamePrefs.OptionsAllowController, true);
        Frame(KeyCode.JoystickButton0, true);
        AssertInput(Jump, true, true, false);
        Frame(KeyCode.JoystickButton0, false);
        AssertInput(Jump, false, false, true);
    }

    [Fact]
    public void AxesPressAbove95AndReleaseBelow10()
    {
        // Held follows the value against 0.95 each frame, but pressed fires again only after a
        // drop below 0.10 has given released: 0.5 clears held silently, 0.96 holds without a new
        // press, 0.05 releases and 0.97 presses again.
        Frame("1st Axis +", 0.97f);
        AssertInput(LookUp, true, true, false);
        Frame("1st Axis +", 0.99f);
        AssertInput(LookUp, true, false, false);
        Frame("1st Axis +", 0.5f);
        AssertInput(LookUp, false, false, false);
        Frame("1st Axis +", 0.96f);
        AssertInput(LookUp, true, false, false);
        Frame("1st Axis +", 0.05f);
        AssertInput(LookUp, false, false, true);
        Frame("1st Axis +", 0.97f);
        AssertInput(LookUp, true, true, false);
    }

    [Fact]
    public void BlockedActionsKeepTheirLastStateUnlessWhitelisted()
    {
        Frame(KeyCode.W, true);
        // Back is whitelisted, so it keeps updating while Forward keeps reading held though W is
        // up.
        inputs.BlockInput(new[] { Back });
        Frame(KeyCode.S, true);
        Frame(KeyCode.W, false);
        AssertInput(Forward, true, false, false);
        AssertInput(Back, true, false, false);
        // With no whitelist Back is blocked too and stays held after S goes up.
        inputs.BlockInput();
        Frame(KeyCode.S, false);
        AssertInput(Back, true, false, false);
        // One frame after unblocking, both actions read as idle.
        inputs.UnblockInput();
        Frame(KeyCode.S, false);
        AssertInput(Forward, false, false, false);
        AssertInput(Back, false, false, false);
    }

    [Fact]
    public void RebindingFromAKeyClearsTheSameKeyElsewhereAndTellsTheWindow()
    {
        Input.SetKey(KeyCode.S, true);
        // Binding S to Forward takes it from Back, whose name turns to None, and the window shows
        // S for Forward.
        inputs.SetControlPrimary(KeyCode.S, Forward);
        Assert.Equal(KeyCode.S, inputs.inputKeysPrimary[Forward]);
        Assert.Equal(KeyCode.None, inputs.inputKeysPrimary[Back]);
        Assert.Equal("None", inputs.inputNamesPrimary[Back]);
        Assert.Equal("S", window.shownNames[Forward]);

        // With duplicates allowed, S may serve two actions at once.
        inputs.allowDuplicates = true;
        inputs.SetControlSecondary(KeyCode.S, Back);
        Assert.Equal(KeyCode.S, inputs.inputKeysSecondary[Back]);
        Assert.Equal(KeyCode.S, inputs.inputKeysPrimary[Forward]);
        Assert.Equal("S", window.shownNames[Back]);

        inputs.allowDuplicates = false;
        // With duplicates off again, binding S clears it from the other slots holding it, here
        // Forward's primary and Back's secondary.
        inputs.SetControlSecondary(KeyCode.S, Forward);
        Assert.Equal(KeyCode.None, inputs.inputKeysPrimary[Forward]);
        Assert.Equal(KeyCode.None, inputs.inputKeysSecondary[Back]);
        Assert.Equal(KeyCode.S, inputs.inputKeysSecondary[Forward]);
    }

    [Fact]
    public void RebindingFromShiftAloneAMouseButtonAJoystickButtonAndAnAxis()
    {
        Input.SetKey(KeyCode.RightShift, true);
        // KeyCode.None makes the binding come from what is held: RightShift alone binds
        // RightShift.
        inputs.SetControlPrimary(KeyCode.None, Forward);
        Assert.Equal(KeyCode.RightShift, inputs.inputKeysPrimary[Forward]);
        Input.SetKey(KeyCode.LeftShift, true);
        // LeftShift, held together with RightShift, binds to Back and clears Run's primary.
        inputs.SetControlPrimary(KeyCode.None, Back);
        Assert.Equal(KeyCode.LeftShift, inputs.inputKeysPrimary[Back]);
        Assert.Equal(KeyCode.None, inputs.inputKeysPrimary[Run]);
        Input.SetKey(KeyCode.RightShift, false);
        Input.SetKey(KeyCode.LeftShift, false);

        Input.SetKey(KeyCode.Mouse1, true);
        Input.SetKey(KeyCode.Mouse2, true);
        // With Mouse1 and Mouse2 both held, Mouse2 is bound and shown.
        inputs.SetControlSecondary(KeyCode.None, Forward);
        Assert.Equal(KeyCode.Mouse2, inputs.inputKeysSecondary[Forward]);
        Assert.Equal("Mouse2", window.shownNames[Forward]);
        Host.RunFrame(0.02f);
        Input.SetKey(KeyCode.Mouse1, false);
        Input.SetKey(KeyCode.Mouse2, false);

        // Event.current is set to an empty event first; with Joystick2Button3 and Joystick2Button5
        // held, Button3 is bound.
        Event.current = new Event();
        inputs.startKeyConfig();
        Input.SetKey(KeyCode.Joystick2Button3, true);
        Input.SetKey(KeyCode.Joystick2Button5, true);
        inputs.SetControlPrimary(KeyCode.None, Jump);
        Assert.Equal(KeyCode.Joystick2Button3, inputs.inputKeysPrimary[Jump]);
        Assert.Equal("Joystick2Button3", window.shownNames[Jump]);
        Input.SetKey(KeyCode.Joystick2Button3, false);
        Input.SetKey(KeyCode.Joystick2Button5, false);

        inputs.startKeyConfig();
        Input.SetAxis("2nd Axis +", 1f);
        // An axis binds as a joystick string, shown as Joy 2nd Axis «+»; action 1 loses its
        // joystick binding, becoming _ and inactive.
        inputs.SetControlPrimary(KeyCode.None, LookLeft);
        Assert.Equal("2nd Axis +", inputs.joystickStringPrimary[LookLeft]);
        Assert.Equal("Joy 2nd Axis \u00AB+\u00BB", window.shownNames[LookLeft]);
        Assert.False(inputs.joystickActivePrimary[1]);
        Assert.Equal("_", inputs.joystickStringPrimary[1]);
    }

    [Fact]
    public void EscapeNeverBinds()
    {
        // Escape is refused as a given key for either slot, and as the key of Event.current even
        // while a joystick button is held; Forward keeps W, its secondary stays None and the
        // window is never told.
        Input.SetKey(KeyCode.Escape, true);
        inputs.SetControlPrimary(KeyCode.Escape, Forward);
        inputs.SetControlSecondary(KeyCode.Escape, Forward);
        Input.SetKey(KeyCode.Escape, false);
        Event.current = new Event { keyCode = KeyCode.Escape };
        Input.SetKey(KeyCode.JoystickButton4, true);
        inputs.SetControlPrimary(KeyCode.None, Forward);
        Assert.Equal(KeyCode.W, inputs.inputKeysPrimary[Forward]);
        Assert.Equal(KeyCode.None, inputs.inputKeysSecondary[Forward]);
        Assert.Empty(window.shownNames);
    }
}
