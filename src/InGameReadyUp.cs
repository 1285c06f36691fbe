/*
 * Runs one player's ready-up panel in a match lobby. Initialize binds the panel to a registered
 * player, reads that player's team color and hat from a LevelCustomizationGroup, and selects the
 * ready button. Each frame, Update polls the player's InputDevice and moves the selection between
 * MultiButtons along their navigation links. Left or right on the hat or color row steps to the
 * previous or next value, which is written back to the customization group and the label.
 * ReadyButtonPressed locks every button and sets ready, after which the four step methods return
 * without changing anything.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using InControl;

public class InGameReadyUp : MonoBehaviour {
	
	#region Data Objects
	public Text playerNameText;
	public MultiButton readyButton;
	public Text readyButtonText;
	public MultiButton colorBackButton;
	public MultiButton colorForwardButton;
	public MultiButton colorButton;
	public Text colorText;
	public MultiButton hatBackButton;
	public MultiButton hatForwardButton;
	public MultiButton hatbutton;
	public Text hatText;

	private int ownerPlayerID;
	/// <summary>
	/// Chooses which device GetInput reads, and is passed into the hat lookups.
	/// </summary>
	private ControllerID controllerID;

	private HatID currentHatID;

	public TeamColor currentTeamColor{get; private set;}
	#endregion

	#region GameBoard Control
	private LevelCustomizationGroup customizationGroup;

	private MultiButton currentlySelected;
	/// <summary>
	/// Latch for the left stick: a stick push counts as one step, then further pushes are ignored
	/// until the stick returns near the center.
	/// </summary>
	private bool inputClean = true;

	/// <summary>
	/// Set by ReadyButtonPressed or MakeDummy, and checked by every step method.
	/// </summary>
	public bool ready{get; protected set;}

	protected virtual void Awake () {
		ready = false;
	}

	/// <summary>
	/// Removes every child object to leave an empty panel, and marks it ready so it counts as ready
	/// without any input.
	/// </summary>
	public virtual void MakeDummy () {
		List<GameObject> children = new List<GameObject> ();
		foreach (Transform child in transform) {
			children.Add (child.gameObject);
		}
		children.ForEach((child)=>{
			Destroy (child);
		});
		ready = true;
	}

	/// <summary>
	/// playerID indexes registeredPlayers. Selection starts on the ready button with all six other
	/// buttons deselected, so only one is highlighted. customizationGroup is stored last, and the
	/// step methods write through it.
	/// </summary>
	public virtual void Initialize (LevelCustomizationGroup customizationGroup, int playerID) {
		ownerPlayerID = playerID;
		controllerID = Singleton<MultiplayerController>.instance.registeredPlayers [playerID].playerControllerID;
		playerNameText.text = Singleton<MultiplayerController>.instance.registeredPlayers [playerID].playerName;

		currentTeamColor = customizationGroup.GetCurrentSetting().teamColor;
		currentHatID = customizationGroup.GetCurrentSetting ().hatID;

		hatText.text = Hat.GetHatName (currentHatID);
		colorText.text = currentTeamColor.ToString ();

		currentlySelected = readyButton;
		currentlySelected.Select ();
		hatbutton.Deselect ();
		colorButton.Deselect ();
		hatForwardButton.Deselect ();
		colorForwardButton.Deselect ();
		hatBackButton.Deselect ();
		colorBackButton.Deselect ();

		this.customizationGroup = customizationGroup;
	}

	protected virtual void Update () {
		InputDevice currentInput = GetInput ();

		// don't run if the currentInput doesn't exist or nothing is selected
		if (currentInput == null || currentlySelected == null)
			return;

		// check to see if we selected the current button
		if(currentInput.Action1.WasPressed || (currentInput.GetType () == typeof(KeyboardDeviceInput) && (currentInput as KeyboardDeviceInput).AButtonDown || (currentInput.GetType () == typeof(KeyboardDeviceInput) && (currentInput as KeyboardDeviceInput).StartButtonDown))){
			// Action1, or A or Start on a keyboard device, fires the onClick listeners of
			// whichever button is selected.
			currentlySelected.onClick.Invoke ();
		}

		// we use these regardless, so better to only recalc once
		bool moveUp = false;
		bool moveDown = false;
		bool moveRight = false;
		bool moveLeft = false;

		// Re-arms the latch once the stick length drops below 0.2 (a squared length under 0.04).
		// For example, a stick at (0.1, 0.1) has a squared length of 0.02, so it re-arms.
		if (currentInput.LeftStick.Vector.sqrMagnitude < 0.04f) {
			inputClean = true;
		}

		// Each axis must pass 0.25. A stick at (0.3, -0.1) gives moveRight only, while (0.3, 0.3)
		// gives both moveUp and moveRight in the same frame.
		moveUp = currentInput.LeftStick.Y > 0.25f && inputClean;
		moveDown = currentInput.LeftStick.Y < -0.25f && inputClean;
		moveRight = currentInput.LeftStick.X > 0.25f && inputClean;
		moveLeft = currentInput.LeftStick.X < -0.25f && inputClean;

		// Any stick move disarms the latch, so holding the stick does not repeat the step every
		// frame.
		if (moveUp || moveDown || moveLeft || moveRight) {
			inputClean = false;
		}

		// check to see if we're moving the currently selected field
		if (moveUp || currentInput.DPadUp.WasPressed || (currentInput.GetType () == typeof(KeyboardDeviceInput) && (currentInput as KeyboardDeviceInput).UpButtonDown)) {
			// The target comes from the selected button's navigation.selectOnUp link.
			MultiButton toSelect = (MultiButton)currentlySelected.navigation.selectOnUp;
			currentlySelected.Deselect ();
			// Leaving the hat or color row also clears its arrow buttons, and entering one of
			// those rows highlights its arrows below.
			if (currentlySelected.gameObject == hatbutton.gameObject) {
				hatForwardButton.Deselect ();
				hatBackButton.Deselect ();
			} else if (currentlySelected.gameObject == colorButton.gameObject) {
				colorForwardButton.Deselect ();
				colorBackButton.Deselect ();
			}
			currentlySelected = toSelect;
			currentlySelected.Select ();
			if (currentlySelected.gameObject == hatbutton.gameObject) {
				hatForwardButton.Highlight ();
				hatBackButton.Highlight ();
			} else if (currentlySelected.gameObject == colorButton.gameObject) {
				colorForwardButton.Highlight ();
				colorBackButton.Highlight ();
			}
		}
		// Mirrors the up case, using the selectOnDown link.
		if (moveDown || currentInput.DPadDown.WasPressed || (currentInput.GetType () == typeof(KeyboardDeviceInput) && (currentInput as KeyboardDeviceInput).DownButtonDown)) {
			MultiButton toSelect = (MultiButton)currentlySelected.navigation.selectOnDown;

			currentlySelected.Deselect ();
			if (currentlySelected.gameObject == hatbutton.gameObject) {
				hatForwardButton.Deselect ();
				hatBackButton.Deselect ();
			} else if (currentlySelected.gameObject == colorButton.gameObject) {
				colorForwardButton.Deselect ();
				colorBackButton.Deselect ();
			}
			currentlySelected = toSelect;
			currentlySelected.Select ();
			if (currentlySelected.gameObject == hatbutton.gameObject) {
				hatForwardButton.Highlight ();
				hatBackButton.Highlight ();
			} else if (currentlySelected.gameObject == colorButton.gameObject) {
				colorForwardButton.Highlight ();
				colorBackButton.Highlight ();
			}
		}
		// Horizontal input acts only on the hat and color rows. The arrow pulse and click sound
		// play even after ready, when BackHat and BackTeamColor return early.
		if (moveLeft || currentInput.DPadLeft.WasPressed || (currentInput.GetType () == typeof(KeyboardDeviceInput) && (currentInput as KeyboardDeviceInput).LeftButtonDown)) {
			if (currentlySelected.gameObject == hatbutton.gameObject) {
				BackHat ();
				StartCoroutine (hatBackButton.PulsePressed ());
				AudioController.instance.PlaySound (SoundEnum.MenuSelectionClickSmall, Vector3.zero, AudioGroupEnum.UI);
			}
			if (currentlySelected.gameObject == colorButton.gameObject) {
				BackTeamColor ();	
				StartCoroutine (colorBackButton.PulsePressed ());
				AudioController.instance.PlaySound (SoundEnum.MenuSelectionClickSmall, Vector3.zero, AudioGroupEnum.UI);
			}
		}
		if (moveRight || currentInput.DPadRight.WasPressed || (currentInput.GetType () == typeof(KeyboardDeviceInput) && (currentInput as KeyboardDeviceInput).RightButtonDown)) {
			if (currentlySelected.gameObject == hatbutton.gameObject) {
				ForwardHat ();
				StartCoroutine (hatForwardButton.PulsePressed ());
				AudioController.instance.PlaySound (SoundEnum.MenuSelectionClickSmall, Vector3.zero, AudioGroupEnum.UI);
			}
			if (currentlySelected.gameObject == colorButton.gameObject) {
				ForwardTeamColor ();	
				StartCoroutine (colorForwardButton.PulsePressed ());
				AudioController.instance.PlaySound (SoundEnum.MenuSelectionClickSmall, Vector3.zero, AudioGroupEnum.UI);
			}
		}
	}

	/// <summary>
	/// Asks InGameUIBase for the color after the current one, then updates the stored value, the
	/// customization group and the label in that order.
	/// </summary>
	public virtual void ForwardTeamColor () {
		if (ready)
			return;

		currentTeamColor = Singleton<MenuSystem>.instance.GetInGameUIBase ().GetNextTeamColor (currentTeamColor);
		customizationGroup.ChangeTeamColor (currentTeamColor);
		colorText.text = currentTeamColor.ToString ();
	}

	public virtual void BackTeamColor () {
		if (ready)
			return;

		currentTeamColor = Singleton<MenuSystem>.instance.GetInGameUIBase ().GetPrevTeamColor (currentTeamColor);
		customizationGroup.ChangeTeamColor (currentTeamColor);
		colorText.text = currentTeamColor.ToString ();
		
	}

	/// <summary>
	/// The next-hat lookup also receives controllerID, so its result can depend on this player's
	/// controller.
	/// </summary>
	public virtual void ForwardHat () { 
		if (ready)
			return;

		currentHatID = Singleton<MenuSystem>.instance.GetInGameUIBase ().GetNextHatID (currentHatID, controllerID);
		customizationGroup.changeHatID (currentHatID);
		hatText.text = Hat.GetHatName (currentHatID);
	}

	public virtual void BackHat () { 
		if (ready)
			return;
		
		currentHatID = Singleton<MenuSystem>.instance.GetInGameUIBase ().GetPrevHatID (currentHatID, controllerID);
		customizationGroup.changeHatID (currentHatID);
		hatText.text = Hat.GetHatName (currentHatID);
	}

	/// <summary>
	/// Shows "Ready!" and turns off interaction on all seven buttons, which ends customization for
	/// this panel.
	/// </summary>
	public virtual void ReadyButtonPressed () {
		readyButtonText.text = "Ready!";
		readyButton.interactable = false;
		hatbutton.interactable = false;
		hatBackButton.interactable = false;
		hatForwardButton.interactable = false;
		colorButton.interactable = false;
		colorBackButton.interactable = false;
		colorForwardButton.interactable = false;
		ready = true;
	}

	/// <summary>
	/// Update treats a null result as no input and skips that frame.
	/// </summary>
	protected virtual InputDevice GetInput () {
		InputDevice toReturn;
		// if we're using 'any' controls, grab the shared instance, otherwise, go grab the appropriate InputDevice instance
		if (controllerID == ControllerID.Any) {
			toReturn = Singleton<ControllerInputManager>.instance.GetInputInstance (ControllerID.Any);
		} else {
			toReturn = Singleton<ControllerInputManager>.instance.GetInputInstance (controllerID);
		}
		return toReturn;
	}

	#endregion

	#region Styling

	/// <summary>
	/// Scales every child except the player name in x and y, and keeps z at 1. For example, a scale
	/// of 0.5 sets each child to (0.5, 0.5, 1).
	/// </summary>
	public virtual void SetScale (float scale) {
		Vector3 newScale = scale * Vector3.one;
		newScale.z = 1;
		for (int i = 0; i < transform.childCount; i++) {
			if (transform.GetChild (i) == playerNameText.transform) {
				continue;
			}
			transform.GetChild (i).localScale = newScale;
		}
	}

	#endregion
}
