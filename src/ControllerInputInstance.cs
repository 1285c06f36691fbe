/*
 * Reads one controller's input from Unity's named axes and buttons each time Update is called, and
 * keeps the results in read-only properties for other code to query. Each axis or button name is
 * the controller id's enum name followed by a fixed suffix, so the input settings must define a
 * matching entry for every id used. The constructor calls Initialize, which stores the id, zeroes
 * the sticks, clears the A, B, Start and Back states and sets the flag that Update and
 * CheckStartButtons require. The left stick is also turned into four digital directions with press
 * and release edges.
 */
using UnityEngine;

public class ControllerInputInstance
{
    /// <summary>
    /// A stick component must be beyond 0.2 either way before it counts as a direction: y = 0.15 is
    /// neither up nor down, while y = 0.3 is up.
    /// </summary>
    public const float controllerDeadZone = 0.2f;

    public ControllerInputInstance(ControllerID controllerID)
    {
        Initialize(controllerID);
    }

    /// <summary>
    /// With ControllerID.Any, Update and CheckStartButtons skip all polling, so the instance keeps
    /// the values Initialize set.
    /// </summary>
    public ControllerID controllerID { get; private set; }
    public Vector2 leftStick { get; private set; }
    public Vector2 rightStick { get; private set; }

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

    private bool initialized;

    public void Initialize(ControllerID controllerID)
    {
        this.controllerID = controllerID;
        leftStick = Vector2.zero;
        rightStick = Vector2.zero;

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

        initialized = true;
    }
    public void Update()
    {
        if (initialized && controllerID != ControllerID.Any) {

            Vector2 leftStick = new Vector2();
            // Unity's Input.GetAxis throws an ArgumentException if no axis with the built name is
            // defined.
            leftStick.x = Input.GetAxis(controllerID.ToString() + "LeftStickHorizontal");
            leftStick.y = Input.GetAxis(controllerID.ToString() + "LeftStickVertical");
            this.leftStick = leftStick;

            Vector2 rightStick = new Vector2();
            rightStick.x = Input.GetAxis(controllerID.ToString() + "RightStickHorizontal");
            rightStick.y = Input.GetAxis(controllerID.ToString() + "RightStickVertical");
            this.rightStick = rightStick;

            // Pressed stays true on every frame the button is held, while Down and Up are true
            // only on the frame the state changed.
            AButtonPressed = Input.GetButton(controllerID.ToString() + "A");
            AButtonUp = Input.GetButtonUp(controllerID.ToString() + "A");
            AButtonDown = Input.GetButtonDown(controllerID.ToString() + "A");

            BButtonPressed = Input.GetButton(controllerID.ToString() + "B");
            BButtonUp = Input.GetButtonUp(controllerID.ToString() + "B");
            BButtonDown = Input.GetButtonDown(controllerID.ToString() + "B");

            StartButtonPressed = Input.GetButton(controllerID.ToString() + "Start");
            StartButtonUp = Input.GetButtonUp(controllerID.ToString() + "Start");
            StartButtonDown = Input.GetButtonDown(controllerID.ToString() + "Start");

            BackButtonPressed = Input.GetButton(controllerID.ToString() + "Back");
            BackButtonUp = Input.GetButtonUp(controllerID.ToString() + "Back");
            BackButtonDown = Input.GetButtonDown(controllerID.ToString() + "Back");

            // Each direction compares this frame's stick with the previous Pressed value to make
            // edges; y going 0.1, 0.5, 0.6, 0.1 gives Down on the second frame, Pressed only on
            // the third, and Up on the fourth.
            bool up = leftStick.y > controllerDeadZone;
            // Down and Up must be worked out before Pressed is overwritten, because they read last
            // frame's value.
            UpButtonDown = up && !UpButtonPressed;
            UpButtonUp = !up && UpButtonPressed;
            UpButtonPressed = up;

            // Up and down cannot both be set, but a diagonal stick such as (0.5, 0.5) sets up and
            // right together.
            bool down = leftStick.y < -controllerDeadZone;
            DownButtonDown = down && !DownButtonPressed;
            DownButtonUp = !down && DownButtonPressed;
            DownButtonPressed = down;

            bool right = leftStick.x > controllerDeadZone;
            RightButtonDown = right && !RightButtonPressed;
            RightButtonUp = !right && RightButtonPressed;
            RightButtonPressed = right;

            bool left = leftStick.x < -controllerDeadZone;
            LeftButtonDown = left && !LeftButtonPressed;
            LeftButtonUp = !left && LeftButtonPressed;
            LeftButtonPressed = left;

            // The raw sticks are tested against zero, not against the dead zone, so even a small
            // offset counts as input; the derived direction edges are not checked, so a frame that
            // only returns the stick to zero reports no input.
            if (AButtonDown || AButtonPressed || AButtonUp || BButtonDown || BButtonPressed || BButtonUp
            || StartButtonPressed || StartButtonUp || StartButtonDown || BackButtonPressed || BackButtonUp || BackButtonDown
            || (this.leftStick.sqrMagnitude > 0f || this.rightStick.sqrMagnitude > 0f)) {
                HasInputThisFrame = true;
            } else {
                HasInputThisFrame = false;
            }
        }
    }

    /// <summary>
    /// Reads Unity directly rather than the stored properties, so the answer does not depend on
    /// Update having run this frame; it is true only on the frame A or Start goes down.
    /// </summary>
    public bool CheckStartButtons()
    {
        if (initialized && controllerID != ControllerID.Any) {
            return Input.GetButtonDown(controllerID.ToString() + "A") || Input.GetButtonDown(controllerID.ToString() + "Start");
        }
        return false;
    }

}
