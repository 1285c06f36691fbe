/*
 * Shows a floating pop-up asking for the action button, with a keyboard or controller icon. It
 * turns to face the camera each frame and fades out and destroys itself once that player presses
 * action. Pushed creates it and can also fade it at round end.
 */
using InControl;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PushedLockTutorial : MonoBehaviour 
{
	public Image controlImage;

	public Text tutorialText1;
	public Text tutorialText2;

	public Sprite keyboardImage;
	public Sprite controllerImage;

	private Transform cameraPosition;

	private ControllerID playerControls;

	private bool destroying = false;

	public void Initialize( ControllerID controllerID, Transform cameraPosition )
	{
		playerControls = controllerID;

		this.cameraPosition = cameraPosition;

		// With ControllerID.Any, the current Any device picks the icon, so a keyboard there shows
		// the keyboard sprite.
		if ( controllerID == ControllerID.Any && Singleton<ControllerInputManager>.instance.GetInputInstance( ControllerID.Any ) as KeyboardDeviceInput != null)
			controllerID = ControllerID.KB;

		if (controllerID == ControllerID.KB )
		{
			controlImage.sprite = keyboardImage;
		}
		else
		{
			controlImage.sprite = controllerImage;
		}
	}

	private void CheckAndRemove()
	{
        InputDevice inputDevice = Singleton<ControllerInputManager>.instance.GetInputInstance( playerControls );
        bool actionButtonPressed = inputDevice.GetType() == typeof(KeyboardDeviceInput) ? (inputDevice as KeyboardDeviceInput).AButtonPressed : inputDevice.Action1.IsPressed;
        if (actionButtonPressed)
		{
			destroying = true;

			FadeOutAndDestroy();
		}
	}

	public void FadeOutAndDestroy()
	{
		StartCoroutine(DoFadeOutAndDestroy());
	}

	/// <summary>
	/// Alpha falls linearly from 1 to about 0 over one second of frame time; the sprite and both
	/// texts keep their original RGB.
	/// </summary>
	IEnumerator DoFadeOutAndDestroy()
	{
		float time = 1f;
		float timer = time;
		Color spriteColor = controlImage.color;
		Color textColor = tutorialText1.color;

		while (timer > 0f)
		{
			yield return null;

			timer -= Time.deltaTime;

			float percent = timer / time;
			spriteColor.a = percent;
			controlImage.color = spriteColor;

			textColor.a = percent;
			tutorialText1.color = textColor;
			tutorialText2.color = textColor;
		}

		Destroy(this.gameObject);
	}

	private void Update()
	{
		if (cameraPosition == null)
			return;

		// The flag stops a held button from starting another fade each frame.
		if (!destroying)
		{
			CheckAndRemove();
		}

		this.transform.rotation = Quaternion.LookRotation(this.transform.position - cameraPosition.gameObject.transform.position, Vector3.up);
	}
}
