/*
 * Keeps a rebindable input map for 42 game actions, each with a primary and a secondary slot that
 * can hold a KeyCode, an axis name, or both. The constructor allocates the per-action arrays, then
 * either loads the map from PlayerPrefs or rebuilds it from the static default tables and saves
 * it. On each call, MyUpdate turns the bindings into held, pressed and released flags, and
 * BlockInput can limit this to a whitelist of actions. During rebinding, SetControlPrimary or
 * SetControlSecondary captures whatever input is active, clears other slots that use the same
 * input, and passes the new label to ControlWindow.
 */
using UnityEngine;
using System;
using System.Text;

/// <summary>
/// All per-action arrays, static and instance, are indexed by action position, which is the order
/// of DescriptionString. Adding or moving an action means updating every static table at the same
/// position; otherwise ResetToDefaults and the capture methods read the wrong entry or run past the
/// end of a shorter table.
/// </summary>
public class CustomInputs
{
	
	/// <summary>
	/// Backing field for Instance, filled on the first read of that property.
	/// </summary>
	private static CustomInputs _instance;
	
	/// <summary>
	/// Receives ControlOnSet(index, label) after a successful capture in either SetControl method.
	/// The call has no null check, so this field has to be assigned before any capture runs.
	/// </summary>
	public NGuiWdwOptionsControls ControlWindow;
	
	/// <summary>
	/// Defines the action order and count: position i here is action i in every other table. Entry
	/// 15 is the literal "Mailbox" and the rest are enum names, which gives a KeyCount of 42.
	/// </summary>
	public static readonly string[] DescriptionString = new string[]
	{
		EnumControls.LookUp.ToString(),
		EnumControls.LookDown.ToString(),
		EnumControls.LookLeft.ToString(),
		EnumControls.LookRight.ToString(),
		EnumControls.Forward.ToString(),
		EnumControls.Back.ToString(),
		EnumControls.Left.ToString(),
		EnumControls.Right.ToString(),
		EnumControls.Run.ToString(),
		EnumControls.Jump.ToString(),
		EnumControls.Crouch.ToString(),
		EnumControls.ToggleCrouch.ToString(),
		EnumControls.Activate.ToString(),
		EnumControls.Drop.ToString(),
		EnumControls.Inventory.ToString(),
		"Mailbox",
		EnumControls.Map.ToString(),
		EnumControls.Chat.ToString(),
		EnumControls.FreeCameraMove.ToString(),
		EnumControls.Console.ToString(),
		EnumControls.Scoreboard.ToString(),
		EnumControls.Character.ToString(),
		EnumControls.Skills.ToString(),
		EnumControls.Quests.ToString(),
		EnumControls.Primary.ToString(),
		EnumControls.Secondary.ToString(),
		EnumControls.ToggleFlashlight.ToString(),
		EnumControls.PushToTalk.ToString(),
		EnumControls.HonkHorn.ToString(),
		EnumControls.Menu.ToString(),
		EnumControls.ScrollUp.ToString(),
		EnumControls.ScrollDown.ToString(),
		EnumControls.Creative.ToString(),
		EnumControls.God.ToString(),
		EnumControls.Fly.ToString(),
		EnumControls.SelectionFill.ToString(),
		EnumControls.SelectionClear.ToString(),
		EnumControls.SelectionSet.ToString(),
		EnumControls.Prefab.ToString(),
		EnumControls.DetachCamera.ToString(),
		EnumControls.ToggleDCMove.ToString(),
		EnumControls.LockFreeCamera.ToString()
	};
	
	/// <summary>
	/// Default primary keys by action position. The four look actions and ScrollUp and ScrollDown
	/// (positions 30 and 31) default to None because their primary default is an axis in
	/// sDefaultJoystickStrings_Primary.
	/// </summary>
	public static readonly KeyCode[] InputKeys_Primary_Defaults = new KeyCode[]
	{
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.W,
		KeyCode.S,
		KeyCode.A,
		KeyCode.D,
		KeyCode.LeftShift,
		KeyCode.Space,
		KeyCode.C,
		KeyCode.LeftControl,
		KeyCode.E,
		KeyCode.Q,
		KeyCode.Tab,
		KeyCode.R,
		KeyCode.M,
		KeyCode.T,
		KeyCode.LeftAlt,
		KeyCode.BackQuote,
		KeyCode.I,
		KeyCode.B,
		KeyCode.N,
		KeyCode.O,
		KeyCode.Mouse0,
		KeyCode.Mouse1,
		KeyCode.F,
		KeyCode.V,
		KeyCode.X,
		KeyCode.Escape,
		KeyCode.None,
		KeyCode.None,
		KeyCode.U,
		KeyCode.G,
		KeyCode.H,
		KeyCode.L,
		KeyCode.J,
		KeyCode.Z,
		KeyCode.K,
		KeyCode.P,
		KeyCode.LeftBracket,
		KeyCode.Alpha0
	};
	
	public static readonly string[] HeaderLabels = new string[]
	{
		@"$""[\ket\]\ ""=",
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		@"$$""'\sht\_'"" =",
		null,
		null,
		@"$""=\ate=""$,@""\plx+\uw=""$,@""\mns--\uw=""$,@""\eql:\uw=""$,",
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null,
		null
	};
	
	/// <summary>
	/// "_" marks a slot with no axis. Any other entry is an axis name passed to Input.GetAxis, and
	/// ResetToDefaults marks that slot joystick-active. Entries 0 to 3 give the look actions
	/// numbered axes, and entries 30 and 31 give the scroll actions the mouse wheel.
	/// </summary>
	private static readonly string[] sDefaultJoystickStrings_Primary = new string[]
	{
		"1st Axis +",
		"2nd Axis +",
		"3rd Axis +",
		"4th Axis +",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"MouseScrollWheel +",
		"MouseScrollWheel -",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
	};
	
	/// <summary>
	/// Default controller axes for the secondary slot. For example, LookUp (0) gets "X360
	/// RStickUp", Forward (4) gets "X360 LT" and Primary (24) gets "X360 Y"; "_" again means no
	/// axis.
	/// </summary>
	private static readonly string[] sDefaultJoystickStrings_Secondary = new string[]
	{
		"X360 RStickUp",
		"X360 RStickDown",
		"X360 DPadLeft",
		"X360 DPadRight",
		"X360 LT",
		"X360 RT",
		"X360 DPadUp",
		"X360 DPadDown",
		"_",
		"_",
		"_",
		"_",
		"_",
		"X360 LStickUp",
		"_",
		"_",
		"X360 LStickDown",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"X360 Y",
		"X360 B",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
		"_",
	};
	
	/// <summary>
	/// Gates most controller-axis captures per action in both SetControl methods. Every entry is
	/// true, so no action is excluded by it.
	/// </summary>
	private static readonly bool[] sShowAxisOnUI = new bool[]
	{
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
	};
	
	/// <summary>
	/// Only the first four entries, the look actions, are true. The numbered-axis captures in both
	/// SetControl methods are skipped for every other action.
	/// </summary>
	private static readonly bool[] sAllowNumberedAxes = new bool[]
	{
		true,
		true,
		true,
		true,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
	};
	
	/// <summary>
	/// Default secondary keys, mostly joystick buttons: for example, Jump (9) gets JoystickButton0
	/// and Menu (29) gets JoystickButton7. Actions whose secondary default is an axis keep None
	/// here.
	/// </summary>
	public static readonly KeyCode[] InputKeys_Secondary_Defaults = new KeyCode[]
	{
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.JoystickButton8,
		KeyCode.JoystickButton0,
		KeyCode.None,
		KeyCode.JoystickButton1,
		KeyCode.JoystickButton3,
		KeyCode.None,
		KeyCode.JoystickButton6,
		KeyCode.JoystickButton2,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.JoystickButton9,
		KeyCode.None,
		KeyCode.None,
		KeyCode.JoystickButton7,
		KeyCode.JoystickButton4,
		KeyCode.JoystickButton5,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
		KeyCode.None,
	};
	
