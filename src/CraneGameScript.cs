/*
 * Drives a crane claw from five buttons. Each physics step turns the held direction buttons into a
 * move of craneMover across its local x–z plane, clamps it to ±craneBounds, and sets its height
 * from the dip depth. Pressing down starts a coroutine that lowers the claw and raises it again.
 * Update copies the mover's position onto the bars and sphere. Two looping servo sounds are heard
 * only while the claw moves or dips.
 */
using UnityEngine;
using System.Collections;

public class CraneGameScript : MonoBehaviour 
{
    public GameObject xBar;
    public GameObject zBar;
    public GameObject sphere;

    public BayonVehicleButton forwardButton;
    public BayonVehicleButton backwardButton;
    public BayonVehicleButton leftButton;
    public BayonVehicleButton rightButton;
    public BayonVehicleButton downButton;

    public SpringJoint craneJoint;
    public Rigidbody craneMover;

    private bool doingCraneDip = false;

    private AudioSource servoSound;
    private AudioSource servoSound2;

    public float craneBounds = 64f;
    public float craneMoveSpeed = 4f;

    /// <summary>
    /// Current dip depth, written only by DoCraneDip and applied as the negative local y of
    /// craneMover each FixedUpdate.
    /// </summary>
    private float dist;

    private void OnEnable()
    {
        servoSound = AudioController.instance.PlayMovingPositioned(SoundEnum.ServoLoop, this.transform, null, 1);
        servoSound.loop = true;
        servoSound.volume = 0;
        servoSound.pitch = 0.25f;

        servoSound2 = AudioController.instance.PlayMovingPositioned(SoundEnum.ServoLoop, this.transform, null, 1);
        servoSound2.loop = true;
        servoSound2.volume = 0;
        servoSound2.pitch = 0.5f;
    }

    private void OnDisable()
    {
        if (servoSound != null)
            Destroy(servoSound.gameObject);

        if (servoSound2 != null)
            Destroy(servoSound2.gameObject);

        // Disabling stops a running dip, so the crane is raised and may dip again when enabled.
        doingCraneDip = false;
        dist = 0f;
    }

    private void Update()
    {
        xBar.transform.localPosition = craneMover.transform.localPosition.x * Vector3.right;
        zBar.transform.localPosition = craneMover.transform.localPosition.z * Vector3.forward;
        sphere.transform.localPosition = craneMover.transform.localPosition.z * Vector3.forward + craneMover.transform.localPosition.x * Vector3.right;
    }

    private void FixedUpdate()
    {
        Vector3 dir = Vector3.zero;

        if (forwardButton.buttonPressed)
            dir.z -= 1f;

        if (backwardButton.buttonPressed)
            dir.z += 1f;

        if (leftButton.buttonPressed)
            dir.x += 1f;

        if (rightButton.buttonPressed)
            dir.x -= 1f;

        // A single button gives a squared length of 1 and a diagonal gives 2, so both sound the
        // servo; opposite buttons cancel to zero and stay silent.
        if (dir.sqrMagnitude >= 1)
            servoSound.volume = .5f;
        else
            servoSound.volume = 0f;

        // Speed is per second, so at a 0.02 s step and craneMoveSpeed 4 the mover shifts 0.08
        // units per step on each held axis.
        var pos = craneMover.transform.localPosition + (Time.fixedDeltaTime * craneMoveSpeed * dir);

        if (pos.x > craneBounds)
            pos.x = craneBounds;

        if (pos.z > craneBounds)
            pos.z = craneBounds;

        if (pos.x < -craneBounds)
            pos.x = -craneBounds;

        if (pos.z < -craneBounds)
            pos.z = -craneBounds;


        pos.y = -dist;
        craneMover.transform.localPosition = pos;

        // The flag is set before the coroutine starts, so holding down across many steps starts
        // only one dip.
        if (downButton.buttonPressed && !doingCraneDip)
        {
            doingCraneDip = true;

            StartCoroutine( DoCraneDip() );
        }
    }

    /// <summary>
    /// Lowers dist from 0 to 7.5 over three seconds of physics time, then raises it back over the
    /// same span, one fixed step at a time.
    /// </summary>
    private IEnumerator DoCraneDip()
    {
        float startDist = 0f;
        float endDist = 7.5f;

        float dipTime = 3f;

        servoSound2.volume = .5f;

        float timer = 0;

        while (timer < dipTime) {

            yield return new WaitForFixedUpdate();
            timer += Time.fixedDeltaTime;

            // Lerp clamps its fraction, so a timer that passes 3 by part of a step still gives
            // 7.5, and on the way up a timer below 0 gives 0.
            dist = Mathf.Lerp(startDist, endDist, timer / dipTime);
        }

        dist = endDist;
        yield return new WaitForFixedUpdate();

        while (timer > 0) {

            yield return new WaitForFixedUpdate();

            timer -= Time.fixedDeltaTime;
            dist =  Mathf.Lerp(startDist, endDist, timer / dipTime);
        }

        dist = startDist;
        yield return new WaitForFixedUpdate();

        // Cleared only once the claw is back at zero, so the next dip can start no sooner than the
        // following step.
        doingCraneDip = false;

        servoSound2.volume = 0;
    }
}
