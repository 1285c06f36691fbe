/*
 * Each OnEnable starts theSound looping at volume through AudioController with this transform;
 * OnDisable destroys that AudioSource's GameObject.
 */
using UnityEngine;

public class RoundSound : MonoBehaviour
{

    private AudioSource theSource;
    public SoundEnum theSound;
    [Range(0, 1)]
    public float volume = 0.5f;

    void OnEnable()
    {
        theSource = AudioController.instance.PlayMovingPositioned(theSound, transform, null);
        theSource.loop = true;
        theSource.volume = volume;
    }

    void OnDisable()
    {
        if (theSource != null)
            Destroy(theSource.gameObject);
    }

}
