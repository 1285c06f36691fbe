/*
 * A Bayon round where the pushed object starts in a slingshot: during a countdown a puller drags
 * the sling, the object and the helicopter men follow it, then the sling snaps to its middle and
 * flings them all. Initialize or InitializeCooperative must run first to freeze the object,
 * disable the helicopter input scripts and record each man's offset from the object. ActivateRound
 * starts the countdown, and Update carries the pieces until launched is set; then physics and
 * helicopter input take over.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoundInstanceBayonSlingshot : RoundInstanceBayon
{
    public List<MonoBehaviour> helicopterInputScripts;

    public SpringJoint pullManConnection;
    public LineRenderer pullManRenderer;
    public LineRenderHelper pullManHelper;
    public Transform thePullMan;
    private Vector3 thePullManPosition;

    public List<GameObject> helicopterMenGos;
    public List<Vector3> helimanOffsets;

    public GameObject slingShotGO;
    public Transform SlingShotMiddle;
    private Vector3 slingShotPos;

    public TextMesh countdownSign;

    private bool launched;
    private bool initialized;

    public override void Initialize(ControllerID playerControls, GameCamera playerCamera,
                                    RoundController ownerRoundController)
    {
        base.Initialize(playerControls, playerCamera, ownerRoundController);

        // Kinematic so the object follows the sling by position until the launch hands it back to
        // physics.
        activePushedObject.GetComponent<Rigidbody>().isKinematic = true;

        foreach (MonoBehaviour mono in helicopterInputScripts)
        {
            // Each helicopter script stays off until launch but gets the player's controls,
            // camera, target and the object to carry.
            mono.enabled = false;
            (mono as HumanoidHelicopterMan).Initialize(playerControls, playerCamera.gameObject,
                                                       targetPosition, activePushedObject.transform);
        }

        slingShotPos = slingShotGO.transform.position;

        helimanOffsets = new List<Vector3>();
        for (int i = 0; i < helicopterMenGos.Count; ++i)
        {
            // Offsets come from the starting layout so Update can keep every man in the same place
            // relative to the object.
            helimanOffsets.Add(helicopterMenGos[i].transform.position - activePushedObject.transform.position);
        }
    }

    public override void InitializeCooperative(GameCamera playerCamera, RoundController ownerRoundController)
    {
        base.InitializeCooperative(playerCamera, ownerRoundController);

        // Only the first helicopter script is passed to the coop rules check.
        DoCoopRulesCheck(helicopterInputScripts[0], playerCamera);

        activePushedObject.GetComponent<Rigidbody>().isKinematic = true;

        foreach (MonoBehaviour mono in helicopterInputScripts)
        {
            mono.enabled = false;
        }

        slingShotPos = slingShotGO.transform.position;

        helimanOffsets = new List<Vector3>();
        for (int i = 0; i < helicopterMenGos.Count; ++i)
        {
            helimanOffsets.Add(helicopterMenGos[i].transform.position - activePushedObject.transform.position);
        }

        // DoubleCheckHelimans turns the scripts off again one and two frames later, so they stay
        // off if anything enabled them during those frames.
        StartCoroutine(DoubleCheckHelimans());
    }

    private IEnumerator DoubleCheckHelimans()
    {
        yield return null;
        foreach (MonoBehaviour mono in helicopterInputScripts)
        {
            mono.enabled = false;
        }
        yield return null;
        foreach (MonoBehaviour mono in helicopterInputScripts)
        {
            mono.enabled = false;
        }
    }

    public override void StartRound(GameCamera gameCamera)
    {
        base.StartRound(gameCamera);
        ToggleTargetGraphicObject(true);
    }

    public override void ActivateRound()
    {
        base.ActivateRound();
        foreach (MonoBehaviour mono in helicopterInputScripts)
        {
            if (mono == null)
            {
                continue;
            }

            // Helicopter scripts that are Pushers show their tutorial; null entries are skipped.
            Pusher pusher = mono as Pusher;
            if (pusher != null)
            {
                pusher.CreateTutorial();
            }
        }
        StartCoroutine(SlingShotCountDown());
    }

    private IEnumerator SlingShotCountDown()
    {
        thePullManPosition = thePullMan.position;
        yield return null;
        // Sampled again after a frame so the first drag delta in Update starts from the settled
        // position; initialized then lets Update move the sling.
        thePullManPosition = thePullMan.position;
        initialized = true;
        Debug.Log("12");
        // Twelve 1.05 s waits follow, about 12.6 s in all: the sign reads 10 for the first three,
        // then 9 down to 1, and 0 at launch.
        countdownSign.text = "10";
        yield return new WaitForSeconds(1.05f);
        Debug.Log("11");
        countdownSign.text = "10";
        yield return new WaitForSeconds(1.05f);
        Debug.Log("10");
        countdownSign.text = "10";
        yield return new WaitForSeconds(1.05f);
        Debug.Log("9");
        countdownSign.text = "9";
        yield return new WaitForSeconds(1.05f);
        Debug.Log("8");
        countdownSign.text = "8";
        yield return new WaitForSeconds(1.05f);
        Debug.Log("7");
        countdownSign.text = "7";
        yield return new WaitForSeconds(1.05f);
        Debug.Log("6");
        countdownSign.text = "6";
        yield return new WaitForSeconds(1.05f);
        Debug.Log("5");
        countdownSign.text = "5";
        yield return new WaitForSeconds(1.05f);
        Debug.Log("4");
        countdownSign.text = "4";
        yield return new WaitForSeconds(1.05f);
        Debug.Log("3");
        countdownSign.text = "3";
        yield return new WaitForSeconds(1.05f);
        Debug.Log("2");
        countdownSign.text = "2";
        yield return new WaitForSeconds(1.05f);
        Debug.Log("1");
        countdownSign.text = "1";
        yield return new WaitForSeconds(1.05f);
        Debug.Log("Launch!");
        countdownSign.text = "0";
        
        launched = true;

        // The rope renderer and its helper are removed once the sling lets go.
        GameObject.Destroy(pullManRenderer);
        GameObject.Destroy(pullManHelper);

        Vector3 distance = SlingShotMiddle.position - slingShotGO.transform.position;
        Vector3 start = slingShotGO.transform.position;
        float launchTimer = 0;
        float launchTime = 0.25f;

        while (launchTimer < launchTime)
        {
            launchTimer += Time.deltaTime;
            yield return null;

            float percent = launchTimer / launchTime;
            // Quadratic ease-in over 0.25 s; the object and men move by the same per-frame delta
            // as the sling, tracked through slingShotPos.
            percent *= percent;

            slingShotGO.transform.position = Vector3.Lerp(start, start + distance, percent);
            Vector3 delta = slingShotGO.transform.position - slingShotPos;
            slingShotPos = slingShotGO.transform.position;

            activePushedObject.transform.position += delta;
            foreach (GameObject man in helicopterMenGos)
            {
                man.transform.position += delta;
            }
        }

        activePushedObject.GetComponent<Rigidbody>().isKinematic = false;
        foreach (MonoBehaviour mono in helicopterInputScripts)
        {
            mono.enabled = true;
        }

        // Velocity change of distance / launchTime, four times the gap to SlingShotMiddle: a
        // 5-unit gap gives 20 units per second.
        activePushedObject.GetComponent<Rigidbody>().AddForce(distance * (1/launchTime), ForceMode.VelocityChange);
        foreach (GameObject man in helicopterMenGos)
        {
            man.GetComponent<Rigidbody>().AddForce(distance * (1 / launchTime), ForceMode.VelocityChange);
        }
    }

    protected override void Update()
    {
        base.Update();
        
        // Before launch, the sling follows the puller's per-frame movement, the object follows the
        // sling, and the men are placed at their stored offsets.
        if (!launched && initialized)
        {
            Vector3 delta = thePullMan.position - thePullManPosition;
            thePullManPosition = thePullMan.position;

            slingShotGO.transform.position += delta;
            Vector3 slingShotDelta = slingShotGO.transform.position - slingShotPos;
            slingShotPos = slingShotGO.transform.position;

            activePushedObject.transform.position += slingShotDelta;
            for (int i = 0; i< helicopterMenGos.Count; ++i)
            {
                helicopterMenGos[i].transform.position = activePushedObject.transform.position + helimanOffsets[i];
            }
        }
        else if (!launched && helimanOffsets != null && helimanOffsets.Count >= helicopterMenGos.Count)
        {
            // Before the countdown starts the men stay glued to the object; the count check keeps
            // offsets from being read before initialization fills them.
            for (int i = 0; i < helicopterMenGos.Count; ++i)
            {
                helicopterMenGos[i].transform.position = activePushedObject.transform.position + helimanOffsets[i];
            }
        }
    }

    public override void ToggleInputsEnabled(bool enabled)
    {
        // Acts only when the requested state differs from the current one; helicopter scripts are
        // skipped because the countdown turns them on at launch.
        if (enabled == inputLocked)
        {
            foreach (MonoBehaviour mono in inputComponents)
            {
                if (mono == null)
                {
                    continue;
                }

                if (!helicopterInputScripts.Contains(mono))
                {
                    mono.enabled = enabled;
                }
            }
            inputLocked = !enabled;
        }
    }
}