	/// <summary>
	/// Public per-action flag for other code; it is false only for the four look actions.
	/// </summary>
	public static readonly bool[] bShowOnUI = new bool[]
	{
		false,
		false,
		false,
		false,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
	};
	
	/// <summary>
	/// Current key per action and slot, where KeyCode.None means no key is bound. A slot can hold a
	/// key and an axis at the same time, and MyUpdate checks both when it computes held state.
	/// </summary>
	public KeyCode[] inputKeysPrimary;
	public KeyCode[] inputKeysSecondary;
	
	/// <summary>
	/// Labels shown in the options UI. They are saved with the map and loaded exactly as saved, not
	/// rebuilt from the keys.
	/// </summary>
	public string[] inputNamesPrimary;
	public string[] inputNamesSecondary;
	
	/// <summary>
	/// Whether the slot's joystick string names an axis. Every writer in this class keeps this
	/// equal to joystickString != "_", and MyUpdate calls Input.GetAxis only when it is true.
	/// </summary>
	[HideInInspector]
	public bool[] joystickActivePrimary;
	[HideInInspector]
	public bool[] joystickActiveSecondary;
	
	/// <summary>
	/// Axis names passed to Input.GetAxis, or "_" when the slot has no axis.
	/// </summary>
	[HideInInspector]
	public string[] joystickStringPrimary;
	[HideInInspector]
	public string[] joystickStringSecondary;
	
	/// <summary>
	/// mouseAxisOn enables the four numbered-axis captures. mouseButtonsOn is overwritten to true
	/// at the start of both SetControl methods, so outside values do not persist into a capture.
	/// </summary>
	public bool mouseAxisOn = true;
	public bool mouseButtonsOn = true;
	
	/// <summary>
	/// When true, both duplicate checks return at once, so one key or axis can drive several
	/// actions and both slots of one action.
	/// </summary>
	public bool allowDuplicates;
	
	/// <summary>
	/// Held state for each action, as of the latest MyUpdate call.
	/// </summary>
	[HideInInspector]
	public bool[] isInput;
	/// <summary>
	/// True only on the call where a press starts, either from a key-down edge or from an axis
	/// crossing above 0.95 while its press is armed.
	/// </summary>
	[HideInInspector]
	public bool[] isInputDown;
	/// <summary>
	/// True only on the call where a release is seen, either from a key-up edge or from an owed
	/// axis release dropping below 0.1.
	/// </summary>
	[HideInInspector]
	public bool[] isInputUp;
	
	/// <summary>
	/// axisPressArmed is true when the next axis reading above 0.95 may report a press; the
	/// constructor starts every entry armed.
	/// </summary>
	private bool[] axisPressArmed;
	/// <summary>
	/// axisReleaseOwed is true once an axis has gone above 0.95 and its release has not yet been
	/// reported.
	/// </summary>
	private bool[] axisReleaseOwed;
	
	/// <summary>
	/// While set, MyUpdate skips every action whose index is not in inputWhiteList. Skipped actions
	/// keep their held value, and their pressed and released values are cleared.
	/// </summary>
	private bool blockInput;
	
	/// <summary>
	/// Action indexes that are still processed while blockInput is set; null lets no action
	/// through.
	/// </summary>
	private int[] inputWhiteList = null;
	
	#region Accessors
	
	/// <summary>
	/// Derived from DescriptionString, so every per-action table must hold at least this many
	/// entries; all loops index from 0 to KeyCount - 1.
	/// </summary>
	public static int KeyCount
	{
		get
		{
			return DescriptionString.Length;
		}
	}
	
	/// <summary>
	/// Creates the shared instance on first read. This runs the constructor, which loads or resets
	/// the stored key map at that moment. An instance built directly with new has its own arrays,
	/// which Instance does not see.
	/// </summary>
	public static CustomInputs Instance
	{
		get
		{
			if (_instance == null)
			{
			    _instance = new CustomInputs();
			}
			return _instance;
		}
	}
	
	#endregion Accessors
	
	/// <summary>
	/// Every per-action array is allocated before InitialiseInputConfig runs, because both its
	/// reset path and its load path write into these arrays by index. Moving the allocations below
	/// that call would throw on the first indexed write.
	/// </summary>
	public CustomInputs()
	{
		inputNamesPrimary = new string[CustomInputs.KeyCount];
		inputKeysPrimary = new KeyCode[CustomInputs.KeyCount];
		joystickActivePrimary = new bool[CustomInputs.KeyCount];
		joystickStringPrimary = new string[CustomInputs.KeyCount];
		
		inputNamesSecondary = new string[CustomInputs.KeyCount];
		inputKeysSecondary = new KeyCode[CustomInputs.KeyCount];
		joystickActiveSecondary = new bool[CustomInputs.KeyCount];
		joystickStringSecondary = new string[CustomInputs.KeyCount];
		
		inpSetPrimary = new bool[CustomInputs.KeyCount];
		inpSetSecondary = new bool[CustomInputs.KeyCount];
		
		axisPressArmed = new bool[CustomInputs.KeyCount];
		axisReleaseOwed = new bool[CustomInputs.KeyCount];
		isInput = new bool[CustomInputs.KeyCount];
		isInputDown = new bool[CustomInputs.KeyCount];
		isInputUp = new bool[CustomInputs.KeyCount];
		
		InitialiseInputConfig();
		
		// Runs after loading, so these flags always start fresh: every action starts released,
		// armed for an axis press, with no release owed, and open for capture. None of these flags
		// are saved.
		for (int i = 0; i < CustomInputs.KeyCount; i++)
		{
			isInput[i] = false;
			isInputDown[i] = false;
			isInputUp[i] = false;
			
			axisPressArmed[i] = true;
			
			axisReleaseOwed[i] = false;

			inpSetPrimary[i] = true;
		}
	}
	
	/// <summary>
	/// Copies the static default tables into both slots of every action, marks a slot
	/// joystick-active when its default string is not "_", builds the labels, then saves. Example:
	/// LookUp (0) gets primary key None with axis "1st Axis +", labelled "1st Axis +", and
	/// secondary key None with axis "X360 RStickUp", labelled "xBox RStickUp".
	/// </summary>
	public void ResetToDefaults()
	{
		Log.Out("Resetting GamePrefs KeyConfig to defaults...");
		for (int i = 0; i < CustomInputs.KeyCount; i++)
		{
			inputKeysPrimary[i] = CustomInputs.InputKeys_Primary_Defaults[i];
			
			joystickStringPrimary[i] = CustomInputs.sDefaultJoystickStrings_Primary[i];
			// Activity is derived from the placeholder, which keeps joystickActive consistent with
			// the string just assigned.
			joystickActivePrimary[i] = CustomInputs.sDefaultJoystickStrings_Primary[i] != "_";
			
			// An axis name takes precedence for the label. Forward (4) has no default primary
			// axis, so its label comes from the name of KeyCode.W.
			inputNamesPrimary[i] = joystickActivePrimary[i] ? GetStringDisplayName(CustomInputs.sDefaultJoystickStrings_Primary[i].ToString()) : GetStringDisplayName(CustomInputs.InputKeys_Primary_Defaults[i].ToString());
			
			
			inputKeysSecondary[i] = CustomInputs.InputKeys_Secondary_Defaults[i];
			
			joystickStringSecondary[i] = CustomInputs.sDefaultJoystickStrings_Secondary[i];
			joystickActiveSecondary[i] = CustomInputs.sDefaultJoystickStrings_Secondary[i] != "_";
			
			inputNamesSecondary[i] = !joystickActiveSecondary[i] ? GetStringDisplayName(CustomInputs.InputKeys_Secondary_Defaults[i].ToString()) : GetStringDisplayName(CustomInputs.sDefaultJoystickStrings_Secondary[i].ToString());
		}
		
		// Saving here means a reset also overwrites the stored map, so the next
		// InitialiseInputConfig finds every entry present.
		SaveKeyConfig();
	}

