using System.Collections.Generic;
using UnityEngine;
using InControl;

public class ControllerInputManager : Singleton<ControllerInputManager>
{

    public static bool JOYSTICKS_ADD_CONTROLLER = false;

    const bool allowMultiControls = false;
    bool lookingForControllers = true;
    int nextControllerID = 1;

    Dictionary<ControllerID, InputDevice> playerControllerPairs;

    KeyboardDeviceInput keyboardControls = new KeyboardDeviceInput();
    /// <summary>
    /// Starts as true in Awake, so keyboard is assumed until a gamepad is touched.
    /// </summary>
    public bool lastInputFromKeyboard { get; private set; } 
    ControllerID lastInputDevice = ControllerID.Any;

    Vector2 lastMousePosition;
    Vector2 mousePosition;

    bool initialized;

    void Awake()
    {
        playerControllerPairs = new Dictionary<ControllerID, InputDevice>();
        lastMousePosition = Input.mousePosition;
        mousePosition = Input.mousePosition;
        nextControllerID = 1;
        lastInputFromKeyboard = true;
        initialized = true;
    }

    /// <summary>
    /// Any returns the device used last, either the keyboard or InControl's active device. A
    /// specific id returns its paired device or null. Returns null before Awake.
    /// </summary>
    public InputDevice GetInputInstance(ControllerID controllerID = ControllerID.Any)
    {
        if (!initialized) return null;

        if (controllerID == ControllerID.Any) {
            if (lastInputFromKeyboard) {
                return keyboardControls;
            } else {
                return InputManager.ActiveDevice;
            }
        } else {
            if (playerControllerPairs.ContainsKey(controllerID)) {
                return playerControllerPairs[controllerID];
            } else {
                return null;
            }
        }
    }

    public Vector2 GetMouseDelta()
    {
        return mousePosition - lastMousePosition;
    }

    /// <summary>
    /// The keyboard is checked first and can be paired only once. Otherwise the first unpaired
    /// gamepad pressing Action1, Start or Command gets the next id. Returns Any when nothing is
    /// found.
    /// </summary>
    public ControllerID LookForController()
    {
        if (!playerControllerPairs.ContainsKey(ControllerID.KB) && keyboardControls.CheckStartButtons()) {
            playerControllerPairs.Add(ControllerID.KB, keyboardControls);
            return ControllerID.KB; // if keyboard is enabled we HARD COAD it to be a kb player, until we instantiate a huge amount of gamepad players
            //this system needs to be more genric, i don't like it, 
        }

        foreach (InputDevice device in InputManager.Devices) {
            if (device.Action1.WasPressed || (device.HasControl(InputControlType.Start) && device.GetControl(InputControlType.Start).WasPressed) || device.Command.WasPressed) {
                if (playerControllerPairs.ContainsValue(device)) {
                    continue;
                }
                // The counter is cast straight to ControllerID, and keyboard pairing never uses
                // it.
                ControllerID newCont = (ControllerID)nextControllerID;
                nextControllerID++;
                playerControllerPairs.Add(newCont, device);
                return newCont;
            }
        }
        return ControllerID.Any;
    }

    public void CancelFoundController(ControllerID controllerID)
    {
        if (playerControllerPairs.ContainsKey(controllerID)) {
            playerControllerPairs.Remove(controllerID);
        }
        // A gamepad's counter goes back by one, so call this only for the id returned most
        // recently. The keyboard never took a number.
        if (controllerID != ControllerID.KB)
            nextControllerID--;
    }

    public void ClearControllerPairs()
    {
        playerControllerPairs.Clear();
        nextControllerID = 1; 
    }

    public ControllerID GetLastInputDevice()
    {
        return lastInputDevice;
    }

    /// <summary>
    /// The device used last is the gamepad's paired id, or Any while it is not paired.
    /// </summary>
    void GamepadUsed(InputDevice device)
    {
        lastInputFromKeyboard = false;
        lastInputDevice = ControllerID.Any;
        foreach (KeyValuePair<ControllerID, InputDevice> pair in playerControllerPairs) {
            if (pair.Value == device) {
                lastInputDevice = pair.Key;
            }
        }
    }

    void Update()
    {
        if (initialized) {
            // Must run before HasInputThisFrame is read. Keyboard input in a frame wins, even when
            // gamepads are used too.
            keyboardControls.Update();

            // Shifting first makes GetMouseDelta the movement over the last frame.
            lastMousePosition = mousePosition;
            mousePosition = Input.mousePosition;
            if (keyboardControls.HasInputThisFrame) {
                lastInputFromKeyboard = true;
                lastInputDevice = ControllerID.KB;
            } else {
                foreach (InputDevice device in InputManager.Devices) {
                    // Any gamepad activity switches to gamepad. continue only moves on to the next
                    // device.
                    if (device.AnyButton) { // get any button on updown on controller
                        GamepadUsed(device);
                        continue;
                    }
                    if (device.Command) {// get any button on updown on controller (unity docs are confusing, cheak again before using)
                        GamepadUsed(device);
                        continue;
                    }
                    if (device.RightStick.Vector.sqrMagnitude > 0) {
                        GamepadUsed(device);
                        continue;
                    }
                    if (device.LeftStick.Vector.sqrMagnitude > 0) {
                        GamepadUsed(device);
                        continue;
                    }
                }
            }
        }
    }
}
