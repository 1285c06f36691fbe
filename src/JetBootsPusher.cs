/*
 * Adds jet boots and a hoverboard to the humanoid pusher: the boots are reparented to their attach
 * points, a looping wind sound follows the character, and the hoverboard turns to face the
 * movement direction. The wind plays at 0.15 volume while moving and 0.05 when still, and its
 * sound object is destroyed on disable.
 */
using UnityEngine;

public class JetBootsPusher : HumanoidPusher
{
    public GameObject hoverboard;

    public GameObject leftBoot;
    public GameObject rightBoot;
    public Transform leftBootAttach;
    public Transform rightBootAttach;

    private AudioSource jetSound;

    private void OnDisable()
    {
        if (jetSound != null)
        {
            Destroy(jetSound.gameObject);
        }
    }

    private void Awake()
    {
        leftBoot.transform.SetParent(leftBootAttach);
        rightBoot.transform.SetParent(rightBootAttach);
    }

    protected override void Start()
    {
        base.Start();

        // Low pitch 0.25 and quiet volume 0.05 are the idle settings that SetCharacterRotation
        // returns to when movement stops.
        jetSound = AudioController.instance.PlayMovingPositioned(SoundEnum.WindLoop, this.transform, null);
        jetSound.loop = true;
        jetSound.volume = 0.05f;
        jetSound.pitch = 0.25f;
    }

    protected override void SetCharacterRotation(Vector3 movementVector)
    {
        base.SetCharacterRotation(movementVector);
        if (movementVector.sqrMagnitude > 0)
        {
            // invertAnimator makes the board face against the movement; Vector2.up converts to
            // world up.
            hoverboard.transform.rotation = Quaternion.LookRotation(invertAnimator
                                                                        ? -movementVector
                                                                        : movementVector, Vector2.up);
            if (jetSound != null)
            {
                jetSound.volume = 0.15f;
            }
        }
        else
        {
            if (jetSound != null)
            {
                jetSound.volume = 0.05f;
            }
        }
    }
}