	/// <summary>
	/// Loads the six stored strings into the arrays, or falls back to ResetToDefaults when the
	/// stored data does not match the current action list.
	/// </summary>
	private void InitialiseInputConfig()
	{
		Log.Out("Init InputConfig");
		// PlayerPrefs.GetString returns an empty string for a missing entry, which splits into 1
		// part and fails the count. Each saved item is followed by '*', so 42 names split into 43
		// parts with the last one empty, and 43 - 1 = 42 passes. A list saved for a different
		// action count resets to defaults; only the names entry is counted.
		if (!PlayerPrefs.HasKey("KeyConfigKeyCodesPrimary") || !PlayerPrefs.HasKey("KeyConfigKeyCodesSecondary") || PlayerPrefs.GetString("KeyConfigNamesPrimary").Split('*').Length-1 != CustomInputs.KeyCount)
		{
			ResetToDefaults();
			return;
		}
		Log.Out("Loading InputConfig from GamePrefs");
		string[] keyCodesPrimary = PlayerPrefs.GetString("KeyConfigKeyCodesPrimary").Split('*');
		
		// These assignments replace the arrays built in the constructor with the split results.
		// The results are one entry longer than KeyCount because of the trailing empty part, and
		// only the first KeyCount entries are used.
		joystickStringPrimary = PlayerPrefs.GetString("KeyConfigJoystickStringsPrimary").Split('*');

		inputNamesPrimary = PlayerPrefs.GetString("KeyConfigNamesPrimary").Split('*');

		string[] keyCodesSecondary = PlayerPrefs.GetString("KeyConfigKeyCodesSecondary").Split('*');
		
		joystickStringSecondary = PlayerPrefs.GetString("KeyConfigJoystickStringsSecondary").Split('*');

		inputNamesSecondary = PlayerPrefs.GetString("KeyConfigNamesSecondary").Split('*');
		
		for (int i = 0; i < CustomInputs.KeyCount; i++)
		{
			int keyValue;
			// A value that fails to parse leaves keyValue at 0, which casts to KeyCode.None. A
			// damaged entry therefore unbinds that key instead of throwing.
			Int32.TryParse(keyCodesPrimary[i], out keyValue);
			inputKeysPrimary[i] = (KeyCode)keyValue;

			int keyValueSecondary;
			Int32.TryParse(keyCodesSecondary[i], out keyValueSecondary);
			inputKeysSecondary[i] = (KeyCode)keyValueSecondary;
			
			// Joystick activity is not stored; it is rebuilt from whether the saved string is the
			// "_" placeholder.
			if (joystickStringPrimary[i] == "_")
			{
				joystickActivePrimary[i] = false;
			}
			else
			{
				joystickActivePrimary[i] = true;
			}
			
			if (joystickStringSecondary[i] == "_")
			{
				joystickActiveSecondary[i] = false;
			}
			else
			{
				joystickActiveSecondary[i] = true;
			}
			
		}
	}
	
	/// <summary>
	/// Writes each per-action array as one PlayerPrefs string, each entry followed by '*', in the
	/// order and count that InitialiseInputConfig expects. Key codes are stored as integers, so
	/// after a reset the primary codes begin "0*0*0*0*", because KeyCode.None is 0 for the four
	/// look actions.
	/// </summary>
	public void SaveKeyConfig()
	{
		Log.Out("Saving GamePrefs KeyConfig");

		StringBuilder sbKeyCodesPrimary = new StringBuilder();
		StringBuilder sbJoyStringsPrimary = new StringBuilder();
		StringBuilder sbNamesPrimary = new StringBuilder();

		StringBuilder sbKeyCodesSecondary = new StringBuilder();
		StringBuilder sbJoyStringsSecondary = new StringBuilder();
		StringBuilder sbNamesSecondary = new StringBuilder();
		
		for (int i = 0; i < CustomInputs.KeyCount; i++)
		{
			sbKeyCodesPrimary.Append((int)inputKeysPrimary[i] + "*");
			// Joystick strings and labels must not contain '*', because that character is the
			// separator and would split into an extra entry on load.
			sbJoyStringsPrimary.Append(joystickStringPrimary[i] + "*");
			sbNamesPrimary.Append(inputNamesPrimary[i].ToString() + "*");

			sbKeyCodesSecondary.Append((int)inputKeysSecondary[i] + "*");
			sbJoyStringsSecondary.Append(joystickStringSecondary[i] + "*");
			sbNamesSecondary.Append(inputNamesSecondary[i].ToString() + "*");
		}
		
		// SetString only updates Unity's preference store. Nothing here calls PlayerPrefs.Save, so
		// the write to disk follows Unity's own timing.
		PlayerPrefs.SetString("KeyConfigKeyCodesPrimary", sbKeyCodesPrimary.ToString());
		PlayerPrefs.SetString("KeyConfigJoystickStringsPrimary", sbJoyStringsPrimary.ToString());
		PlayerPrefs.SetString("KeyConfigNamesPrimary", sbNamesPrimary.ToString());
		
		PlayerPrefs.SetString("KeyConfigKeyCodesSecondary", sbKeyCodesSecondary.ToString());
		PlayerPrefs.SetString("KeyConfigJoystickStringsSecondary", sbJoyStringsSecondary.ToString());
		PlayerPrefs.SetString("KeyConfigNamesSecondary", sbNamesSecondary.ToString());
	}
	
	/// <summary>
	/// Blocks every action except those whose indexes appear in _whiteList. The array is kept by
	/// reference, so later changes to it affect MyUpdate, and a new call replaces the previous
	/// whitelist.
	/// </summary>
	public void BlockInput(int[] _whiteList = null)
	{
	    inputWhiteList = _whiteList;
	    blockInput = true;
	}

    /// <summary>
    /// Clears both the flag and the whitelist, so the next MyUpdate processes every action again.
    /// </summary>
    public void UnblockInput()
    {
        inputWhiteList = null;
        blockInput = false;
    }
	
