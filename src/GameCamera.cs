/*
 * Drives the gameplay camera through a MonsterLove state machine, which calls this class's methods
 * named after the current GameCameraMode plus _Enter or _FixedUpdate. InitializeRoundCamera sets
 * the framing and starts a timed move into InRoundMain. There the camera follows the pushed object
 * at a tilted offset, backs away when other tracked objects near the screen edges, and switches to
 * InRoundNearTarget to orbit once the object nears its target. SwitchToEndRound and
 * InitializeEndGameCamera start orbits that slow down and may swing back and forth within an angle
 * limit. All states share the base direction, tilt, distance and orbit angle and speed fields.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MonsterLove.StateMachine;

public class GameCamera : MonoBehaviour
{
    /// <summary>
    /// Created in Awake; the library then calls the methods of this component named after the
    /// current state, such as InRoundMain_FixedUpdate.
    /// </summary>
    public StateMachine<GameCameraMode> cameraStateMachine { get; protected set; }
    /// <summary>
    /// Orbit speeds in degrees per second. Each end-of-round or end-game orbit starts at the
    /// maximum and loses RAMP degrees per second every second until it reaches the minimum, so 25
    /// down to 2.5 takes 22.5 s. The minimum also sets the 2.5 s length of the start-of-round move.
    /// </summary>
    const float NEAR_TARGET_ROT_SPEED_MAX = 25f;
    const float NEAR_TARGET_ROT_SPEED_MIN = 2.5f;
    const float NEAR_TARGET_ROT_SPEED_RAMP = 1f;
    public Camera camera;
    public Kino.Fog fogScript;
    

    /// <summary>
    /// Current and baseline rate, in units per second, at which the camera backs away or returns.
    /// CheckTrackedObjectZoom ramps the current rate up while an object is far outside the margin
    /// and never lets it fall below the baseline.
    /// </summary>
    private float retractSpeed = 4f;
    private float targetRetractSpeed = 4f;
    /// <summary>
    /// Seconds that every tracked object must stay inside the margin before the camera starts
    /// moving back in.
    /// </summary>
    private float zoomOutWaitTime = 1f;

    /// <summary>
    /// Viewport margin: a tracked object whose viewport x or y is below 0.13 or above 0.87 makes
    /// the camera back away.
    /// </summary>
    private float zoomThreshold = 0.13f;

    /// <summary>
    /// Framing used when a round does not override the camera: tilt in degrees, distance from the
    /// tracked object, the distance to the target that starts the near-target orbit, and the orbit
    /// angle to reach.
    /// </summary>
    private float default_angleUp = 45;
    private float default_cameraRetractedDistance = 15;
    /// <summary>
    /// Level direction from which the camera looks at the tracked object; every state builds its
    /// camera direction by tilting this vector and then orbiting it.
    /// </summary>
    private Vector3 offsetDirection;
    private float default_nearTargetThreshold = 3;
    private float default_nearTargetRotTarget = 75f;

    /// <summary>
    /// Values for the current round or end game, which the working values below are eased or
    /// clamped toward. In the end-round and end-game orbits only the sign of
    /// target_nearTargetRotTarget is read, as the turning direction, and a swing that hits its
    /// limit overwrites it with plus or minus one.
    /// </summary>
    private float target_angleUp = 45;
    private float target_cameraRetractedDistance = 15;
    private float target_nearTargetThreshold = 3;
    private float target_nearTargetRotTarget = 75f;
    /// <summary>
    /// Working values read by the state methods. InitializeRoundCamera copies the targets into
    /// them, and the zoom check moves cameraRetractedDistance away from its target and back.
    /// </summary>
    private float angleUp = 45;
    private float cameraRetractedDistance = 15;
    /// <summary>
    /// Orbit angle in degrees about world up, applied on top of offsetDirection.
    /// InRoundNearTarget_Enter and EndRound_Enter recompute it, but EndGame_Enter keeps whatever
    /// value the previous state left.
    /// </summary>
    private float nearTargetRotAngle = 0f;
    private float nearTargetRotSpeed = 25f;
    
    private Transform trackedPushedObject;
    private List<Transform> otherObjects;
    private Transform targetPosition;
    private float zoomInTimer;

    /// <summary>
    /// Half-width in degrees of the end-round swing around the entry angle. Zero, as set for rounds
    /// without a camera override, lets the orbit turn without limit.
    /// </summary>
    private float maxAngle;
    private Vector3 additionalOffset = Vector3.zero;
    
    //endround
    private float endRoundEntryAngle;

    //endgame
    private float endGameMaxAngle;
    /// <summary>
    /// Centre of the end-game swing, whose half-width is endGameMaxAngle; a half-width of zero or
    /// less leaves the orbit unbounded.
    /// </summary>
    private float endGameTargetAngle;
    private float endGameAngle;

    void Awake()
    {
        // Starts in None, which has no methods here, so no state method runs until a round or end
        // game is set up.
        cameraStateMachine = StateMachine<GameCameraMode>.Initialize(this);
        cameraStateMachine.ChangeState(GameCameraMode.None);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Subscribes for later changes and applies the current setting at once. OnDestroy removes
        // the handler so the options model stops calling into a destroyed camera.
        Singleton<OptionsModel>.instance.fovUpdated += FOVUpdated;
        FOVUpdated(Singleton<OptionsModel>.instance.fovSetting);
    }

    void OnDestroy()
    {
        Singleton<OptionsModel>.instance.fovUpdated -= FOVUpdated;
    }

    void FOVUpdated(float fov)
    {
        camera.fieldOfView = fov;
    }

    public void InitializeRoundCamera(RoundInstance roundInstance, List<Transform> otherObjects = null)
    {
        // With an override, every framing value and the end-round swing limit come from the round.
        // Otherwise the defaults apply, and a maxAngle of zero leaves the end-round orbit
        // unbounded.
        if (roundInstance.overrideCamera)
        {
            target_angleUp = roundInstance.override_angleUp;
            target_cameraRetractedDistance = roundInstance.override_cameraRetractedDistance;
            target_nearTargetThreshold = roundInstance.override_nearPostsThreshold;
            target_nearTargetRotTarget = roundInstance.override_nearTargetRotTarget;
            maxAngle = roundInstance.endroundMaxAngle;
        }
        else
        {
            target_angleUp = default_angleUp;
            target_cameraRetractedDistance = default_cameraRetractedDistance;
            target_nearTargetThreshold = default_nearTargetThreshold;
            target_nearTargetRotTarget = default_nearTargetRotTarget;
            maxAngle = 0;
        }

        // Read from the round even when it does not override the camera.
        additionalOffset = roundInstance.override_additionalOffset;

        // Start from the target values and the full orbit speed so zoom-out and the end-round
        // slow-down from an earlier round do not carry over.
        angleUp = target_angleUp;
        cameraRetractedDistance = target_cameraRetractedDistance;
        nearTargetRotSpeed = NEAR_TARGET_ROT_SPEED_MAX;
        
        // Cached because the state methods read these transforms every fixed step.
        trackedPushedObject = roundInstance.activePushedObject.GetObjectTrackedPosition();
        // A null list becomes an empty one so the zoom check and RemoveTrackedObject can iterate
        // it.
        this.otherObjects = (otherObjects == null) ? new List<Transform>() : otherObjects;
        targetPosition = roundInstance.targetPosition; 
        
        // Points from the round's camera-direction transform to the pushed object's
        // camera-direction point. The camera is therefore placed on the far side of the pushed
        // object from the round's transform.
        offsetDirection = roundInstance.activePushedObject.GetCameraDirectionPosition().position - roundInstance.GetCameraDirectionTransform().position;
        offsetDirection.y = 0;//lock it to be horizontal plane
        Vector3 horizontalAxis = Vector3.Cross(offsetDirection, Vector3.up);

        // Tilts the level direction by angleUp (45 degrees with the defaults) about the horizontal
        // axis perpendicular to it. The camera then sits cameraRetractedDistance along this vector
        // and looks back down it.
        Vector3 directionVector = Quaternion.AngleAxis(angleUp, horizontalAxis) * offsetDirection.normalized;

        // additionalOffset is turned about world up by the unsigned angle, 0 to 180 degrees,
        // between offsetDirection and world back.
        Vector3 positionTarget = trackedPushedObject.position + cameraRetractedDistance * directionVector.normalized + Quaternion.AngleAxis(Vector3.Angle(offsetDirection, Vector3.back), Vector3.up) * additionalOffset; //this bit is a hack to make it so it always points in the direction of the target, so we remove rotation on it.
        Quaternion rotationTarget = Quaternion.LookRotation(-directionVector, Vector3.up);

        // The coroutine runs up to its first yield immediately, so the state is already
        // InRoundEnter when this returns.
        StartCoroutine(PerformStartOfRound(roundInstance.cameraInitialPosition, positionTarget, rotationTarget));
    }

    /// <summary>
    /// Moves from the round's fixed starting transform, not from wherever the camera was, to the
    /// computed pose over 2.5 s with quadratic ease-in-out. It then hands over to InRoundMain.
    /// </summary>
    IEnumerator PerformStartOfRound(Transform roundCameraInitialTransform, Vector3 targetPosition, Quaternion targetRotation)
    {
       
        cameraStateMachine.ChangeState(GameCameraMode.InRoundEnter);
        transform.position = roundCameraInitialTransform.position;
        transform.rotation = roundCameraInitialTransform.rotation;

        float scanTime = NEAR_TARGET_ROT_SPEED_MIN;
        float timer = 0;
        while (timer < scanTime)
        {
            yield return null;
            timer += Time.deltaTime;
            float percent = timer / scanTime;

            percent = Easing.Quadratic.InOut(percent);
            
            transform.position = Vector3.Lerp(roundCameraInitialTransform.position, targetPosition, percent);
            transform.rotation = Quaternion.Lerp(roundCameraInitialTransform.rotation, targetRotation, percent);
        }

        // Sets the exact pose, since the last step of the loop depends on frame timing.
        transform.position = targetPosition;
        transform.rotation = targetRotation;

        cameraStateMachine.ChangeState(GameCameraMode.InRoundMain);
    }
    /// <summary>
    /// Walks backwards so RemoveAt does not skip the element that slides into the freed index.
    /// Every entry for the given object is removed, and null entries, which include destroyed
    /// objects, are skipped.
    /// </summary>
    public void RemoveTrackedObject(GameObject removeThis)
    {
        for (int i = otherObjects.Count - 1; i >= 0; i--)
        {
            if (otherObjects[i] == null)
                continue;

            if (otherObjects[i].gameObject == removeThis)
                otherObjects.RemoveAt(i);
        }
    }


    /// <summary>
    /// Only starts a transition when the distance differs; SetClippingDistance has no such check
    /// and always starts one.
    /// </summary>
    public void SetFogDistance(float fogDistance)
    {
        if (fogDistance != fogScript.startDistance)
        {
            StartCoroutine(ChangeFogDistance(fogDistance));
        }
    }

    /// <summary>
    /// Blends the fog start distance linearly over 0.2 s from its value at call time, then sets the
    /// exact value.
    /// </summary>
    IEnumerator ChangeFogDistance(float fogDistance)
    {
        float changeTime = 0.2f;

        float timer = 0;

        float startDistance = fogScript.startDistance;

        while (timer < changeTime)
        {
            yield return null;
            timer += Time.deltaTime;
            fogScript.startDistance = Mathf.Lerp(startDistance, fogDistance, timer / changeTime);
        }

        fogScript.startDistance = fogDistance;
    }



    public void SetClippingDistance(float clippingDistance)
    {
        StartCoroutine(ChangeClippingDistance(clippingDistance));
    }

    /// <summary>
    /// Same 0.2 s linear blend as ChangeFogDistance, applied to the near clip plane.
    /// </summary>
    IEnumerator ChangeClippingDistance(float clippingDistance)
    {
        float changeTime = 0.2f;

        float timer = 0;

        float startDistance = camera.nearClipPlane;

        while (timer < changeTime)
        {
            yield return null;
            timer += Time.deltaTime;
            camera.nearClipPlane = Mathf.Lerp(startDistance, clippingDistance, timer / changeTime);
        }

        camera.nearClipPlane = clippingDistance;
    }

    /// <summary>
    /// Runs once per fixed step from the in-round states. It stops at the first tracked object
    /// outside the margin, so outside measures only that object's overshoot. Example with a 0.02 s
    /// fixed step: an object at viewport x 0.0 gives outside 0.13, which is above 4 × 0.02 = 0.08,
    /// so retractSpeed grows by 0.08 that step. At x 0.06, outside is 0.07 and the rate falls back
    /// toward 4.
    /// </summary>
    public void CheckTrackedObjectZoom()
    {
        float outside = 0;
        bool isZoomingOut = false;
        //track all the objects for screen position
        foreach (var trackedObject in otherObjects)
        {
            if (trackedObject == null)
                continue;
            // Viewport coordinates run from 0 to 1 across the visible screen, so the margin is a
            // fraction of its width and height.
            var viewportPos = camera.WorldToViewportPoint(trackedObject.position);

            //in normal screen coords
            if (viewportPos.x < zoomThreshold)
            {
                float temp = zoomThreshold - viewportPos.x;
                if (temp > outside)
                    outside = temp;
                isZoomingOut = true;
                break;
            }

            if (viewportPos.y < zoomThreshold)
            {
                float temp = zoomThreshold - viewportPos.y;
                if (temp > outside)
                    outside = temp;
                isZoomingOut = true;
                break;
            }

            if (viewportPos.x > (1 - zoomThreshold))
            {
                float temp = viewportPos.x - (1 - zoomThreshold);
                if (temp > outside)
                    outside = temp;
                isZoomingOut = true;
                break;
            }

            if (viewportPos.y > (1 - zoomThreshold))
            {
                float temp = viewportPos.y - (1 - zoomThreshold);
                if (temp > outside)
                    outside = temp;
                isZoomingOut = true;
                break;
            }
        }

        if (outside > targetRetractSpeed * Time.fixedDeltaTime)
        {
            retractSpeed += targetRetractSpeed * Time.fixedDeltaTime;
        }
        else
        {
            retractSpeed -= targetRetractSpeed * Time.fixedDeltaTime;
            if (retractSpeed < targetRetractSpeed)
                retractSpeed = targetRetractSpeed;
        }

        // While any object is out, the distance grows and the wait restarts at 1 s. Only after a
        // full second with every object inside does the camera move back in, and never closer than
        // the target distance.
        if (isZoomingOut)
        {
            cameraRetractedDistance += retractSpeed * Time.fixedDeltaTime;

            zoomInTimer = zoomOutWaitTime;
        }
        else
        {
            zoomInTimer -= Time.fixedDeltaTime;

            if (zoomInTimer < 0 && cameraRetractedDistance > target_cameraRetractedDistance)
            {
                cameraRetractedDistance -= retractSpeed * Time.fixedDeltaTime;

                if (cameraRetractedDistance < target_cameraRetractedDistance)
                    cameraRetractedDistance = target_cameraRetractedDistance;
            }
        }
    }

    public void SwitchToEndRound()
    {
        cameraStateMachine.ChangeState(GameCameraMode.EndRound);
    }

    /// <summary>
    /// Per-step follow while the pushed object is away from its target. The zoom check runs first,
    /// so the distance used below already includes this step's backing away or return.
    /// </summary>
    void InRoundMain_FixedUpdate()
    {
        CheckTrackedObjectZoom();

        // Measured before this step's camera move; the switch below compares it with
        // target_nearTargetThreshold, which is 3 units with the defaults.
        var difVec = trackedPushedObject.position - targetPosition.position;

        Vector3 horizontalAxis = Vector3.Cross(offsetDirection, Vector3.up);

        Vector3 directionVector = Quaternion.AngleAxis(angleUp, horizontalAxis) * offsetDirection.normalized;
        Vector3 positionTarget = trackedPushedObject.position + cameraRetractedDistance * directionVector.normalized + Quaternion.AngleAxis(Vector3.Angle(offsetDirection, Vector3.back), Vector3.up) * additionalOffset; //this bit is a hack to make it so it always points in the direction of the target, so we remove rotation on it.
        Quaternion rotationTarget = Quaternion.LookRotation(-directionVector, Vector3.up);

        // Covers min(3 × step, 0.4) of the remaining gap each step, e.g. 6% with a 0.02 s step,
        // giving a smooth follow that lags behind fast movement.
        float lerpSpeed = Mathf.Min(3f * Time.fixedDeltaTime, 0.4f);
        transform.position = Vector3.Lerp(transform.position, positionTarget, lerpSpeed);
        transform.rotation = Quaternion.Lerp(transform.rotation, rotationTarget, lerpSpeed);

        //change to near target mode if close:
        if (difVec.magnitude < target_nearTargetThreshold)
            cameraStateMachine.ChangeState(GameCameraMode.InRoundNearTarget);
    }

    /// <summary>
    /// Starts the orbit from the camera's current level bearing so the switch does not jump.
    /// Vector3.Angle is unsigned, so the start lies between 0 and 180 degrees whichever side the
    /// camera is on. additionalOffset is removed first so it does not skew the bearing.
    /// </summary>
    void InRoundNearTarget_Enter()
    {
        //calculate the angle we start at:
        var cameraDir = transform.position - additionalOffset - trackedPushedObject.position;
        cameraDir.y = 0f;

        float angle = Vector3.Angle(cameraDir, offsetDirection);
        nearTargetRotAngle = angle;
        Debug.Log("InRoundNearTarget_Enter calculated angle " + angle);
    }

    /// <summary>
    /// Turns the orbit angle toward target_nearTargetRotTarget at nearTargetRotSpeed degrees per
    /// second and stops on it; from 10 to 75 at 25 deg/s takes 2.6 s. The camera follows at min(1 ×
    /// step, 0.4) of the gap per step, slower than in InRoundMain.
    /// </summary>
    void InRoundNearTarget_FixedUpdate()
    {
        if (nearTargetRotAngle < target_nearTargetRotTarget)
        {
            nearTargetRotAngle += Time.fixedDeltaTime * nearTargetRotSpeed;
            nearTargetRotAngle = Mathf.Min(target_nearTargetRotTarget, nearTargetRotAngle);
        }
        else if(nearTargetRotAngle > target_nearTargetRotTarget) //shouldn't ever hit this, but whatever
        {
            nearTargetRotAngle -= Time.fixedDeltaTime * nearTargetRotSpeed;
            nearTargetRotAngle = Mathf.Max(target_nearTargetRotTarget, nearTargetRotAngle);
        }

        Vector3 horizontalAxis = Vector3.Cross(offsetDirection.normalized, Vector3.up);

        Vector3 directionVector = Quaternion.AngleAxis(angleUp, horizontalAxis) * offsetDirection.normalized;
        // The orbit is applied after the tilt and about world up, so the camera's height above the
        // object stays the same while it circles.
        directionVector = Quaternion.AngleAxis(nearTargetRotAngle, Vector3.up) * directionVector;
        
        CheckTrackedObjectZoom();
        // Here the offset's turn is measured from the orbited direction rather than
        // offsetDirection, so it moves with the camera around the object.
        Vector3 positionTarget = trackedPushedObject.position + cameraRetractedDistance * directionVector.normalized + Quaternion.AngleAxis(Vector3.Angle(directionVector, Vector3.back), Vector3.up) * additionalOffset; //this bit is a hack to make it so it always points in the direction of the target, so we remove rotation on it.
        Quaternion rotationTarget = Quaternion.LookRotation(-directionVector, Vector3.up);

        float lerpSpeed = Mathf.Min(1f * Time.fixedDeltaTime, 0.4f);
        transform.position = Vector3.Lerp(transform.position, positionTarget, lerpSpeed);
        transform.rotation = Quaternion.Lerp(transform.rotation, rotationTarget, lerpSpeed);
    }

    /// <summary>
    /// Resets the orbit to full speed and starts it from the camera's current bearing. The bearing
    /// is signed to match the turning direction held in target_nearTargetRotTarget and kept as the
    /// centre of the swing.
    /// </summary>
    void EndRound_Enter()
    {
        nearTargetRotSpeed = NEAR_TARGET_ROT_SPEED_MAX;

        //calculate the angle we start at:
        var cameraDir = transform.position - trackedPushedObject.position;
        cameraDir.y = 0f;

        float angle = Vector3.Angle(cameraDir, offsetDirection);

        nearTargetRotAngle = target_nearTargetRotTarget < 0 ? -angle : angle;

        endRoundEntryAngle = nearTargetRotAngle;
    }

    /// <summary>
    /// Pulls a zoomed-out camera back in at five times retractSpeed and slows the orbit by 1 deg/s
    /// every second down to 2.5. When maxAngle is positive, the orbit reverses at entry angle ±
    /// maxAngle by flipping the sign stored in target_nearTargetRotTarget. Example: entry 60,
    /// maxAngle 30, turning positive: the angle stops at 90, then runs back toward 30.
    /// </summary>
    void EndRound_FixedUpdate()
    {
        if (cameraRetractedDistance > target_cameraRetractedDistance)
        {
            cameraRetractedDistance -= retractSpeed * 5f * Time.fixedDeltaTime;
            if (cameraRetractedDistance < target_cameraRetractedDistance)
                cameraRetractedDistance = target_cameraRetractedDistance;
        }

        nearTargetRotSpeed -= Time.fixedDeltaTime * NEAR_TARGET_ROT_SPEED_RAMP;

        if (nearTargetRotSpeed < NEAR_TARGET_ROT_SPEED_MIN)
            nearTargetRotSpeed = NEAR_TARGET_ROT_SPEED_MIN;

        nearTargetRotAngle += (target_nearTargetRotTarget < 0 ? -Time.fixedDeltaTime : Time.fixedDeltaTime) * nearTargetRotSpeed;
        if (maxAngle > 0)
        {
            if (nearTargetRotAngle > endRoundEntryAngle + maxAngle)
            {
                nearTargetRotAngle = endRoundEntryAngle + maxAngle;
                target_nearTargetRotTarget = -1f;
            }
            else if (nearTargetRotAngle < endRoundEntryAngle - maxAngle)
            {
                nearTargetRotAngle = endRoundEntryAngle - maxAngle;
                target_nearTargetRotTarget = 1f;
            }
        }
        
        Vector3 horizontalAxis = Vector3.Cross(offsetDirection.normalized, Vector3.up);

        Vector3 directionVector = Quaternion.AngleAxis(angleUp, horizontalAxis) * offsetDirection.normalized;
        directionVector = Quaternion.AngleAxis(nearTargetRotAngle, Vector3.up) * directionVector;


        // No additionalOffset in this state, so the camera circles the tracked object's own
        // position.
        Vector3 positionTarget = trackedPushedObject.position + cameraRetractedDistance * directionVector.normalized;

        Quaternion rotationTarget = Quaternion.LookRotation(-directionVector, Vector3.up);

        float lerpSpeed = Mathf.Min(3f * Time.fixedDeltaTime, 0.4f);
        transform.position = Vector3.Lerp(transform.position, positionTarget, lerpSpeed);
        transform.rotation = Quaternion.Lerp(transform.rotation, rotationTarget, lerpSpeed);
    }
    
    /// <summary>
    /// Re-aims the camera at a new object for the end of the game. Tilt and distance are applied at
    /// once with no easing, the orbit speed is reset, and the object's forward axis becomes the
    /// base direction as it is, without flattening. Changing state runs EndGame_Enter.
    /// </summary>
    public void InitializeEndGameCamera(Transform trackedObject, float angle, float distance, float endGameMaxAngle, float endGameTargetAngle)
    {
        trackedPushedObject = trackedObject;
        cameraRetractedDistance = distance;
        target_cameraRetractedDistance = distance;
        target_angleUp = angle;
        angleUp = angle;
        this.endGameMaxAngle = endGameMaxAngle;
        this.endGameTargetAngle = endGameTargetAngle;
        
        nearTargetRotSpeed = NEAR_TARGET_ROT_SPEED_MAX;
        
        offsetDirection = trackedObject.forward;

        cameraStateMachine.ChangeState(GameCameraMode.EndGame);
    }

    /// <summary>
    /// Clamps the carried orbit angle into endGameTargetAngle ± endGameMaxAngle, flipping the
    /// turning direction at whichever bound it hit. It then moves linearly over 1 s from the
    /// current pose to the pose for that angle.
    /// </summary>
    private IEnumerator EndGame_Enter()
    {
        Vector3 posAtEndGameEnter = transform.position;
        Quaternion rotAtEndGameEnter = transform.rotation;
        
        Vector3 cross = Vector3.Cross(offsetDirection.normalized, Vector3.up);
        Vector3 direction = Quaternion.AngleAxis(angleUp, cross) * offsetDirection.normalized;

        if (endGameMaxAngle > 0)
        {
            if (nearTargetRotAngle > endGameTargetAngle + endGameMaxAngle)
            {
                nearTargetRotAngle = endGameTargetAngle + endGameMaxAngle;
                target_nearTargetRotTarget = -1f;
            }
            else if (nearTargetRotAngle < endGameTargetAngle - endGameMaxAngle)
            {
                nearTargetRotAngle = endGameTargetAngle - endGameMaxAngle;
                target_nearTargetRotTarget = 1f;
            }
        }
        
        
        direction = Quaternion.AngleAxis(nearTargetRotAngle, Vector3.up) * direction;

        Vector3 posTarget = trackedPushedObject.position + cameraRetractedDistance * direction.normalized;
        Quaternion rotTarget = Quaternion.LookRotation(-direction, Vector3.up);
        
        float moveTime = 1;
        float moveTimer = 0f;
        while (moveTimer < moveTime)
        {
            transform.position = Vector3.Lerp(posAtEndGameEnter, posTarget, moveTimer / moveTime);
            transform.rotation = Quaternion.Lerp(rotAtEndGameEnter, rotTarget, moveTimer / moveTime);;
            
            yield return null;
            moveTimer += Time.deltaTime;
        }

        transform.position = posTarget;
        transform.rotation = rotTarget;
    }

    
    /// <summary>
    /// Same slowing, bounded orbit as EndRound_FixedUpdate, but centred on endGameTargetAngle
    /// instead of the entry angle. The pose is set directly each step with no lag, so the camera
    /// stays locked to the object.
    /// </summary>
    private void EndGame_FixedUpdate()
    {
        if (cameraRetractedDistance > target_cameraRetractedDistance)
        {
            cameraRetractedDistance -= retractSpeed * 5f * Time.fixedDeltaTime;
            if (cameraRetractedDistance < target_cameraRetractedDistance)
                cameraRetractedDistance = target_cameraRetractedDistance;
        }

        nearTargetRotSpeed -= Time.fixedDeltaTime * NEAR_TARGET_ROT_SPEED_RAMP;

        if (nearTargetRotSpeed < NEAR_TARGET_ROT_SPEED_MIN)
            nearTargetRotSpeed = NEAR_TARGET_ROT_SPEED_MIN;

        nearTargetRotAngle += (target_nearTargetRotTarget < 0 ? -Time.fixedDeltaTime : Time.fixedDeltaTime) * nearTargetRotSpeed;
        if (endGameMaxAngle > 0)
        {
            if (nearTargetRotAngle > endGameTargetAngle + endGameMaxAngle)
            {
                nearTargetRotAngle = endGameTargetAngle + endGameMaxAngle;
                target_nearTargetRotTarget = -1f;
            }
            else if (nearTargetRotAngle < endGameTargetAngle - endGameMaxAngle)
            {
                nearTargetRotAngle = endGameTargetAngle - endGameMaxAngle;
                target_nearTargetRotTarget = 1f;
            }
        }
        
        Vector3 horizontalAxis = Vector3.Cross(offsetDirection.normalized, Vector3.up);

        Vector3 directionVector = Quaternion.AngleAxis(angleUp, horizontalAxis) * offsetDirection.normalized;
        directionVector = Quaternion.AngleAxis(nearTargetRotAngle, Vector3.up) * directionVector;
        Vector3 positionTarget = trackedPushedObject.position + cameraRetractedDistance * directionVector.normalized;
        Quaternion rotationTarget = Quaternion.LookRotation(-directionVector, Vector3.up);

        transform.position = positionTarget;
        transform.rotation = rotationTarget;
    }
}
