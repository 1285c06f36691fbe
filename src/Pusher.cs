/*
 * Base for player-controlled pushing characters. It holds the player's controls and camera, reads
 * the left or right stick by isLeft, and plays cooldown-limited impact sounds on hard collisions.
 * Collisions are ignored until Initialize sets a camera. While checkForInputToTutorial is set,
 * five seconds without stick input spawns a movement pop-up. Kill removes the character from its
 * camera's tracking and disables it.
 */
using System.Collections.Generic;
using UnityEngine;
using InControl;

public class Pusher : MonoBehaviour 
{
    public ControllerID playerControls { get; protected set; }
	public GameObject playerCamera { get; protected set; }

    public Transform targetPosition;
    public Transform pushedPosition;
	public bool isLeft;

    protected bool initialized = false;

    public SoundEnum[] collisionSounds;

    public float collisionVelocityToPlaySound = 4f;

    public List<CoopBehaviour> twoPlayerInstructions;
    public List<CoopBehaviour> threePlayerInstructions;
    public List<CoopBehaviour> fourPlayerInstructions;

    protected CharacterMovementTutorial characterMovementTutorial;

    public RoundInstance myRoundInstance;

    protected float coolDownTimer;
    public float hitEffectCoolDown = 0.1f;

    public bool checkForInputToTutorial = false;
    private float checkTimer;
    private float checkTime = 5;

    protected virtual void Start() 
    {
         
    }

    public virtual void OnCollisionEnter(Collision collision)
    {
		// The sound is positioned relative to the camera, so nothing plays before Initialize.
		if (playerCamera == null)
			return;

        // Squared threshold: the default 4 means relative speed above 4.
        if (collision.relativeVelocity.sqrMagnitude > collisionVelocityToPlaySound*collisionVelocityToPlaySound)
        {
            if (collision.gameObject.tag == "Pushed")
                DoCollisionEffect(collision); // Always do collision effect when hit pushed
            else if (Random.value < 0.35f)
                DoCollisionEffect(collision); // Do collision effect anyway to keep it lively
        }
    }

	public void DoCollisionEffect( Collision collision, bool forced = false)
	{
		if (!forced && coolDownTimer > 0)
			return;

		float speed = collision.relativeVelocity.magnitude;
		// Strength saturates at speed 3, so any collision passing the default threshold of 4 plays
		// at full strength.
		float percent = Mathf.Min( 1, speed / 3);

		AudioController.instance.PlayPositionedOneShot(collisionSounds, collision.contacts[0].point, playerCamera.transform, percent);
		coolDownTimer = hitEffectCoolDown;
	}

    protected virtual void Update() 
    {
        // Counted in frame time here, unlike Pushed, which counts physics steps.
        coolDownTimer -= Time.deltaTime;

        if (checkForInputToTutorial)
        {
            // Any stick input ends the check for good, and the timer is never reset, so the pop-up
            // appears only if the first five seconds of checking pass with no input.
            if (GetScrubbedMovementVector().sqrMagnitude > 0)
            {
                checkForInputToTutorial = false;
            }
            else
            {
                checkTimer += Time.deltaTime;

                if (checkTimer > checkTime)
                {
                    CreateTutorial();
                    checkForInputToTutorial = false;
                }
            }
        }
    }

    /// <summary>
    /// Null targets keep the transforms already set on the component.
    /// </summary>
    public virtual void Initialize( ControllerID playerControls, GameObject playerCamera, Transform targetPosition = null, Transform pushedPosition = null ) 
    {
        this.playerControls = playerControls;
		this.playerCamera = playerCamera;

        if ( targetPosition != null )
            this.targetPosition = targetPosition;

        if ( pushedPosition != null )
            this.pushedPosition = pushedPosition;

        initialized = true;
    }

    public virtual void FixAfterDuplicate( GameObject original )
    {

    }

    /// <summary>
    /// Both branches ask for the device matching playerControls, Any included.
    /// </summary>
    protected virtual InputDevice GetInput()
	{
        InputDevice inputDevice;

        if (playerControls == ControllerID.Any)
            inputDevice = Singleton<ControllerInputManager>.instance.GetInputInstance( ControllerID.Any );
        else
            inputDevice = Singleton<ControllerInputManager>.instance.GetInputInstance( playerControls );         

        return inputDevice;
	}

    public Vector2 GetScrubbedMovementVector()
    {
        InputDevice inputDevice = GetInput();
        // isLeft picks the left stick, otherwise the right; a keyboard device supplies its own
        // stick fields instead of InControl's stick controls.
        return isLeft ? GetInput().GetType() == typeof(KeyboardDeviceInput) ? (inputDevice as KeyboardDeviceInput).leftStick : inputDevice.LeftStick.Value : GetInput().GetType() == typeof(KeyboardDeviceInput) ? (inputDevice as KeyboardDeviceInput).rightStick : inputDevice.RightStick.Value;
    }

    public virtual void Kill()
    {
        Debug.Log("Killing " + this.gameObject.name);
        playerCamera.GetComponent<GameCamera>().RemoveTrackedObject( this.gameObject );
        // Once disabled, Update stops, so the cooldown and the tutorial check stop too.
        this.enabled = false;
    }

    public virtual void CreateTutorial()
    {
        // Players with no entry get no pop-up.
        var playerInfo = Singleton<MultiplayerController>.instance.GetPlayerInfoByControllerID( playerControls );
        if (playerInfo == null)
            return;

        GameObject newTutorialObj = Instantiate( Resources.Load("Prefab/CharacterTutorialPopUp") ) as GameObject;
        newTutorialObj.transform.SetParent( this.transform, true );
        newTutorialObj.transform.localPosition = 2.5f * Vector3.up;
        characterMovementTutorial = newTutorialObj.GetComponent<CharacterMovementTutorial>();

        if (characterMovementTutorial != null)
        {
            characterMovementTutorial.Initialize( isLeft, playerControls, playerInfo.playerName, playerCamera.transform );
        }
    }

	/// <summary>
	/// Empty here; subclasses can override these.
	/// </summary>
	public virtual void SwapSkin( SkinTone skinTone ) {}

	public virtual void SwapTeamColour( TeamColor teamColor ) {}

	public virtual void SwapHat( HatID hatID) {}
}