	/// <summary>
	/// Each call rewrites isInput, isInputDown and isInputUp for every action. Keys use Unity's
	/// GetKey, GetKeyDown and GetKeyUp; an axis counts as held above 0.95 and as released below
	/// 0.1, and axisPressArmed and axisReleaseOwed carry the edge state between calls. Trigger
	/// example: 0 to 0.97 gives held and pressed; 0.98 on the next call gives held only; 0.5 gives
	/// neither; 0.05 gives released and re-arms the press.
	/// </summary>
	public void MyUpdate()
	{
		// Read on every call, so changing the option takes effect on the next update. When it is
		// false, secondary keys are ignored for held, pressed and released, and secondary axes are
		// ignored for held and pressed.
		bool isControllerAllowed = GamePrefs.GetBool(EnumGamePrefs.OptionsAllowController);
		for (int inputIndex = 0; inputIndex < CustomInputs.KeyCount; inputIndex++)
		{
            // An action outside the whitelist skips the rest of the loop body. Its axisPressArmed
            // and axisReleaseOwed values therefore stay frozen until input is unblocked.
            if (blockInput)
		    {
		        bool isAllowed = false;

		        // A null whitelist lets nothing through, so BlockInput() with no argument blocks
		        // every action.
		        if (inputWhiteList != null)
		        {
		            for (int wl = 0; wl < inputWhiteList.Length; wl++)
		            {
		                if (inputWhiteList[wl] == inputIndex)
		                {
		                    isAllowed = true;
		                    break;
		                }
		            }
		        }

		        if (!isAllowed)
		        {
		            // A blocked action keeps its held state, but its press and release last one frame.
		            isInputDown[inputIndex] = false;
		            isInputUp[inputIndex] = false;
		            continue;
		        }
		    }

            // An action is held if any of its sources is active: the primary key; the primary axis
            // above 0.95; and, only with controllers allowed, the secondary key or the secondary
            // axis above 0.95. Because && short-circuits, GetAxis is never called for a slot whose
            // string is "_".
            if (Input.GetKey(inputKeysPrimary[inputIndex]) || (joystickActivePrimary[inputIndex] && Input.GetAxis(joystickStringPrimary[inputIndex]) > 0.95f)
				|| (isControllerAllowed && (Input.GetKey(inputKeysSecondary[inputIndex]) || (joystickActiveSecondary[inputIndex] && Input.GetAxis(joystickStringSecondary[inputIndex]) > 0.95f))))	
				{
				isInput[inputIndex] = true;
			}
			else
			{
				isInput[inputIndex] = false;
			}
			
			// Key presses use Unity's own per-frame edge. Axes have no such edge, so it is built
			// from axisPressArmed below.
			if (Input.GetKeyDown(inputKeysPrimary[inputIndex]) || (isControllerAllowed && Input.GetKeyDown(inputKeysSecondary[inputIndex])))
			{
				isInputDown[inputIndex] = true;
			}
			else
			{
				isInputDown[inputIndex] = false;
			}
			
			// A press from an axis is reported only while axisPressArmed is true, and the same
			// step disarms it. Holding the axis above 0.95 on later calls therefore leaves
			// isInputDown false.
			if ((joystickActivePrimary[inputIndex] && Input.GetAxis(joystickStringPrimary[inputIndex]) > 0.95f)
			    || (isControllerAllowed && joystickActiveSecondary[inputIndex] && Input.GetAxis(joystickStringSecondary[inputIndex]) > 0.95f))
			{
				// Exactly one of these two branches runs, because the first does not change
				// axisPressArmed. Either the press stays false because it was already reported, or
				// this call reports it.
				if (!axisPressArmed[inputIndex])
				{
					isInputDown[inputIndex] = false;
				}
				
				if (axisPressArmed[inputIndex])
				{
					isInputDown[inputIndex] = true;
					axisPressArmed[inputIndex] = false;
				}
			}
			
			// Re-arming needs every active axis of the action to read below 0.1. This block
			// handles both slots active, and the next two handle a single active slot. Readings
			// between 0.1 and 0.95 neither press nor re-arm, so an axis hovering near one
			// threshold does not produce repeated presses.
			if (!axisPressArmed[inputIndex])
			{				
				if (joystickActivePrimary[inputIndex] && Input.GetAxis(joystickStringPrimary[inputIndex]) < 0.1f)
				{
					if (joystickActiveSecondary[inputIndex])
					{
						if (Input.GetAxis(joystickStringSecondary[inputIndex]) < 0.1f)
						{
							isInputDown[inputIndex] = false;
							
							axisPressArmed[inputIndex] = true;
						}
					}
				}
			}

			if (!axisPressArmed[inputIndex])
			{
				if (!joystickActivePrimary[inputIndex] && joystickActiveSecondary[inputIndex] && Input.GetAxis(joystickStringSecondary[inputIndex]) < 0.1f)
				{
					isInputDown[inputIndex] = false;
					
					axisPressArmed[inputIndex] = true;
				}
			}
			
			if (!axisPressArmed[inputIndex])
			{
				if (!joystickActiveSecondary[inputIndex] && joystickActivePrimary[inputIndex] && Input.GetAxis(joystickStringPrimary[inputIndex]) < 0.1f)
				{
					isInputDown[inputIndex] = false;
					
					axisPressArmed[inputIndex] = true;
				}
			}
			
			// Key release edges come straight from GetKeyUp; the axis blocks below may then
			// override isInputUp for the same action.
			if (Input.GetKeyUp(inputKeysPrimary[inputIndex]) || (isControllerAllowed && Input.GetKeyUp(inputKeysSecondary[inputIndex])))
			{
				isInputUp[inputIndex] = true;
			}
			else
			{
				isInputUp[inputIndex] = false;
			}
			
			// While an active axis is above 0.95, isInputUp is kept false, and the first such call
			// records in axisReleaseOwed that a release must be reported once the axis drops.
			if ((joystickActivePrimary[inputIndex] && Input.GetAxis(joystickStringPrimary[inputIndex]) > 0.95f) 
			    || (isControllerAllowed && joystickActiveSecondary[inputIndex] && Input.GetAxis(joystickStringSecondary[inputIndex]) > 0.95f))
			{
				if (axisReleaseOwed[inputIndex])
				{
					isInputUp[inputIndex] = false;
				}
				
				if (!axisReleaseOwed[inputIndex])
				{
					isInputUp[inputIndex] = false;
					
					axisReleaseOwed[inputIndex] = true;
				}
			}
			
			// Mirrors the re-arm cases above. With both axes active, both must read below 0.1
			// before the owed release is reported; the two blocks after this handle one active
			// axis each. Reporting clears axisReleaseOwed, so isInputUp is true for a single call.
			if (axisReleaseOwed[inputIndex])
			{				
				if (joystickActivePrimary[inputIndex])
				{
					if (Input.GetAxis(joystickStringPrimary[inputIndex]) < 0.1f)
					{
						if (joystickActiveSecondary[inputIndex])
						{
							if (Input.GetAxis(joystickStringSecondary[inputIndex]) < 0.1f)
							{
								isInputUp[inputIndex] = true;
								
								axisReleaseOwed[inputIndex] = false;
							}
						}
					}
				}
			}
			
			if (axisReleaseOwed[inputIndex])
			{				
				if (!joystickActivePrimary[inputIndex] && joystickActiveSecondary[inputIndex])
				{
					if (Input.GetAxis(joystickStringSecondary[inputIndex]) < 0.1f)
					{
						isInputUp[inputIndex] = true;
						
						axisReleaseOwed[inputIndex] = false;
					}
				}
			}
			
			if (axisReleaseOwed[inputIndex])
			{				
				if (!joystickActiveSecondary[inputIndex] && joystickActivePrimary[inputIndex] && Input.GetAxis(joystickStringPrimary[inputIndex]) < 0.1f)
				{
					isInputUp[inputIndex] = true;
					
					axisReleaseOwed[inputIndex] = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Per-action capture flags: true lets the joystick-button and axis steps of the SetControl
	/// methods bind, and false blocks them. The constructor and startKeyConfig set every
	/// inpSetPrimary entry to true; inpSetSecondary is written only by the duplicate checks.
	/// </summary>
	private bool[] inpSetPrimary;
	private bool[] inpSetSecondary;

	/// <summary>
	/// Reopens capture for every action. Run it before a rebinding session, because each capture
	/// closes the joystick and axis steps for its action.
	/// </summary>
	public void startKeyConfig()
	{
		for (int i = 0; i < CustomInputs.KeyCount; i++)
		{
			inpSetPrimary[i] = true;
		}
	}
	
	/// <summary>
	/// Captures a new primary binding for action index from whatever is active during this call,
	/// updating the key, axis string, joystick flag and label together. Sources are tried in a
	/// fixed order: keyboard, mouse buttons, joystick buttons, numbered axes, scroll wheel, then
	/// controller axes. The keyboard and mouse steps ignore inpSetPrimary and always overwrite.
	/// Every later step needs inpSetPrimary still true, so the first of those to fire wins and
	/// blocks the rest until startKeyConfig.
	/// </summary>
	public void SetControlPrimary(KeyCode currentKeyCode, int index)
	{
		// Both shift keys are polled directly, so a shift press is captured even when
		// currentKeyCode is None.
		bool shiftDown = Input.GetKey(KeyCode.LeftShift);
		bool rightShiftDown = Input.GetKey(KeyCode.RightShift);
		bool checkControlCombo = shiftDown || rightShiftDown;

		// Forced on at every call, so the mouse-button and scroll-wheel captures below always run,
		// whatever value callers set.
		mouseButtonsOn = true;

		bool waskey = false;

		// Holding Escape cancels the keyboard capture. Later steps check Escape separately:
		// through currentKeyCode for mouse buttons, and through Event.current.keyCode for the
		// rest.
		if (Input.anyKeyDown && !Input.GetKey(KeyCode.Escape))
		{
			if (currentKeyCode != KeyCode.None || checkControlCombo)
			{
				// Example: with currentKeyCode None and only right shift held, shiftDown is false
				// and checkControlCombo is true, so RightShift is stored. With both shifts held,
				// LeftShift is stored. Any other currentKeyCode is stored as given.
				inputKeysPrimary[index] = currentKeyCode == KeyCode.None ? (!checkControlCombo ? KeyCode.None : (!shiftDown ? KeyCode.RightShift : KeyCode.LeftShift)) : currentKeyCode;

				inpSetPrimary[index] = false;
				
				// Keyboard and mouse labels use the raw KeyCode name, while the joystick-button
				// step passes its name through GetStringDisplayName.
				inputNamesPrimary[index] = inputKeysPrimary[index].ToString();
				// Clearing the axis makes the slot key-only, so MyUpdate stops reading the
				// previous axis.
				joystickActivePrimary[index] = false;
				joystickStringPrimary[index] = "_";
				
				// Runs after the slot is written, so the check can spare this exact slot while
				// clearing every other slot that holds the same key.
				DuplicateKeyPrimaryCheck(inputKeysPrimary[index], index, 1);
                waskey = true;
			}
		}
		
		// Runs even when the keyboard step has already bound a key in this call; a held mouse
		// button then overwrites it. With several buttons held, the highest-numbered one is kept.
		if (mouseButtonsOn)
		{
			// Mouse0 + m maps mouse button m to KeyCode.Mouse0 through Mouse5, for m from 0 to 5.
			int offset = (int)KeyCode.Mouse0;

			for (int m = 0; m < 6; m++) 
			{
				// GetMouseButton reports a held button, not only the click, so any button that is
				// down during the call is captured.
				if (Input.GetMouseButton (m) && currentKeyCode != KeyCode.Escape) 
				{
					inputKeysPrimary[index] = (KeyCode)(offset + m);

					inpSetPrimary[index] = false;

					inputNamesPrimary[index] = inputKeysPrimary[index].ToString();
					joystickActivePrimary[index] = false;
					joystickStringPrimary[index] = "_";
					
					DuplicateKeyPrimaryCheck(inputKeysPrimary[index], index, 1);
                    waskey = true;
				}
			}
		}

		// Scans joystick-button KeyCodes from JoystickButton0 up to, but not including,
		// Joystick3Button19. The first match clears inpSetPrimary, so the lowest-numbered held
		// button is the one kept.
		for (int k = (int)KeyCode.JoystickButton0; k < (int)KeyCode.Joystick3Button19; k++)
		{
			if (Input.GetKey((KeyCode)k) && inpSetPrimary[index])
			{
				// Event.current is set only while Unity dispatches GUI events. Any step that
				// reaches an Event.current check therefore needs this method to be called from GUI
				// event handling.
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysPrimary[index] = (KeyCode)k;

					inpSetPrimary[index] = false;
					
					inputNamesPrimary[index] = GetStringDisplayName(inputKeysPrimary[index].ToString());
					joystickActivePrimary[index] = false;
					joystickStringPrimary[index] = "_";
					
					DuplicateKeyPrimaryCheck(inputKeysPrimary[index], index, 1);
                    waskey = true;
				}
			}
		}

		// mouseAxisOn gates only the four numbered-axis captures, and sAllowNumberedAxes limits
		// those to the first four actions.
		if (mouseAxisOn)
		{
			if (sAllowNumberedAxes[index])
			{
				// Requires a reading of exactly 1, a full deflection, unlike the threshold
				// comparisons the controller captures use.
				if (Input.GetAxis("1st Axis +") == 1f && inpSetPrimary[index] && Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysPrimary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActivePrimary[index] = true;
					joystickStringPrimary[index] = "1st Axis +";
					inputNamesPrimary[index] = "Joy 1st Axis \u00AB+\u00BB";
					
					// Axis bindings are deduplicated by joystick string rather than by KeyCode,
					// because the key has just been set to None.
					DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
                    waskey = true;
				}
			}

			if (sAllowNumberedAxes[index])
			{
				if (Input.GetAxis("2nd Axis +") == 1f && inpSetPrimary[index])
				{
					if (Event.current.keyCode != KeyCode.Escape)
					{
						inputKeysPrimary[index] = KeyCode.None;
						inpSetPrimary[index] = false;
						
						joystickActivePrimary[index] = true;
						joystickStringPrimary[index] = "2nd Axis +";
						inputNamesPrimary[index] = "Joy 2nd Axis \u00AB+\u00BB";
						
						DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
                        waskey = true;
					}
				}
			}

			if (sAllowNumberedAxes[index])
			{
				if (Input.GetAxis("3rd Axis +") == 1f && inpSetPrimary[index])
				{
					if (Event.current.keyCode != KeyCode.Escape)
					{
						inputKeysPrimary[index] = KeyCode.None;
						inpSetPrimary[index] = false;
						
						joystickActivePrimary[index] = true;
						joystickStringPrimary[index] = "3rd Axis +";
						inpSetPrimary[index] = false;
						inputNamesPrimary[index] = "Joy 3rd Axis \u00AB+\u00BB";
						
						DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
                        waskey = true;
					}
				}
			}

			if (sAllowNumberedAxes[index])
			{
				if (Input.GetAxis("4th Axis +") == 1f && inpSetPrimary[index])
				{
					if (Event.current.keyCode != KeyCode.Escape)
					{
						inputKeysPrimary[index] = KeyCode.None;
						inpSetPrimary[index] = false;
						
						joystickActivePrimary[index] = true;
						joystickStringPrimary[index] = "4th Axis +";
						inputNamesPrimary[index] = "Joy 4th Axis \u00AB+\u00BB";
						
						DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
                        waskey = true;
					}
				}
			}
		}
		
		if (mouseButtonsOn)
		{
			// Capture accepts any positive scroll reading, while MyUpdate counts a scroll axis as
			// held only above 0.95.
			if (Input.GetAxis("MouseScrollWheel +") > 0 && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysPrimary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActivePrimary[index] = true;
					joystickStringPrimary[index] = "MouseScrollWheel +";
					inpSetPrimary[index] = false;
					inputNamesPrimary[index] = "Mouse Scroll Up";
					
					DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
                    waskey = true;
				}
			}
			
			if (Input.GetAxis("MouseScrollWheel -") > 0 && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysPrimary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActivePrimary[index] = true;
					joystickStringPrimary[index] = "MouseScrollWheel -";
					inpSetPrimary[index] = false;
					inputNamesPrimary[index] = "Mouse Scroll Down";
					
					DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
                    waskey = true;
				}
			}
		}
		
		// LT and DPadDown are captured above 0.5 without the sShowAxisOnUI gate. RT and DPadUp use
		// 0.5 with the gate, and the remaining controller captures use 0.8 with the gate.
		if (Input.GetAxis("X360 LT") > 0.5f && inpSetPrimary[index])
		{
			if (Event.current.keyCode != KeyCode.Escape)
			{
				inputKeysPrimary[index] = KeyCode.None;
				inpSetPrimary[index] = false;
				
				joystickActivePrimary[index] = true;
				joystickStringPrimary[index] = "X360 LT";
				// Controller labels go through GetStringDisplayName, so "X360 LT" is shown as
				// "xBox LT".
				inputNamesPrimary[index] = GetStringDisplayName(joystickStringPrimary[index]);
				
				DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
				waskey = true;
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 RT") > 0.5f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysPrimary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActivePrimary[index] = true;
					joystickStringPrimary[index] = "X360 RT";
					inputNamesPrimary[index] = GetStringDisplayName(joystickStringPrimary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
					waskey = true;
				}
			}
		}

		// The same capture as the blocks around it, written as one condition. The && order still
		// reads Event.current only after the axis reading passes and the slot is still open.
		if (sShowAxisOnUI[index] && Input.GetAxis("X360 DPadUp") > 0.5f && inpSetPrimary[index] && Event.current.keyCode != KeyCode.Escape)
		{
			inputKeysPrimary[index] = KeyCode.None;
			inpSetPrimary[index] = false;
			
			joystickActivePrimary[index] = true;
			joystickStringPrimary[index] = "X360 DPadUp";
			inputNamesPrimary[index] = GetStringDisplayName(joystickStringPrimary[index]);
			
			DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
			waskey = true;
		}

		if (Input.GetAxis("X360 DPadDown") > 0.5f && inpSetPrimary[index])
		{
			if (Event.current.keyCode != KeyCode.Escape)
			{
				inputKeysPrimary[index] = KeyCode.None;
				inpSetPrimary[index] = false;
				
				joystickActivePrimary[index] = true;
				joystickStringPrimary[index] = "X360 DPadDown";
				inputNamesPrimary[index] = GetStringDisplayName(joystickStringPrimary[index]);
				
				DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
				waskey = true;
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 DPadLeft") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysPrimary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActivePrimary[index] = true;
					joystickStringPrimary[index] = "X360 DPadLeft";
					inputNamesPrimary[index] = GetStringDisplayName(joystickStringPrimary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
					waskey = true;
				}
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 DPadRight") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysPrimary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActivePrimary[index] = true;
					joystickStringPrimary[index] = "X360 DPadRight";
					inputNamesPrimary[index] = GetStringDisplayName(joystickStringPrimary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
					waskey = true;
				}
			}
		}

		if (sShowAxisOnUI[index])
		{
			// Each stick direction is its own axis name, so up and down on one stick are separate
			// bindings, and the string duplicate check treats them as different inputs.
			if (Input.GetAxis("X360 RStickUp") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysPrimary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActivePrimary[index] = true;
					joystickStringPrimary[index] = "X360 RStickUp";
					inputNamesPrimary[index] = GetStringDisplayName(joystickStringPrimary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
					waskey = true;
				}
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 RStickDown") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysPrimary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActivePrimary[index] = true;
					joystickStringPrimary[index] = "X360 RStickDown";
					inputNamesPrimary[index] = GetStringDisplayName(joystickStringPrimary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
					waskey = true;
				}
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 RStickLeft") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysPrimary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActivePrimary[index] = true;
					joystickStringPrimary[index] = "X360 RStickLeft";
					inputNamesPrimary[index] = GetStringDisplayName(joystickStringPrimary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
					waskey = true;
				}
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 RStickRight") > 0.8f && inpSetPrimary[index] && Event.current.keyCode != KeyCode.Escape)
			{
				inputKeysPrimary[index] = KeyCode.None;
				inpSetPrimary[index] = false;
				
				joystickActivePrimary[index] = true;
				joystickStringPrimary[index] = "X360 RStickRight";
				inputNamesPrimary[index] = GetStringDisplayName(joystickStringPrimary[index]);
				
				DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
				waskey = true;
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 LStickUp") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysPrimary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActivePrimary[index] = true;
					joystickStringPrimary[index] = "X360 LStickUp";
					inputNamesPrimary[index] = GetStringDisplayName(joystickStringPrimary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
					waskey = true;
				}
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 LStickDown") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysPrimary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActivePrimary[index] = true;
					joystickStringPrimary[index] = "X360 LStickDown";
					inputNamesPrimary[index] = GetStringDisplayName(joystickStringPrimary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
					waskey = true;
				}
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 LStickLeft") > 0.8f && inpSetPrimary[index] && Event.current.keyCode != KeyCode.Escape)
			{
				inputKeysPrimary[index] = KeyCode.None;
				inpSetPrimary[index] = false;
				
				joystickActivePrimary[index] = true;
				joystickStringPrimary[index] = "X360 LStickLeft";
				inputNamesPrimary[index] = GetStringDisplayName(joystickStringPrimary[index]);
				
				DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
				waskey = true;
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 LStickRight") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysPrimary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActivePrimary[index] = true;
					joystickStringPrimary[index] = "X360 LStickRight";
					inputNamesPrimary[index] = GetStringDisplayName(joystickStringPrimary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
					waskey = true;
				}
			}
		}

		if (sShowAxisOnUI[index])
		{
			// "X360 A" has no case in GetStringDisplayName, so its label stays "X360 A"; the same
			// holds for "X360 X".
			if (Input.GetAxis("X360 A") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysPrimary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActivePrimary[index] = true;
					joystickStringPrimary[index] = "X360 A";
					inputNamesPrimary[index] = GetStringDisplayName(joystickStringPrimary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
					waskey = true;
				}
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 B") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysPrimary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActivePrimary[index] = true;
					joystickStringPrimary[index] = "X360 B";
					inputNamesPrimary[index] = GetStringDisplayName(joystickStringPrimary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
					waskey = true;
				}
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 X") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysPrimary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActivePrimary[index] = true;
					joystickStringPrimary[index] = "X360 X";
					inputNamesPrimary[index] = GetStringDisplayName(joystickStringPrimary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
					waskey = true;
				}
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 Y") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysPrimary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActivePrimary[index] = true;
					joystickStringPrimary[index] = "X360 Y";
					inputNamesPrimary[index] = GetStringDisplayName(joystickStringPrimary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringPrimary[index], index, 1);
					waskey = true;
				}
			}
		}
        // ControlOnSet is called once per call of this method, only when at least one step wrote a
        // binding, and with the label left after all steps have run.
        if (waskey)
        {
            ControlWindow.ControlOnSet(index, inputNamesPrimary[index]);
        }
    }
	
	
	/// <summary>
	/// Uses the same capture order, thresholds and gates as SetControlPrimary but writes the
	/// secondary arrays. It reads and clears inpSetPrimary rather than inpSetSecondary, so a
	/// capture in either slot of an action closes the joystick and axis steps of both slots until
	/// startKeyConfig.
	/// </summary>
	public void SetControlSecondary(KeyCode currentKeyCode, int index)
	{
		bool shiftDown = Input.GetKey(KeyCode.LeftShift);
		bool rightShiftDown = Input.GetKey(KeyCode.RightShift);
		bool checkControlCombo = shiftDown || rightShiftDown;

		mouseButtonsOn = true;
		
		bool waskey = false;

		if (Input.anyKeyDown && !Input.GetKey(KeyCode.Escape))
		{
			if (currentKeyCode != KeyCode.None || checkControlCombo)
			{
				inputKeysSecondary[index] = currentKeyCode == KeyCode.None ? (!checkControlCombo ? KeyCode.None : (!shiftDown ? KeyCode.RightShift : KeyCode.LeftShift)) : currentKeyCode;

				inpSetPrimary[index] = false;
				
				inputNamesSecondary[index] = inputKeysSecondary[index].ToString();
				joystickActiveSecondary[index] = false;
				joystickStringSecondary[index] = "_";
				
				// The key check covers both slots. Passing who = 2 spares only the secondary slot
				// at this index and clears a primary slot of the same action that holds this key.
				DuplicateKeyPrimaryCheck(inputKeysSecondary[index], index, 2);
                waskey = true;
			}
		}
		
		if (mouseButtonsOn)
		{
			// Mouse0 + m gives KeyCode.Mouse0 through Mouse5.
			int offset = (int)KeyCode.Mouse0;

			for (int m = 0; m < 6; m++) 
			{
				if (Input.GetMouseButton (m) && currentKeyCode != KeyCode.Escape) 
				{
					inputKeysSecondary[index] = (KeyCode)(offset + m);

					// The mouse step also clears inpSetPrimary, which the later joystick and axis
					// steps of this call then see.
					inpSetPrimary[index] = false;

					inputNamesSecondary[index] = inputKeysSecondary[index].ToString();
					joystickActiveSecondary[index] = false;
					joystickStringSecondary[index] = "_";
					
					DuplicateKeyPrimaryCheck(inputKeysSecondary[index], index, 2);
                    waskey = true;
				}
			}
		}

		for (int k = (int)KeyCode.JoystickButton0; k < (int)KeyCode.Joystick3Button19; k++)
		{
			if (Input.GetKey((KeyCode)k) && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					// Joystick buttons bound here are key slots, so deduplication goes through
					// DuplicateKeyPrimaryCheck rather than the string check.
					inputKeysSecondary[index] = (KeyCode)k;

					inpSetPrimary[index] = false;
					
					inputNamesSecondary[index] = GetStringDisplayName(inputKeysSecondary[index].ToString());
					joystickActiveSecondary[index] = false;
					joystickStringSecondary[index] = "_";
					
					DuplicateKeyPrimaryCheck(inputKeysSecondary[index], index, 2);
                    waskey = true;
				}
			}
		}

		if (mouseAxisOn)
		{
			// Only actions flagged in sAllowNumberedAxes can take the numbered axes, and only at a
			// reading of exactly 1.
			if (sAllowNumberedAxes[index] && Input.GetAxis("1st Axis +") == 1f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysSecondary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActiveSecondary[index] = true;
					joystickStringSecondary[index] = "1st Axis +";
					inputNamesSecondary[index] = "Joy 1st Axis \u00AB+\u00BB";
					
					DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
					waskey = true;
				}
			}

			if (sAllowNumberedAxes[index])
			{
				if (Input.GetAxis("2nd Axis +") == 1f && inpSetPrimary[index])
				{
					if (Event.current.keyCode != KeyCode.Escape)
					{
						inputKeysSecondary[index] = KeyCode.None;
						inpSetPrimary[index] = false;
						
						joystickActiveSecondary[index] = true;
						joystickStringSecondary[index] = "2nd Axis +";
						inputNamesSecondary[index] = "Joy 2nd Axis \u00AB+\u00BB";
						
						DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
						waskey = true;
					}
				}
			}

			if (sAllowNumberedAxes[index])
			{
				if (Input.GetAxis("3rd Axis +") == 1f && inpSetPrimary[index])
				{
					if (Event.current.keyCode != KeyCode.Escape)
					{
						inputKeysSecondary[index] = KeyCode.None;
						inpSetPrimary[index] = false;
						
						joystickActiveSecondary[index] = true;
						joystickStringSecondary[index] = "3rd Axis +";
						inpSetPrimary[index] = false;
						inputNamesSecondary[index] = "Joy 3rd Axis \u00AB+\u00BB";
						
						DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
						waskey = true;
					}
				}
			}

			if (sAllowNumberedAxes[index])
			{
				if (Input.GetAxis("4th Axis +") == 1f && inpSetPrimary[index])
				{
					if (Event.current.keyCode != KeyCode.Escape)
					{
						inputKeysSecondary[index] = KeyCode.None;
						inpSetPrimary[index] = false;
						
						joystickActiveSecondary[index] = true;
						joystickStringSecondary[index] = "4th Axis +";
						inputNamesSecondary[index] = "Joy 4th Axis \u00AB+\u00BB";
						
						DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
						waskey = true;
					}
				}
			}
		}
		
		if (mouseButtonsOn)
		{
			// With controllers disallowed in the options, MyUpdate ignores secondary axes for held
			// and pressed, and that includes a scroll axis captured here.
			if (Input.GetAxis("MouseScrollWheel +") > 0 && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysSecondary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActiveSecondary[index] = true;
					joystickStringSecondary[index] = "MouseScrollWheel +";
					inpSetPrimary[index] = false;
					inputNamesSecondary[index] = "Mouse Scroll Up";
					
					DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
                    waskey = true;
				}
			}
			
			if (Input.GetAxis("MouseScrollWheel -") > 0 && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysSecondary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActiveSecondary[index] = true;
					joystickStringSecondary[index] = "MouseScrollWheel -";
					inpSetPrimary[index] = false;
					inputNamesSecondary[index] = "Mouse Scroll Down";
					
					DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
                    waskey = true;
				}
			}
		}
		
		// Secondary controller captures use the same per-axis thresholds and the same
		// sShowAxisOnUI gates as the primary method.
		if (Input.GetAxis("X360 LT") > 0.5f && inpSetPrimary[index])
		{
			if (Event.current.keyCode != KeyCode.Escape)
			{
				inputKeysSecondary[index] = KeyCode.None;
				inpSetPrimary[index] = false;
				
				joystickActiveSecondary[index] = true;
				joystickStringSecondary[index] = "X360 LT";
				inputNamesSecondary[index] = GetStringDisplayName(joystickStringSecondary[index]);
				
				DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
                waskey = true;
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 RT") > 0.5f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysSecondary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActiveSecondary[index] = true;
					joystickStringSecondary[index] = "X360 RT";
					inputNamesSecondary[index] = GetStringDisplayName(joystickStringSecondary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
					waskey = true;
				}
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 DPadUp") > 0.5f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysSecondary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActiveSecondary[index] = true;
					joystickStringSecondary[index] = "X360 DPadUp";
					inputNamesSecondary[index] = GetStringDisplayName(joystickStringSecondary[index]);

					DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
					waskey = true;
				}
			}
		}

		if (Input.GetAxis("X360 DPadDown") > 0.5f && inpSetPrimary[index])
		{
			if (Event.current.keyCode != KeyCode.Escape)
			{
				inputKeysSecondary[index] = KeyCode.None;
				inpSetPrimary[index] = false;
				
				joystickActiveSecondary[index] = true;
				joystickStringSecondary[index] = "X360 DPadDown";
				inputNamesSecondary[index] = GetStringDisplayName(joystickStringSecondary[index]);
				
				DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
				waskey = true;
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 DPadLeft") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysSecondary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActiveSecondary[index] = true;
					joystickStringSecondary[index] = "X360 DPadLeft";
					inputNamesSecondary[index] = GetStringDisplayName(joystickStringSecondary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
					waskey = true;
				}
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 DPadRight") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysSecondary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActiveSecondary[index] = true;
					joystickStringSecondary[index] = "X360 DPadRight";
					inputNamesSecondary[index] = GetStringDisplayName(joystickStringSecondary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
					waskey = true;
				}
			}
		}
		
		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 RStickUp") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysSecondary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActiveSecondary[index] = true;
					joystickStringSecondary[index] = "X360 RStickUp";
					inputNamesSecondary[index] = GetStringDisplayName(joystickStringSecondary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
                    waskey = true;
				}
			}
		}
		
		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 RStickDown") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysSecondary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActiveSecondary[index] = true;
					joystickStringSecondary[index] = "X360 RStickDown";
					inputNamesSecondary[index] = GetStringDisplayName(joystickStringSecondary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
                    waskey = true;
				}
			}
		}
		
		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 RStickLeft") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysSecondary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActiveSecondary[index] = true;
					joystickStringSecondary[index] = "X360 RStickLeft";
					inputNamesSecondary[index] = GetStringDisplayName(joystickStringSecondary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
                    waskey = true;
				}
			}
		}
		
		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 RStickRight") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysSecondary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActiveSecondary[index] = true;
					joystickStringSecondary[index] = "X360 RStickRight";
					inputNamesSecondary[index] = GetStringDisplayName(joystickStringSecondary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
                    waskey = true;
				}
			}
		}
		
		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 LStickUp") > 0.8f && inpSetPrimary[index] && Event.current.keyCode != KeyCode.Escape)
			{
				inputKeysSecondary[index] = KeyCode.None;
				inpSetPrimary[index] = false;
				
				joystickActiveSecondary[index] = true;
				joystickStringSecondary[index] = "X360 LStickUp";
				inputNamesSecondary[index] = GetStringDisplayName(joystickStringSecondary[index]);
				
				DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
				waskey = true;
			}
		}
		
		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 LStickDown") > 0.8f && inpSetPrimary[index] && Event.current.keyCode != KeyCode.Escape)
			{
				inputKeysSecondary[index] = KeyCode.None;
				inpSetPrimary[index] = false;
				
				joystickActiveSecondary[index] = true;
				joystickStringSecondary[index] = "X360 LStickDown";
				inputNamesSecondary[index] = GetStringDisplayName(joystickStringSecondary[index]);
				
				DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
				waskey = true;
			}
		}
		
		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 LStickLeft") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysSecondary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActiveSecondary[index] = true;
					joystickStringSecondary[index] = "X360 LStickLeft";
					inputNamesSecondary[index] = GetStringDisplayName(joystickStringSecondary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
                    waskey = true;
				}
			}
		}
		
		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 LStickRight") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysSecondary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActiveSecondary[index] = true;
					joystickStringSecondary[index] = "X360 LStickRight";
					inputNamesSecondary[index] = GetStringDisplayName(joystickStringSecondary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
                    waskey = true;
				}
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 A") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysSecondary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActiveSecondary[index] = true;
					joystickStringSecondary[index] = "X360 A";
					inputNamesSecondary[index] = GetStringDisplayName(joystickStringSecondary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
					waskey = true;
				}
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 B") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysSecondary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActiveSecondary[index] = true;
					joystickStringSecondary[index] = "X360 B";
					inputNamesSecondary[index] = GetStringDisplayName(joystickStringSecondary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
					waskey = true;
				}
			}
		}

		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 X") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysSecondary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActiveSecondary[index] = true;
					joystickStringSecondary[index] = "X360 X";
					inputNamesSecondary[index] = GetStringDisplayName(joystickStringSecondary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
					waskey = true;
				}
			}
		}
		
		if (sShowAxisOnUI[index])
		{
			if (Input.GetAxis("X360 Y") > 0.8f && inpSetPrimary[index])
			{
				if (Event.current.keyCode != KeyCode.Escape)
				{
					inputKeysSecondary[index] = KeyCode.None;
					inpSetPrimary[index] = false;
					
					joystickActiveSecondary[index] = true;
					joystickStringSecondary[index] = "X360 Y";
					inputNamesSecondary[index] = GetStringDisplayName(joystickStringSecondary[index]);
					
					DuplicateStringPrimaryCheck(joystickStringSecondary[index], index, 2);
                    waskey = true;
				}
			}
		}
        if (waskey)
        {
            ControlWindow.ControlOnSet(index, inputNamesSecondary[index]);
        }
	}
	
	/// <summary>
	/// Clears every slot, primary or secondary, across all actions that holds currentKeyCode, so
	/// that one key drives one binding. who is 1 for a primary slot and 2 for a secondary one, and
	/// only the slot at thisIndex on that side is spared. Each cleared slot becomes None with the
	/// label "None" and no axis.
	/// </summary>
	private void DuplicateKeyPrimaryCheck(KeyCode currentKeyCode, int thisIndex, int who)//1=Primary 2=Secondary
	{
		// With duplicates allowed, nothing is cleared at all.
		if (allowDuplicates){
			return;
		}

		for (int z = 0; z < CustomInputs.KeyCount; z++)
		{
			if (currentKeyCode == inputKeysPrimary[z])
			{
				// Example: binding S to Forward (4) primary with who 1 clears Back (5) primary,
				// which defaults to S.
				if (z != thisIndex || who == 2)
				{
					inputKeysPrimary[z] = KeyCode.None;
					inpSetPrimary[z] = false;
					inputNamesPrimary[z] = inputKeysPrimary[z].ToString();
					joystickActivePrimary[z] = false;
					joystickStringPrimary[z] = "_";
				}
			}
			
			// Mirrors the primary side with who == 1 in place of 2, so a primary slot that was
			// just set still clears a secondary slot with the same key on its own action.
			if (currentKeyCode == inputKeysSecondary[z])
			{
				if (z != thisIndex || who == 1)
				{
					inputKeysSecondary[z] = KeyCode.None;

					inpSetSecondary[z] = false;

					inputNamesSecondary[z] = inputKeysSecondary[z].ToString();
					joystickActiveSecondary[z] = false;
					joystickStringSecondary[z] = "_";
				}
			}
		}
	}

	/// <summary>
	/// Does the same sweep as the key check but compares joystick strings. Example: binding
	/// "MouseScrollWheel +" to Jump primary clears ScrollUp (30) primary, whose default is that
	/// axis. Clearing a primary slot saves; clearing only secondary slots leaves saving to the
	/// caller.
	/// </summary>
	private void DuplicateStringPrimaryCheck(string currentString, int thisIndex, int who) //1=Primary 2=Secondary
	{
		if (allowDuplicates){
			return;
		}
		
		for (int z = 0; z < CustomInputs.KeyCount; z++)
		{
			if (currentString == joystickStringPrimary[z])
			{
				if (z != thisIndex || who == 2)
				{
					inputKeysPrimary[z] = KeyCode.None;
					inpSetPrimary[z] = false;
					inputNamesPrimary[z] = inputKeysPrimary[z].ToString();
					joystickActivePrimary[z] = false;
					joystickStringPrimary[z] = "_";
					
					// SaveKeyConfig writes all six strings, including the slot just captured, so
					// that capture is persisted as a side effect.
					SaveKeyConfig();
				}
			}
			
			if (currentString == joystickStringSecondary[z])
			{
				if (z != thisIndex || who == 1)
				{
					inputKeysSecondary[z] = KeyCode.None;
					inpSetSecondary[z] = false;
					inputNamesSecondary[z] = inputKeysSecondary[z].ToString();
					joystickActiveSecondary[z] = false;
					joystickStringSecondary[z] = "_";
				}
			}
		}
	}

	/// <summary>
	/// Maps a few known names to arrows, short labels or an "xBox" prefix, and returns any other
	/// name unchanged. It runs only when a label is built; labels loaded from PlayerPrefs are used
	/// as saved and do not pass through here again.
	/// </summary>
	private string GetStringDisplayName(string name)
	{
		switch (name)
		{
		case "Up Arrow":
			return "\u2191";
		case "Down Arrow":
			return "\u2193";
		case "Right Arrow":
			return "\u2192";
		case "Left Arrow":
			return "\u2190";
		case "Right Shift":
			return "rShift";
		case "Left Shift":
			return "lShift";
		case "Right Control":
			return "rCtrl";
		case "Left Control":
			return "lCtrl";
		case "Right Alt":
			return "rAlt";
		case "Left Alt":
			return "lAlt";
			
		case "X360 LT":
			return "xBox LT";
		case "X360 RT":
			return "xBox RT";
		case "X360 DPadUp":
			return "xBox DPadUp";
		case "X360 DPadDown":
			return "xBox DPadDown";
		case "X360 DPadLeft":
			return "xBox DPadLeft";
		case "X360 DPadRight":
			return "xBox DPadRight";
		case "X360 RStickUp":
			return "xBox RStickUp";
		case "X360 RStickDown":
			return "xBox RStickDown";
		case "X360 RStickLeft":
			return "xBox RStickLeft";
		case "X360 RStickRight":
			return "xBox RStickRight";
		case "X360 LStickUp":
			return "xBox LStickUp";
		case "X360 LStickDown":
			return "xBox LStickDown";
		case "X360 B":
			return "xBox B";
		case "X360 Y":
			return "xBox Y";
			
		// Unmatched names, including "_" and the numbered-axis names, are returned as given, so
		// ResetToDefaults labels a slot whose axis is "1st Axis +" with exactly that text.
		default:
			return name;
		}
	}
}
