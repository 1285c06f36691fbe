using UnityEngine;

/// <summary>
/// Moved by its owner's sine phase (PogoPusher): the local position rises by moveAmount times
/// |sin(timer)|, so the rest position is the bottom of each bounce.
/// </summary>
public class SineMove : MonoBehaviour
{
    public Vector3 moveAmount = Vector3.up;

    private Vector3 restPosition;

    void Awake()
    {
        restPosition = transform.localPosition;
    }

    public void UpdateSineTimer(float sineTimer)
    {
        transform.localPosition = restPosition + Mathf.Abs(Mathf.Sin(sineTimer)) * moveAmount;
    }
}
