/*
 * Shows a floating prompt with a stick icon and player name that fades out once its player moves
 * the matching stick. Initialize must run first, since Update does nothing while the camera
 * transform is unset. Each frame CheckAndRemove reads the left or right stick of the stored
 * controller; the first nonzero input starts a one-second fade, after which the object is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using InControl;

public class CharacterMovementTutorial : MonoBehaviour
{
    public Image controlImage;
    public Text characterName;
    public Sprite keyboardLeftImage;
    public Sprite keyboardRightImage;
    public Sprite controllerLeftImage;
    public Sprite controllerRightImage;

    private Transform cameraPosition;
    private ControllerID playerControls;
    private bool isLeft;
    private bool destroying;

    public void Initialize(bool isLeft, ControllerID controllerID, string characterName, Transform cameraPosition)
    {
        playerControls = controllerID;
        this.isLeft = isLeft;
        this.cameraPosition = cameraPosition;

        // Any is swapped for KB only to pick the sprite; playerControls keeps Any, so later input
        // reads still ask the input manager for Any.
        if (controllerID == ControllerID.Any &&
            Singleton<ControllerInputManager>.instance.GetInputInstance(ControllerID.Any) as KeyboardDeviceInput != null)
        {
            controllerID = ControllerID.KB;
        }

        if (controllerID == ControllerID.KB)
        {
            controlImage.sprite = isLeft ? keyboardLeftImage : keyboardRightImage;
        }
        else
        {
            controlImage.sprite = isLeft ? controllerLeftImage : controllerRightImage;
        }

        // With one or zero registered players the name is shown empty.
        this.characterName.text = Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount() <= 1
                                  ? string.Empty
                                  : characterName;
    }

    private void CheckAndRemove()
    {
        InputDevice device = Singleton<ControllerInputManager>.instance.GetInputInstance(playerControls);

        // Keyboard devices expose their own leftStick/rightStick vectors, other devices use the
        // InControl stick values; isLeft picks the side.
        Vector2 stickInput = isLeft
                             ? device.GetType() == typeof(KeyboardDeviceInput)
                               ? (device as KeyboardDeviceInput).leftStick
                               : device.LeftStick.Value
                             : device.GetType() == typeof(KeyboardDeviceInput)
                               ? (device as KeyboardDeviceInput).rightStick
                               : device.RightStick.Value;

        if (stickInput.sqrMagnitude > 0)
        {
            // Set before the fade starts so Update stops calling CheckAndRemove and the fade
            // coroutine is started only once.
            destroying = true;
            FadeOutAndDestroy();
        }
    }

    public void FadeOutAndDestroy()
    {
        StartCoroutine(DoFadeOutAndDestroy());
    }

    private IEnumerator DoFadeOutAndDestroy()
    {
        float time = 1;
        float timer = time;

        Color spriteColor = controlImage.color;
        Color textColor = characterName.color;

        while (timer > 0)
        {
            yield return null;
            timer -= Time.deltaTime;
            // Alpha equals the remaining fraction: 0.25 s into the 1 s fade, timer is 0.75 and
            // both colors sit at alpha 0.75.
            float percent = timer / time;

            spriteColor.a = percent;
            controlImage.color = spriteColor;

            textColor.a = percent;
            characterName.color = textColor;
        }

        Destroy(this.gameObject);
    }

    private void Update()
    {
        if (cameraPosition == null)
        {
            return;
        }

        if (!destroying)
        {
            CheckAndRemove();
        }
        // Forward points from the camera to the prompt, keeping it turned toward the same view
        // each frame.
        transform.rotation = Quaternion.LookRotation(transform.position - cameraPosition.gameObject.transform.position,
                                                     Vector3.up);
    }
}
