/*
 * Drives a pinball plunger from a pulled character: each physics step the plunger and the ball
 * piece copy pullGuy's movement, while the groan's pitch and a column's scale follow the pull
 * distance. Once pulled past minDistance and the first plunger guy pushes up, every plunger guy is
 * disabled and Eject snaps the plunger back over 0.25 s, then fires the piece with a velocity
 * change scaled by how far it was pulled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PinballPlunger : MonoBehaviour
{
    public GameObject pullGuy;
    public Rigidbody pushedPiece;
    public GameObject column;
    public List<PlungerGuy> plungerGuys;

    private Vector3 startPos;
    private Vector3 myPos;
    private Vector3 pullGuyPos;
    private Vector3 pushedPiecePos;

    private float pullDistance;
    private AudioSource metalGroan;

    public Vector3 columnScale = new Vector3(2, .1f, 2);
    private float maxDistance = 9;
    private float minDistance = 3;
    public float maxForce = 50;
    private bool plunging = true;

    private void Awake()
    {
        startPos = this.transform.position;
        myPos = this.transform.position;
        pullGuyPos = pullGuy.transform.position;
        // Positions are captured before any movement; pullGuyPos is the baseline for the first
        // per-step delta.
        pushedPiecePos = pushedPiece.transform.position;
    }

    private void Start()
    {
        metalGroan = AudioController.instance.PlayMovingPositioned(SoundEnum.MetalGroan, this.transform);
        metalGroan.loop = true;
        metalGroan.volume = 0f;
        metalGroan.pitch = .25f;
    }

    private void OnDisable()
    {
        if (metalGroan != null)
        {
            Destroy(metalGroan.gameObject);
        }
    }

    private void FixedUpdate()
    {
        if (plunging)
        {
            Vector3 delta = pullGuy.transform.position - pullGuyPos;
            pullGuyPos = pullGuy.transform.position;

            // While pullGuy moves the groan plays at 0.5; when still it drops by fixedDeltaTime
            // per step, about half a second to silence.
            if (delta.sqrMagnitude > 0.0001f)
            {
                metalGroan.volume = 0.5f;
            }
            else
            {
                metalGroan.volume -= Time.fixedDeltaTime;
            }

            this.transform.position += delta;
            myPos = this.transform.position;
            pushedPiece.MovePosition(pushedPiece.transform.position + delta);
            pushedPiecePos = pushedPiece.transform.position;
            pullDistance = (startPos - this.transform.position).magnitude;

            // Fraction of maxDistance 9: a 4.5 pull gives 0.5, pitch 0.625 and the column halfway
            // to columnScale; Lerp clamps past 9, the eject force does not.
            float percent = pullDistance / maxDistance;

            metalGroan.pitch = Mathf.Lerp(.25f, 1f, percent);
            column.transform.localScale = Vector3.Lerp(Vector3.one, columnScale, percent);

            if (pullDistance > minDistance)
            {
                if (plungerGuys[0].GetScrubbedMovementVector().y > 0.1f)
                {
                    // Cleared first so FixedUpdate stops following pullGuy and Eject starts only
                    // once.
                    plunging = false;

                    foreach (PlungerGuy guy in plungerGuys)
                    {
                        guy.enabled = false;
                    }
                    StartCoroutine(Eject(percent));
                }
            }
        }
    }

    private IEnumerator Eject(float forcePercent)
    {
        Vector3 distance = startPos - this.transform.position;
        Vector3 start = this.transform.position;
        float launchTimer = 0;
        float launchTime = 0.25f;

        Vector3 scaleStart = column.transform.localScale;
        AudioController.instance.PlayPositionedOneShot(SoundEnum.PinballLaunch, this.transform.position);
        metalGroan.Stop();

        while (launchTimer < launchTime)
        {
            launchTimer += Time.deltaTime;
            yield return new WaitForFixedUpdate();

            float percent = launchTimer / launchTime;
            // Squared for an ease-in: at half time the plunger has covered a quarter of the way
            // back.
            percent *= percent;

            this.transform.position = Vector3.Lerp(start, start + distance, percent);
            column.transform.localScale = Vector3.Lerp(scaleStart, Vector3.one, percent);
            Vector3 delta = this.transform.position - myPos;
            myPos = this.transform.position;
            
            pushedPiece.MovePosition(pushedPiece.transform.position + delta);
            pushedPiecePos = pushedPiece.transform.position;
        }

        // Fired along the way back to start: a pull of 6 gives percent 0.667 and, with maxForce
        // 50, a 33.3 velocity change.
        pushedPiece.AddForce(maxForce * forcePercent * distance.normalized, ForceMode.VelocityChange);
    }
}
