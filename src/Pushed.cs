/*
 * Controls a pushed physics body in a round. While it touches terrain, a looping scrape sound
 * follows its speed, and hard hits play impact sounds and particles limited by a short cooldown.
 * With freezeOnContact set, its first qualifying contact marks it frozen and ends the round.
 * Initialize must supply controls, camera and round first, since effects and pop-ups read them.
 * While checkForInputToTutorial is set, Update shows a lock pop-up after five idle seconds;
 * OnRoundEnd stops the sound and fades any pop-ups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InControl;
using UnityEngine.UI;

public class Pushed : MonoBehaviour
{
    public ControllerID playerControls { get; protected set; }
    public GameCamera playerCamera { get; protected set; }
    public RoundInstance ownerRoundInstance { get; protected set; }

    protected bool initialized = false;

    public bool freezeOnContact;
    private bool hasFrozen = false;
    public float freezeTime = 0f;
    private bool isFreezing = false;

    public float collisionVelocityToPlaySound = 2;

    public Rigidbody myRigidBody;
    public SoundEnum[] collisionSounds;

    public Transform overrideCameraTrackingPosition;
    public Transform overrideCameraDirectionPosition;

    /// <summary>
    /// Number of terrain colliders touching at once; raised on entry and lowered on exit, so zero
    /// or less means airborne.
    /// </summary>
    private int touchedTerrainCounts;
    private AudioSource scrapeSound;
    /// <summary>
    /// Only volHigh has an initializer, so volLow starts at 0 and the scrape is silent at rest.
    /// </summary>
    private float volLow, volHigh = 0.75f;
    private float freqLow = 0.9f, freqHigh = 1.2f;

    /// <summary>
    /// Counts down every physics step; unforced impact effects are skipped while it is above zero.
    /// </summary>
    protected float coolDownTimer;
    public float hitEffectCoolDown = 0.15f;

    public bool checkForInputToTutorial = false;
    private float checkTimer = 0f;
    private float checkTime = 5f;
    private Vector3 posLastFrame = Vector3.zero;
    private Vector3 rotLastFrame = Vector3.zero;

    protected PushedLockTutorial pushedLockTutorial;
    protected PushedPushTutorial pushedPushTutorial;
    public bool playSoundOnTerrainReconnect = true;
    public Vector3 tutorialSpawnPosition = new Vector3(0f, 2.5f, 0f);

    public bool HasFrozen()
    {
        return hasFrozen;
    }

    protected virtual void Start() 
    {
        // The loop starts silent and at its lowest pitch, and FixedUpdate raises both with speed.
        scrapeSound = AudioController.instance.PlayMovingPositioned(SoundEnum.RockScrape2, this.transform, null, 1);
        scrapeSound.loop = true;
        scrapeSound.volume = volLow;
        scrapeSound.pitch = freqLow;

        initialized = true;
        
    }

    public virtual void CreatePushTutorial()
    {
        // Parented keeping its world pose, then placed at tutorialSpawnPosition relative to this
        // body so it rides along with it.
        GameObject newTutorialObj = Instantiate( Resources.Load("Prefab/PushedPushTutorialPopUp") ) as GameObject;
        newTutorialObj.transform.SetParent( this.transform, true );
        newTutorialObj.transform.localPosition = tutorialSpawnPosition;
        pushedPushTutorial = newTutorialObj.GetComponent<PushedPushTutorial>();
        // Reads playerCamera, so Initialize must have run first.
        pushedPushTutorial.Initialize( playerCamera.transform );
    }

    public virtual void CreateLockTutorial()
    {
        GameObject newTutorialObj = Instantiate( Resources.Load("Prefab/PushedLockTutorialPopUp") ) as GameObject;
        newTutorialObj.transform.SetParent( this.transform, true );
        newTutorialObj.transform.localPosition = tutorialSpawnPosition;
        pushedLockTutorial = newTutorialObj.GetComponent<PushedLockTutorial>();
        pushedLockTutorial.Initialize( playerControls, playerCamera.transform );
    }

    public virtual Transform GetObjectTrackedPosition()
    {
        if (overrideCameraTrackingPosition != null)
            return overrideCameraTrackingPosition;

        return transform;
    }

    /// <summary>
    /// Falls back to the tracked point, which itself falls back to this transform, so the result is
    /// never null.
    /// </summary>
    public virtual Transform GetCameraDirectionPosition()
    {
        if (overrideCameraDirectionPosition != null)
            return overrideCameraDirectionPosition;

        return GetObjectTrackedPosition();
    }

    /// <summary>
    /// Makes the body kinematic or not and records the state read by HasFrozen and by the
    /// freeze-on-contact check.
    /// </summary>
    public void FreezeLentil(bool frozen)
    {
        myRigidBody.isKinematic = frozen;
        hasFrozen = frozen;
    }

    protected virtual void OnDisable()
    {
        if (scrapeSound != null)
            Destroy(scrapeSound.gameObject);
    }

    public virtual void Initialize( ControllerID playerControls, GameCamera playerCamera, RoundInstance ownerRoundInstance) 
    {
        this.playerControls = playerControls;
        this.playerCamera = playerCamera;
        this.ownerRoundInstance = ownerRoundInstance;
    }

    protected virtual void FixedUpdate() 
    {
        if (scrapeSound != null)
        {
            float vel = touchedTerrainCounts <= 0 ? 0 : myRigidBody.velocity.magnitude;
            // Speed becomes a 0–1 fraction that saturates at 3.5; for example 1.75 gives 0.5 and a
            // volume of 0.375 between 0 and 0.75.
            float velPercent = Mathf.Min(1, vel / 3.5f);
            scrapeSound.volume = Mathf.Lerp(volLow, volHigh, velPercent);
            scrapeSound.pitch = Mathf.Lerp(freqLow, freqHigh, Easing.Sinusoidal.In(velPercent));
        }

        coolDownTimer -= Time.fixedDeltaTime;
    }

    protected virtual void Update()
    {
        if (checkForInputToTutorial)
        {
            InputDevice inputDevice = Singleton<ControllerInputManager>.instance.GetInputInstance( playerControls );
            // A keyboard device reports its action button as AButtonPressed; other devices use
            // Action1.
            bool actionButtonPressed = inputDevice.GetType() == typeof(KeyboardDeviceInput) ? (inputDevice as KeyboardDeviceInput).AButtonPressed : inputDevice.Action1.IsPressed;
            if (actionButtonPressed)
            {
                checkForInputToTutorial = false;
            }
            else
            {
                Vector3 deltaPos = transform.position - posLastFrame;
                Vector3 deltaRot = transform.rotation.eulerAngles - rotLastFrame;

                // Thresholds scale with frame time: at 0.02 s, a move over about 0.07 units
                // (squared 0.005) or a squared Euler change above 0.4 resets the idle timer.
                if (deltaPos.sqrMagnitude > Time.deltaTime * 0.25f)
                    checkTimer = 0;
                else if (deltaRot.sqrMagnitude > Time.deltaTime * 20f)
                    checkTimer = 0;

                checkTimer += Time.deltaTime;

                // Five seconds of near stillness without the action button shows the lock pop-up
                // once and ends the check.
                if (checkTimer > checkTime)
                {
                    CreateLockTutorial();
                    checkForInputToTutorial = false;
                }

                // posLastFrame starts at the origin, so the first checked frame usually counts as
                // movement.
                posLastFrame = transform.position;
                rotLastFrame = transform.rotation.eulerAngles;
            }
        }
    }

    protected virtual InputDevice GetInput()
	{
        InputDevice inputDevice;

        if (playerControls == ControllerID.Any)
            inputDevice = Singleton<ControllerInputManager>.instance.GetInputInstance( ControllerID.Any );
        else
            inputDevice = Singleton<ControllerInputManager>.instance.GetInputInstance( playerControls );

        return inputDevice;
	}

    protected virtual void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Terrain")
        {
            // The counter tracks how many terrain colliders are touching at once. Only the first
            // touch after leaving the ground plays the forced landing effect, where
            // playSoundOnTerrainReconnect allows it.
            if (touchedTerrainCounts <= 0 && playSoundOnTerrainReconnect)
                DoCollisionEffect(collision, true);
                
            touchedTerrainCounts++;
        }

        // Squared lengths are compared to avoid a square root; the default 2 means a relative
        // speed above 2.
        if (collision.relativeVelocity.sqrMagnitude > collisionVelocityToPlaySound*collisionVelocityToPlaySound)
        {
            // After a forced landing effect on the same contact, the cooldown it just set makes
            // this call return early when hitEffectCoolDown is positive.
            DoCollisionEffect(collision);
        }


        if (freezeOnContact)
        {
            // The effects above have already played; this only keeps a second freeze from
            // starting.
            if (hasFrozen || isFreezing)
                return;

            if (collision.gameObject.tag == "Pushed" || collision.gameObject.tag == "Terrain" || collision.gameObject.tag == "Post")
            {
                // isFreezing guards the wait, and hasFrozen is set only when WaitAndFreeze
                // finishes.
                if (freezeTime > 0)
                {
                    isFreezing = true;
                    StartCoroutine(WaitAndFreeze());
                }
                else
                {
                    isFreezing = true;
                    hasFrozen = true;
                    EndRound();
                }
            }
        }
    }

	/// <summary>
	/// Strength scales with relative speed up to 3, e.g. 1.5 gives 0.5; forced calls ignore the
	/// cooldown but still restart it.
	/// </summary>
	public void DoCollisionEffect( Collision collision, bool forced = false)
	{
		if (!forced && coolDownTimer > 0)
			return;

		float speed = collision.relativeVelocity.magnitude;
		float percent = Mathf.Min( 1, speed / 3);

        // Reads contacts[0] and playerCamera, so it needs at least one contact point and an
        // initialized camera.
        AudioController.instance.PlayPositionedOneShot(collisionSounds, collision.contacts[0].point, playerCamera.transform, percent);

        coolDownTimer = hitEffectCoolDown;

        // Particle stuff
		if (percent > 0.5f)
        {
            if (collision.gameObject.tag == "Pushed" || collision.gameObject.tag == "Terrain" || collision.gameObject.tag == "Post")
            {
                int counter = 0;
                foreach( ContactPoint contact in collision.contacts)
                {
                    ownerRoundInstance.levelDefinition.PlayImpactPS( contact.point );
                    counter++;
                    // The check follows the increment, so at most six contact points spawn
                    // particles.
                    if (counter > 5)
                        break;
                }
            }
        }
	}

    private void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.tag == "Terrain")
        {
            touchedTerrainCounts--;
        }
    }

    IEnumerator WaitAndFreeze()
    {
        yield return new WaitForSeconds(freezeTime);
        hasFrozen = true;
        EndRound();
    }

    protected virtual void EndRound()
    {
        StartCoroutine(EndRoundSoon());
    }

    /// <summary>
    /// Defers the round end by one frame, so it runs after the collision callback that caused it
    /// rather than inside it.
    /// </summary>
    IEnumerator EndRoundSoon()
    {
        yield return null;
        ownerRoundInstance.ownerRoundController.ForceEndRound(this.gameObject);
    }

    public virtual void OnRoundEnd()
    {
        if (scrapeSound != null)
            Destroy(scrapeSound.gameObject);

        // Switching the check off keeps a lock pop-up from appearing after the round.
        checkForInputToTutorial = false;

        if (pushedLockTutorial != null)
            pushedLockTutorial.FadeOutAndDestroy();

        if (pushedPushTutorial != null)
            pushedPushTutorial.FadeOutAndDestroy();
    }
}
