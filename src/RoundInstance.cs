/*
 * Runs one round in which Pusher components move a pushed object toward a target. Awake locks
 * inputs, freezes the pushed object and the listed rigidbodies, and hides the round's pieces.
 * Initialize or InitializeCooperative then binds pushers to controllers, and the coop path
 * destroys, reassigns or clones pushers depending on the player count. StartRound reveals and
 * unfreezes everything, and a coroutine waits for the camera to leave InRoundEnter before
 * ActivateRound enables inputs and tutorials. Update fades the target once the pushed object nears
 * it, EndRound freezes play, and CleanUpRound hides pieces and destroys the listed components.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoundInstance : MonoBehaviour {

    /// <summary>
    /// Components enabled and disabled together as input by ToggleInputsEnabled. Initialize binds
    /// only the Pusher entries, and coop cloning appends new pushers here. Null entries are skipped
    /// wherever this list is read.
    /// </summary>
    public List<MonoBehaviour> inputComponents;
    /// <summary>
    /// Rigidbodies made kinematic while the round is frozen in Awake and released in StartRound. A
    /// cloned pusher's rigidbody is appended only when its original's rigidbody is listed.
    /// </summary>
    public List<Rigidbody> freezeTheseToo;

    public Pushed activePushedObject;
    /// <summary>
    /// A cloned pusher is added here only if its original is already in the list.
    /// </summary>
    public List<Transform> otherTrackedObjects;
    public Transform targetPosition;
    /// <summary>
    /// Radius around the target graphic that triggers the one-time fade and tutorial step. A value
    /// of zero or below still triggers, at the value plus 2, but skips the fade, as Update shows.
    /// </summary>
    public float targetFadeDistance = 4.5f;

    public List<GameObject> monumentObjects;
    public List<GameObject> roundObjects;
    public GameObject targetGraphicObject;

    /// <summary>
    /// Pushers shown and hidden by TogglePusherObjects, including coop clones.
    /// </summary>
    public List<Pusher> activePusherObjects;

    /// <summary>
    /// Set the first time the pushed object comes within range, so Update's check and the fade run
    /// at most once per instance.
    /// </summary>
    protected bool hasDoneFade;

    /// <summary>
    /// Destroyed by CleanUpRound; a Transform entry removes its whole GameObject.
    /// </summary>
    public List<Component> cleanUpTheseComponents;

    public Transform cameraInitialPosition;
    /// <summary>
    /// Entries are disabled in StartRound and re-enabled in ActivateRound, after the camera leaves
    /// InRoundEnter. Each must be a MonoBehaviour, because both loops cast every element to that
    /// type.
    /// </summary>
    public List<Component> disableUntilCameraMove;

    /// <summary>
    /// FadeTargetObject fades the _Color alpha of each renderer's first material from 0.5 to 0,
    /// then disables the renderer.
    /// </summary>
    public List<Renderer> targetFillRenderers;
    /// <summary>
    /// FadeTargetObject fades the _OutlineColor alpha of each renderer's first material from 1 to
    /// 0, then disables the renderer.
    /// </summary>
    public List<Renderer> targetOutlineRenderers;

    public bool overrideCamera;
    public float endroundMaxAngle;

    public float roundTime = 60.0f;
    public float fogDistance = 25f;
    public float nearClippingDistance = 1f;

    public int roundNumber;

	/// <summary>
	/// True from the first frame of StartRoundHelper until the camera leaves InRoundEnter, just
	/// before ActivateRound runs.
	/// </summary>
	public bool startingRound { get; private set; }

    public float override_angleUp = 45f;
    public float override_cameraRetractedDistance = 15f;
    public bool definitelyShowCharacterTutorials;
    public LevelDefinition levelDefinition;
    public float override_nearPostsThreshold = 3.0f;
    public float override_nearTargetRotTarget = 45f;
    public Vector3 override_additionalOffset = Vector3.zero;
    public Transform overrideCameraDirectionTransform;

    /// <summary>
    /// Written by whichever initialize method runs; each one overwrites it.
    /// </summary>
    public RoundController ownerRoundController {
        get;
        protected set;
    }

    /// <summary>
    /// Range only limits the inspector sliders; values assigned from code are not clamped.
    /// </summary>
    [Range(0, 2)]
    public float graceDistance = 0.1f;
    [Range(0, 10)]
    public float nearDistance = 2f;
    [Range(2, 30)]
    public float farDistance = 10f;
    [Range(0, 10)]
    public float nearRotation = 3f;
    [Range(2, 30)]
    public float farRotation = 6f;

    [Range(0, 1)]
    public float nearDistanceScoreThreshold = 0.5f;
    [Range(0, 1)]
    public float distanceRotationSplit = 0.7f;
    [Range(0, 1)]
    public float verticalHorizontalRotationSplit = 0.5f;

    /// <summary>
    /// True while the input components are disabled. It starts false, so the
    /// ToggleInputsEnabled(false) call in Awake goes through.
    /// </summary>
    protected bool inputLocked;

	/// <summary>
	/// Puts the round in a dormant state before any initialize call: inputs off, pushed object and
	/// extra rigidbodies frozen, and every visible piece hidden until StartRound.
	/// </summary>
	protected virtual void Awake()
	{
		startingRound = false;
		ToggleInputsEnabled(false);

		activePushedObject.FreezeLentil(true);
        FreezeTheOthers(true);
		ToggleMonumentObjects(false);

		ToggleRoundObjects(false);
		ToggleTargetGraphicObject(false);
		TogglePushedObject(false);
		TogglePusherObjects(false);
	}

    /// <summary>
    /// Returns overrideCameraDirectionTransform when assigned, else targetPosition. Unity's null
    /// check also treats a destroyed override as absent.
    /// </summary>
    public Transform GetCameraDirectionTransform()
    {
        if (overrideCameraDirectionTransform != null)
            return overrideCameraDirectionTransform;
        else
            return targetPosition;
    }

    /// <summary>
    /// Sets isKinematic on each non-null listed rigidbody: true keeps physics from moving them, and
    /// false hands them back to the simulation.
    /// </summary>
    protected virtual void FreezeTheOthers(bool freeze)
    {
        foreach (Rigidbody rb in freezeTheseToo)
        {
            if (rb == null)
                continue;
            rb.isKinematic = freeze;
        }
    }

    /// <summary>
    /// Single-player binding. Every Pusher in inputComponents gets the same controller, camera
    /// object, target and pushed-object transform, and other input components are left alone. The
    /// pushed object is then bound to that controller too.
    /// </summary>
    public virtual void Initialize(ControllerID playerControls, GameCamera playerCamera, RoundController ownerRoundController)
    {
        this.ownerRoundController = ownerRoundController;

        foreach (MonoBehaviour inputComponent in inputComponents)
        {
            if (inputComponent == null)
                continue;

            if (inputComponent is Pusher)
                ((Pusher)inputComponent).Initialize(playerControls, playerCamera.gameObject, targetPosition, activePushedObject.transform);
        }

        activePushedObject.Initialize(playerControls, playerCamera, this);
    }

    public virtual void InitializeCooperative(GameCamera playerCamera, RoundController ownerRoundController)
    {
        this.ownerRoundController = ownerRoundController;

        // Walks backwards from the original last index because DoCoopRulesCheck appends clones to
        // inputComponents. Clones land past the start index and are never visited, so a clone is
        // never itself cloned, reassigned or destroyed.
        for(int i = inputComponents.Count - 1; i >= 0; i--)
        {
            DoCoopRulesCheck(inputComponents[i], playerCamera);
        }

        // The pushed object is bound with ControllerID.Any rather than one player's controller.
        activePushedObject.Initialize(ControllerID.Any, playerCamera, this);
    }

    // for each pusher, do the right thing if this should destroy, reassign or duplicate it

    protected void DoCoopRulesCheck(Component inputComponent, GameCamera playerCamera)
    {
        // Null entries and non-Pusher components are left untouched.
        if (inputComponent == null)
            return;

        if(inputComponent is Pusher)
        {
            Pusher active = (Pusher)inputComponent;
            // Picks the instruction list by registered player count. Any count other than 2, 3 or
            // 4 leaves this empty list, so the pusher stays as it is.
            List<CoopBehaviour> usingBehaviour = new List<CoopBehaviour>();

            if (MultiplayerController.instance.GetRegisteredPlayerCount() == 2)
            {
                usingBehaviour = active.twoPlayerInstructions;
            } else if (MultiplayerController.instance.GetRegisteredPlayerCount() == 3)
            {
                usingBehaviour = active.threePlayerInstructions;
            } else if (MultiplayerController.instance.GetRegisteredPlayerCount() == 4)
            {
                usingBehaviour = active.fourPlayerInstructions;
            }

            // Instructions run in list order, and several may apply to one pusher. Player N reads
            // registeredPlayers[N - 1], so at least N players must be registered.
            foreach (CoopBehaviour b in usingBehaviour) {
                if (b == CoopBehaviour.Destroy)
                {
                    // Unity destroys the object at the end of the frame, so later instructions in
                    // this list still run on it. The entry stays in inputComponents, where later
                    // null checks skip it.
                    Destroy(active.gameObject);
                }
                else if(b == CoopBehaviour.AssignLeftPlayer1)
                {
                    // Reassigning keeps the existing pusher in place and changes only its
                    // controller and side.
                    active.Initialize(MultiplayerController.instance.registeredPlayers[0].playerControllerID, playerCamera.gameObject, targetPosition, activePushedObject.transform);
                    active.isLeft = true;
                }
                else if (b == CoopBehaviour.AssignLeftPlayer2)
                {
                    active.Initialize(MultiplayerController.instance.registeredPlayers[1].playerControllerID, playerCamera.gameObject, targetPosition, activePushedObject.transform);
                    active.isLeft = true;
                }
                else if (b == CoopBehaviour.AssignLeftPlayer3)
                {
                    active.Initialize(MultiplayerController.instance.registeredPlayers[2].playerControllerID, playerCamera.gameObject, targetPosition, activePushedObject.transform);
                    active.isLeft = true;
                }
                else if (b == CoopBehaviour.AssignLeftPlayer4)
                {
                    active.Initialize(MultiplayerController.instance.registeredPlayers[3].playerControllerID, playerCamera.gameObject, targetPosition, activePushedObject.transform);
                    active.isLeft = true;
                }
                else if (b == CoopBehaviour.AssignRightPlayer1)
                {
                    // Each Right variant differs from its Left counterpart only in leaving isLeft
                    // false.
                    active.Initialize(MultiplayerController.instance.registeredPlayers[0].playerControllerID, playerCamera.gameObject, targetPosition, activePushedObject.transform);
                    active.isLeft = false;
                }
                else if (b == CoopBehaviour.AssignRightPlayer2)
                {
                    active.Initialize(MultiplayerController.instance.registeredPlayers[1].playerControllerID, playerCamera.gameObject, targetPosition, activePushedObject.transform);
                    active.isLeft = false;
                }
                else if (b == CoopBehaviour.AssignRightPlayer3)
                {
                    active.Initialize(MultiplayerController.instance.registeredPlayers[2].playerControllerID, playerCamera.gameObject, targetPosition, activePushedObject.transform);
                    active.isLeft = false;
                }
                else if (b == CoopBehaviour.AssignRightPlayer4)
                {
                    active.Initialize(MultiplayerController.instance.registeredPlayers[3].playerControllerID, playerCamera.gameObject, targetPosition, activePushedObject.transform);
                    active.isLeft = false;
                } else if (b == CoopBehaviour.DuplicateLeftPlayer1)
                {
                    // The clone spawns one unit along the original's forward axis: an original at
                    // (0,0,0) facing +Z gives (0,0,1). It keeps the original's rotation and
                    // parent.
                    GameObject duplicateGO = Instantiate(active.gameObject, active.transform.position + active.transform.forward, active.transform.rotation) as GameObject;
                    duplicateGO.transform.SetParent(active.transform.parent);

                    Pusher duplicate = duplicateGO.GetComponent<Pusher>();
                    // FixAfterDuplicate receives the original GameObject before Initialize binds
                    // the clone to player 1.
                    duplicate.FixAfterDuplicate(active.gameObject);
                    duplicate.Initialize(MultiplayerController.instance.registeredPlayers[0].playerControllerID, playerCamera.gameObject, targetPosition, activePushedObject.transform);
                    duplicate.isLeft = true;

                    // Registering the clone in the same lists as its original lets
                    // TogglePusherObjects show and hide it and ToggleInputsEnabled switch it.
                    activePusherObjects.Add(duplicate);
                    inputComponents.Add(duplicate);
                    if(otherTrackedObjects.Contains(active.transform))
                    {
                        otherTrackedObjects.Add(duplicateGO.transform);
                    }
                    // The clone's rigidbody is frozen and released with the others only when the
                    // original's rigidbody is in freezeTheseToo.
                    if(active.gameObject.GetComponent<Rigidbody>() != null && freezeTheseToo.Contains(active.gameObject.GetComponent<Rigidbody>())) {
                        freezeTheseToo.Add(duplicateGO.GetComponent<Rigidbody>());
                    }
                } else if (b == CoopBehaviour.DuplicateRightPlayer1)
                {
                    // Same spawn point as DuplicateLeftPlayer1; only isLeft differs.
                    GameObject duplicateGO = Instantiate(active.gameObject, active.transform.position + active.transform.forward, active.transform.rotation) as GameObject;
                    duplicateGO.transform.SetParent(active.transform.parent);

                    Pusher duplicate = duplicateGO.GetComponent<Pusher>();
                    duplicate.FixAfterDuplicate(active.gameObject);
                    duplicate.Initialize(MultiplayerController.instance.registeredPlayers[0].playerControllerID, playerCamera.gameObject, targetPosition, activePushedObject.transform);
                    duplicate.isLeft = false;

                    activePusherObjects.Add(duplicate);
                    inputComponents.Add(duplicate);
                    if (otherTrackedObjects.Contains(active.transform))
                    {
                        otherTrackedObjects.Add(duplicateGO.transform);
                    }
                    if (active.gameObject.GetComponent<Rigidbody>() != null && freezeTheseToo.Contains(active.gameObject.GetComponent<Rigidbody>()))
                    {
                        freezeTheseToo.Add(duplicateGO.GetComponent<Rigidbody>());
                    }
                } else if (b == CoopBehaviour.DuplicateLeftPlayer2)
                {
                    // Player 2 clones go one unit behind the original instead: (0,0,-1) for an
                    // original at the origin facing +Z.
                    GameObject duplicateGO = Instantiate(active.gameObject, active.transform.position - active.transform.forward, active.transform.rotation) as GameObject;
                    duplicateGO.transform.SetParent(active.transform.parent);

                    Pusher duplicate = duplicateGO.GetComponent<Pusher>();
                    duplicate.FixAfterDuplicate(active.gameObject);
                    duplicate.Initialize(MultiplayerController.instance.registeredPlayers[1].playerControllerID, playerCamera.gameObject, targetPosition, activePushedObject.transform);
                    duplicate.isLeft = true;

                    activePusherObjects.Add(duplicate);
                    inputComponents.Add(duplicate);
                    if (otherTrackedObjects.Contains(active.transform))
                    {
                        otherTrackedObjects.Add(duplicateGO.transform);
                    }
                    if (active.gameObject.GetComponent<Rigidbody>() != null && freezeTheseToo.Contains(active.gameObject.GetComponent<Rigidbody>()))
                    {
                        freezeTheseToo.Add(duplicateGO.GetComponent<Rigidbody>());
                    }
                } else if (b == CoopBehaviour.DuplicateRightPlayer2)
                {
                    GameObject duplicateGO = Instantiate(active.gameObject, active.transform.position - active.transform.forward, active.transform.rotation) as GameObject;
                    duplicateGO.transform.SetParent(active.transform.parent);

                    Pusher duplicate = duplicateGO.GetComponent<Pusher>();
                    duplicate.FixAfterDuplicate(active.gameObject);
                    duplicate.Initialize(MultiplayerController.instance.registeredPlayers[1].playerControllerID, playerCamera.gameObject, targetPosition, activePushedObject.transform);
                    duplicate.isLeft = false;

                    activePusherObjects.Add(duplicate);
                    inputComponents.Add(duplicate);
                    if (otherTrackedObjects.Contains(active.transform))
                    {
                        otherTrackedObjects.Add(duplicateGO.transform);
                    }
                    if (active.gameObject.GetComponent<Rigidbody>() != null && freezeTheseToo.Contains(active.gameObject.GetComponent<Rigidbody>()))
                    {
                        freezeTheseToo.Add(duplicateGO.GetComponent<Rigidbody>());
                    }
                }
                else if (b == CoopBehaviour.DuplicateLeftPlayer3)
                {
                    // Player 3 clones go back and to the left: with right along +X, that is
                    // (-1,0,-1).
                    GameObject duplicateGO = Instantiate(active.gameObject, active.transform.position - active.transform.forward - active.transform.right, active.transform.rotation) as GameObject;
                    duplicateGO.transform.SetParent(active.transform.parent);

                    Pusher duplicate = duplicateGO.GetComponent<Pusher>();
                    duplicate.FixAfterDuplicate(active.gameObject);
                    duplicate.Initialize(MultiplayerController.instance.registeredPlayers[2].playerControllerID, playerCamera.gameObject, targetPosition, activePushedObject.transform);
                    duplicate.isLeft = true;

                    activePusherObjects.Add(duplicate);
                    inputComponents.Add(duplicate);
                    if (otherTrackedObjects.Contains(active.transform))
                    {
                        otherTrackedObjects.Add(duplicateGO.transform);
                    }
                    if (active.gameObject.GetComponent<Rigidbody>() != null && freezeTheseToo.Contains(active.gameObject.GetComponent<Rigidbody>()))
                    {
                        freezeTheseToo.Add(duplicateGO.GetComponent<Rigidbody>());
                    }
                }
                else if (b == CoopBehaviour.DuplicateRightPlayer3)
                {
                    GameObject duplicateGO = Instantiate(active.gameObject, active.transform.position - active.transform.forward - active.transform.right, active.transform.rotation) as GameObject;
                    duplicateGO.transform.SetParent(active.transform.parent);

                    Pusher duplicate = duplicateGO.GetComponent<Pusher>();
                    duplicate.FixAfterDuplicate(active.gameObject);
                    duplicate.Initialize(MultiplayerController.instance.registeredPlayers[2].playerControllerID, playerCamera.gameObject, targetPosition, activePushedObject.transform);
                    duplicate.isLeft = false;

                    activePusherObjects.Add(duplicate);
                    inputComponents.Add(duplicate);
                    if (otherTrackedObjects.Contains(active.transform))
                    {
                        otherTrackedObjects.Add(duplicateGO.transform);
                    }
                    if (active.gameObject.GetComponent<Rigidbody>() != null && freezeTheseToo.Contains(active.gameObject.GetComponent<Rigidbody>()))
                    {
                        freezeTheseToo.Add(duplicateGO.GetComponent<Rigidbody>());
                    }
                }
                else if (b == CoopBehaviour.DuplicateLeftPlayer4)
                {
                    // Player 4 clones go back and to the right: (1,0,-1) in the same example.
                    GameObject duplicateGO = Instantiate(active.gameObject, active.transform.position - active.transform.forward + active.transform.right, active.transform.rotation) as GameObject;
                    duplicateGO.transform.SetParent(active.transform.parent);

                    Pusher duplicate = duplicateGO.GetComponent<Pusher>();
                    duplicate.FixAfterDuplicate(active.gameObject);
                    duplicate.Initialize(MultiplayerController.instance.registeredPlayers[3].playerControllerID, playerCamera.gameObject, targetPosition, activePushedObject.transform);
                    duplicate.isLeft = true;

                    activePusherObjects.Add(duplicate);
                    inputComponents.Add(duplicate);
                    if (otherTrackedObjects.Contains(active.transform))
                    {
                        otherTrackedObjects.Add(duplicateGO.transform);
                    }
                    if (active.gameObject.GetComponent<Rigidbody>() != null && freezeTheseToo.Contains(active.gameObject.GetComponent<Rigidbody>()))
                    {
                        freezeTheseToo.Add(duplicateGO.GetComponent<Rigidbody>());
                    }
                }
                else if (b == CoopBehaviour.DuplicateRightPlayer4)
                {
                    GameObject duplicateGO = Instantiate(active.gameObject, active.transform.position - active.transform.forward + active.transform.right, active.transform.rotation) as GameObject;
                    duplicateGO.transform.SetParent(active.transform.parent);

                    Pusher duplicate = duplicateGO.GetComponent<Pusher>();
                    duplicate.FixAfterDuplicate(active.gameObject);
                    duplicate.Initialize(MultiplayerController.instance.registeredPlayers[3].playerControllerID, playerCamera.gameObject, targetPosition, activePushedObject.transform);
                    duplicate.isLeft = false;

                    activePusherObjects.Add(duplicate);
                    inputComponents.Add(duplicate);
                    if (otherTrackedObjects.Contains(active.transform))
                    {
                        otherTrackedObjects.Add(duplicateGO.transform);
                    }
                    if (active.gameObject.GetComponent<Rigidbody>() != null && freezeTheseToo.Contains(active.gameObject.GetComponent<Rigidbody>()))
                    {
                        freezeTheseToo.Add(duplicateGO.GetComponent<Rigidbody>());
                    }
                }
            }
        }
    }

    protected virtual void Start () {
	
	}

	/// <summary>
	/// Awake hides every listed object; StartRound and CleanUpRound both show them.
	/// </summary>
	public void ToggleMonumentObjects(bool isActive)
	{
		foreach (GameObject monumentObject in monumentObjects)
		{
			monumentObject.SetActive(isActive);
		}
	}

	/// <summary>
	/// Round objects are hidden in Awake and CleanUpRound. StartRound shows them last, after
	/// disableUntilCameraMove is switched off.
	/// </summary>
	public void ToggleRoundObjects(bool isActive)
	{
		foreach (GameObject roundObject in roundObjects)
		{
			roundObject.SetActive(isActive);
		}
	}

	/// <summary>
	/// Destroyed coop pushers compare equal to null in Unity and are skipped.
	/// </summary>
	public void TogglePusherObjects(bool isActive)
	{
		foreach (Pusher pusher in activePusherObjects)
		{
            if (pusher == null)
                continue;

            if (pusher != null)
                pusher.gameObject.SetActive(isActive);
		}
	}

    public void ToggleTargetGraphicObject(bool isActive)
    {
        targetGraphicObject.SetActive(isActive);
    }

    public void TogglePushedObject(bool isActive)
    {
        activePushedObject.gameObject.SetActive(isActive);
    }

	/// <summary>
	/// Acts only on a real change: it passes when enabling while locked or disabling while
	/// unlocked. A repeat call with the same value returns at once.
	/// </summary>
	public virtual void ToggleInputsEnabled(bool enabled)
    {
        if (enabled != inputLocked)
            return;

		foreach (MonoBehaviour inputComponent in inputComponents)
		{
            if (inputComponent == null)
                continue;

			inputComponent.enabled = enabled;
		}

		// Recorded after the loop, so a second identical call does nothing.
		inputLocked = !enabled;
	}

    /// <summary>
    /// Polls until the pushed object first comes within the fade radius of the target graphic.
    /// Comparing squared distances avoids a square root.
    /// </summary>
    protected virtual void Update()
    {
        if (!hasDoneFade)
        {
            float sqrDistance = (activePushedObject.transform.position - targetGraphicObject.transform.position).sqrMagnitude;
            float cachedDistance = targetFadeDistance;
            // Examples: 4.5 gives a squared threshold of 20.25; 0 becomes 2 (threshold 4), and -1
            // becomes 1 (threshold 1).
            if (cachedDistance <= 0) {
                cachedDistance += 2f;
            }
            cachedDistance *= cachedDistance;
            if (sqrDistance < cachedDistance)
            {
                hasDoneFade = true;
                // Only a positive radius starts the fade. Otherwise the target graphic stays
                // visible, but the tutorial step below still fires.
                if(targetFadeDistance > 0)
                    StartCoroutine(FadeTargetObject());

                // Round 1 shows the lock tutorial at once. Later rounds set the pushed object's
                // checkForInputToTutorial flag instead.
                if (roundNumber == 1)
                    activePushedObject.CreateLockTutorial();
                else
                    activePushedObject.checkForInputToTutorial = true;
            }
        }
    }

    /// <summary>
    /// Fades fill and outline over 5 seconds of game time, then disables both sets of renderers.
    /// </summary>
    protected IEnumerator FadeTargetObject()
    {
        Debug.Log("Fade target!");
        float fadeTime = 5;
        float timer = 0;
        while (timer < fadeTime)
        {
            // The timer advances before the yield, so the first colour is applied a frame later
            // with percent already above 0. The last pass can exceed 1, which Mathf.Lerp clamps.
            // Example: timer 2.5 gives percent 0.5, fill alpha 0.25 and outline alpha 0.5.
            timer += Time.deltaTime;

            yield return null;

            float percent = timer / fadeTime;
            float alpha = Mathf.Lerp(0.5f, 0, percent);
            Color fillColor = new Color(1f, 1f, 1f, alpha);

            foreach (Renderer renderer in targetFillRenderers)
            {
                // Reading renderer.materials gives per-renderer material instances, so each
                // renderer changes alone; only index 0 is set.
                renderer.materials[0].SetColor("_Color", fillColor);
            }

            alpha = Mathf.Lerp(1f, 0f, percent);
            Color outlineColor = new Color(1f, 1f, 1f, alpha);

            foreach (Renderer renderer in targetOutlineRenderers)
            {
                renderer.materials[0].SetColor("_OutlineColor", outlineColor);
            }
        }

        foreach (Renderer renderer in targetFillRenderers)
        {
            renderer.enabled = false;
        }

        foreach (Renderer renderer in targetOutlineRenderers)
        {
            renderer.enabled = false;
        }
    }

    /// <summary>
    /// Reveals and unfreezes the round but keeps inputs locked and disableUntilCameraMove off; the
    /// coroutine enables them once the camera finishes entering.
    /// </summary>
    public virtual void StartRound(GameCamera gameCamera)
    {
        ToggleMonumentObjects(true);
        ToggleTargetGraphicObject(true);
        TogglePushedObject(true);
        TogglePusherObjects(true);

		if (roundNumber == 3)
		{
			Debug.Log("unfreezing three");
		}
		// The pushed object and extra rigidbodies can move from here on, before inputs are enabled
		// in ActivateRound.
		activePushedObject.FreezeLentil(false);
        FreezeTheOthers(false);

        foreach (MonoBehaviour disableUntilMove in disableUntilCameraMove)
        {
            disableUntilMove.enabled = false;
        }

        ToggleRoundObjects(true);
		StartCoroutine(StartRoundHelper(gameCamera));
    }

	/// <summary>
	/// Links StartRound to ActivateRound; startingRound stays true for the whole camera entry.
	/// </summary>
	protected IEnumerator StartRoundHelper(GameCamera gameCamera)
	{
		startingRound = true;

		// The first state check happens a frame after StartRound. If the camera is not in
		// InRoundEnter then, ActivateRound runs at once.
		yield return null;

		while (gameCamera.cameraStateMachine.State == GameCameraMode.InRoundEnter)
		{
			yield return null;
		}

		startingRound = false;

		ActivateRound();
	}

	/// <summary>
	/// Enables inputs, unfreezes the pushed object again, re-enables disableUntilCameraMove and
	/// chooses which tutorials to show.
	/// </summary>
	public virtual void ActivateRound()
	{
        Debug.Log("Activate round: " + gameObject.name);

        ToggleInputsEnabled(true);

        // Repeats the unfreeze from StartRound, so a direct call that skips StartRound still
        // releases the pushed object.
        activePushedObject.FreezeLentil(false);

        foreach (MonoBehaviour disableUntilMove in disableUntilCameraMove)
        {
            disableUntilMove.enabled = true;
        }

		foreach (MonoBehaviour inputComponent in inputComponents)
        {
            if (inputComponent == null)
                continue;


			if (inputComponent is Pusher)
            {
                // In coop mode every pusher shows its tutorial each round. Otherwise only round 1
                // or below, or definitelyShowCharacterTutorials, shows it, and later rounds set
                // checkForInputToTutorial instead.
                if(MultiplayerController.instance.isCooperativeMode)
                    ((Pusher)inputComponent).CreateTutorial();
                else
                { 
				    if(roundNumber <= 1 || definitelyShowCharacterTutorials)
					    ((Pusher)inputComponent).CreateTutorial();
				    else
				    	((Pusher)inputComponent).checkForInputToTutorial = true;
                }
            }
        }

		if (roundNumber == 1)
		{
			activePushedObject.CreatePushTutorial();
		}
	}

	/// <summary>
	/// Freezes the pushed object, lets it react to the round end and hides the target graphic.
	/// Monuments, pushers and round objects stay until CleanUpRound.
	/// </summary>
	public void EndRound()
    {
        activePushedObject.FreezeLentil(true);
		activePushedObject.OnRoundEnd();
        ToggleTargetGraphicObject(false);
    }

	public void CleanUpRound()
	{
		// Monuments stay visible after cleanup, while round objects and pushers are hidden.
		ToggleMonumentObjects(true);
		ToggleRoundObjects(false);
        TogglePusherObjects(false);

        foreach (Component cleanUp in cleanUpTheseComponents)
		{
            // Unity cannot destroy a Transform on its own, so such entries remove their whole
            // GameObject; other components are removed alone.
            if(cleanUp is Transform)
			    Destroy(cleanUp.gameObject);
            else
                Destroy(cleanUp);
		}
	}

	/// <summary>
	/// The base score is a constant 5, whatever happened in the round.
	/// </summary>
	public virtual float ScoreRound()
	{
		return 5;
	}
}
