using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes its transform about its rest pose: a local offset and tilt along a random axis that
/// swing wiggleFrequency times a second and shrink to nothing over the wiggle's time.
/// </summary>
public class Wiggler : MonoBehaviour
{
    public float wiggleDistance = 0.05f;
    public float wiggleAngle = 3f;
    public float wiggleFrequency = 12f;

    public bool wiggling { get; private set; }

    private Vector3 restPosition;
    private Quaternion restRotation;
    private Coroutine wiggleRoutine;

    /// <summary>
    /// amount scales the strength: 1 is a normal wiggle, 2 a hard one. A new wiggle replaces a
    /// running one and keeps its rest pose.
    /// </summary>
    public void Wiggle(float time, float amount = 1f)
    {
        if (!gameObject.activeInHierarchy)
            return;

        if (wiggling)
        {
            StopCoroutine(wiggleRoutine);
        }
        else
        {
            restPosition = transform.localPosition;
            restRotation = transform.localRotation;
        }
        wiggling = true;
        wiggleRoutine = StartCoroutine(DoWiggle(time, amount));
    }

    IEnumerator DoWiggle(float time, float amount)
    {
        Vector3 axis = Random.insideUnitSphere.normalized;
        float timer = 0f;
        while (timer < time)
        {
            float strength = amount * (1f - timer / time) * Mathf.Sin(timer * wiggleFrequency * 2f * Mathf.PI);
            transform.localPosition = restPosition + wiggleDistance * strength * axis;
            transform.localRotation = restRotation * Quaternion.AngleAxis(wiggleAngle * strength, axis);

            yield return null;
            timer += Time.deltaTime;
        }
        StopWiggle();
    }

    void StopWiggle()
    {
        transform.localPosition = restPosition;
        transform.localRotation = restRotation;
        wiggling = false;
    }

    // Deactivation stops the coroutine, so the pose is put back here.
    void OnDisable()
    {
        if (wiggling)
            StopWiggle();
    }
}
