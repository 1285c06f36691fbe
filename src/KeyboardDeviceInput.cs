/*
 * Presents the keyboard as an InControl InputDevice with its own stick and button properties.
 * Update builds one stick from WASD and another from the arrow keys, maps Space, Left Shift,
 * Return and Escape to A, B, Start and Back, and turns the arrow-key stick into four directional
 * buttons with press and release edges. Update must be called once per frame for any property to
 * change, and it also sets a flag when anything is held or changed. CheckStartButtons reads the
 * keys directly.
 */
using UnityEngine;
using InControl;

public class KeyboardDeviceInput : InputDevice
{

    public const float controllerDeadZone = 0.2f;

    public Vector2 leftStick { get; private set; }

    public Vector2 rightStick { get; private set; }

    public Vector2 dPad { get; private set; }

    public bool AButtonPressed { get; private set; }
    public bool AButtonUp { get; private set; }
    public bool AButtonDown { get; private set; }

    public bool BButtonPressed { get; private set; }
    public bool BButtonUp { get; private set; }
    public bool BButtonDown { get; private set; }

    public bool StartButtonPressed { get; private set; }
    public bool StartButtonUp { get; private set; }
    public bool StartButtonDown { get; private set; }

    public bool BackButtonPressed { get; private set; }
    public bool BackButtonUp { get; private set; }
    public bool BackButtonDown { get; private set; }

    public bool UpButtonPressed { get; private set; }
    public bool UpButtonUp { get; private set; }
    public bool UpButtonDown { get; private set; }

    public bool DownButtonPressed { get; private set; }
    public bool DownButtonUp { get; private set; }
    public bool DownButtonDown { get; private set; }

    public bool RightButtonPressed { get; private set; }
    public bool RightButtonUp { get; private set; }
    public bool RightButtonDown { get; private set; }

    public bool LeftButtonPressed { get; private set; }
    public bool LeftButtonUp { get; private set; }
    public bool LeftButtonDown { get; private set; }

    public bool HasInputThisFrame { get; private set; }

    public bool WasAddedThisFrame { get; private set; }

    /// <summary>
    /// Resets the sticks, the d-pad and the four mapped buttons to neutral; the direction states
    /// are left as they are.
    /// </summary>
    public void Start()
    {
        leftStick = Vector2.zero;
        rightStick = Vector2.zero;
        dPad = Vector2.zero;

        AButtonPressed = false;
        AButtonUp = false;
        AButtonDown = false;
        BButtonPressed = false;
        BButtonUp = false;
        BButtonDown = false;
        StartButtonPressed = false;
        StartButtonUp = false;
        StartButtonDown = false;
        BackButtonPressed = false;
        BackButtonUp = false;
        BackButtonDown = false;
    }

    public void Update()
    {
        Vector2 leftStick = new Vector2();
        // When opposite keys are both held the first test wins, A over D and S over W, so A with D
        // gives -1; each component is only -1, 0 or 1, so a diagonal has length about 1.41.
        leftStick.x = Input.GetKey(KeyCode.A) ? -1 : Input.GetKey(KeyCode.D) ? 1 : 0;
        leftStick.y = Input.GetKey(KeyCode.S) ? -1 : Input.GetKey(KeyCode.W) ? 1 : 0;
        this.leftStick = leftStick;

        Vector2 rightStick = new Vector2();
        rightStick.x = Input.GetKey(KeyCode.LeftArrow) ? -1 : Input.GetKey(KeyCode.RightArrow) ? 1 : 0;
        rightStick.y = Input.GetKey(KeyCode.DownArrow) ? -1 : Input.GetKey(KeyCode.UpArrow) ? 1 : 0;
        this.rightStick = rightStick;
        // The d-pad mirrors the arrow-key stick.
        dPad = rightStick;

        // GetKey is true while the key is held, GetKeyDown and GetKeyUp only on the frame it
        // changes.
        AButtonPressed = Input.GetKey(KeyCode.Space);
        AButtonUp = Input.GetKeyUp(KeyCode.Space);
        AButtonDown = Input.GetKeyDown(KeyCode.Space);

        BButtonPressed = Input.GetKey(KeyCode.LeftShift);
        BButtonUp = Input.GetKeyUp(KeyCode.LeftShift);
        BButtonDown = Input.GetKeyDown(KeyCode.LeftShift);

        StartButtonPressed = Input.GetKey(KeyCode.Return);
        StartButtonUp = Input.GetKeyUp(KeyCode.Return);
        StartButtonDown = Input.GetKeyDown(KeyCode.Return);

        BackButtonPressed = Input.GetKey(KeyCode.Escape);
        BackButtonUp = Input.GetKeyUp(KeyCode.Escape);
        BackButtonDown = Input.GetKeyDown(KeyCode.Escape);

        // Directions come from the arrow keys, and since their values are whole numbers the 0.2
        // dead zone only separates 0 from ±1.
        bool up = rightStick.y > controllerDeadZone;
        // Edges must be worked out before Pressed is overwritten, because they read last frame's
        // value.
        UpButtonDown = up && !UpButtonPressed;
        UpButtonUp = !up && UpButtonPressed;
        UpButtonPressed = up;

        bool down = rightStick.y < -controllerDeadZone;
        DownButtonDown = down && !DownButtonPressed;
        DownButtonUp = !down && DownButtonPressed;
        DownButtonPressed = down;

        bool right = rightStick.x > controllerDeadZone;
        RightButtonDown = right && !RightButtonPressed;
        RightButtonUp = !right && RightButtonPressed;
        RightButtonPressed = right;

        bool left = rightStick.x < -controllerDeadZone;
        LeftButtonDown = left && !LeftButtonPressed;
        LeftButtonUp = !left && LeftButtonPressed;
        LeftButtonPressed = left;

        // Sticks are exactly zero with no movement key held, so any movement key or mapped key
        // counts; the direction edges are not checked, so the frame an arrow key is released
        // reports no input unless something else is held.
        if (AButtonDown || AButtonPressed || AButtonUp || BButtonDown || BButtonPressed || BButtonUp
            || StartButtonPressed || StartButtonUp || StartButtonDown || BackButtonPressed || BackButtonUp || BackButtonDown
            || (this.leftStick.sqrMagnitude > 0f || this.rightStick.sqrMagnitude > 0f)) {
            HasInputThisFrame = true;
        } else {
            HasInputThisFrame = false;
        }
    }

    public bool CheckStartButtons()
    {
        // True only on the frame Return or Space goes down.
        return Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space);
    }
}
