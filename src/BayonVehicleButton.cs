/*
 * Turns contact from a Pusher-tagged collider into a pressed state that other scripts read, and
 * slides the physical button between its out and in positions. OnTriggerStay sets a flag, and
 * FixedUpdate converts it into buttonPressed and then clears it. A press or release starts the
 * matching movement coroutine after stopping the opposite one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BayonVehicleButton : MonoBehaviour {
    public GameObject button;

    public Transform inpos;
    public Transform outpos;

    public bool buttonPressed { get; protected set; }

    private bool triggered = false;

    void Awake() {
        buttonPressed = false;
    }

    void OnTriggerStay(Collider collider) {
        if (collider.gameObject.tag == "Pusher") {
            triggered = true;
        }
    }

    void FixedUpdate() {

        if (triggered) {
            if (!buttonPressed) {
                // Start and stop use the coroutine name, which lets the opposite move be stopped
                // by name so the in and out moves never run at once.
                StopCoroutine("MoveButtonOut");
                StartCoroutine("MoveButtonIn");
            }
            buttonPressed = true;
        } else {
            if (buttonPressed) {
                StopCoroutine("MoveButtonIn");
                StartCoroutine("MoveButtonOut");
            }
            buttonPressed = false;
        }

        // Cleared every step, so the button reads released on the first step with no Pusher
        // reported inside the trigger.
        triggered = false;
    }

    /// <summary>
    /// Lerps from wherever the button currently is over 0.1 seconds, so an interrupted move
    /// continues from there. Lerp clamps values past 1, and the final line snaps the button to the
    /// target.
    /// </summary>
    IEnumerator MoveButtonOut() {
        float moveTimer = 0;
        float moveTime = 0.1f;
        Vector3 buttonStart = button.transform.localPosition;
        AudioController.instance.PlayPositionedOneShot(SoundEnum.PhysicalButtonOff, transform.position);
        while (moveTimer < moveTime) {
            moveTimer += Time.deltaTime;
            yield return null;
            button.transform.localPosition = Vector3.Lerp(buttonStart, outpos.localPosition, moveTimer / moveTime);
        }
        button.transform.localPosition = outpos.localPosition;
    }

    IEnumerator MoveButtonIn() {
        float moveTimer = 0;
        float moveTime = 0.1f;
        Vector3 buttonStart = button.transform.localPosition;
        AudioController.instance.PlayPositionedOneShot(SoundEnum.PhysicalButtonOn, transform.position);
        while (moveTimer < moveTime) {
            moveTimer += Time.deltaTime;
            yield return null;
            button.transform.localPosition = Vector3.Lerp(buttonStart, inpos.localPosition, moveTimer / moveTime);
        }
        button.transform.localPosition = inpos.localPosition;
    }
}
