/*
 * Plays an Easter Island round in which a raft rides a chain of waypoints once the round is
 * activated. ActivateRound starts a coroutine that waits a random 0.5 to 1.5 seconds and starts a
 * looping sound that follows the raft. It then moves the raft leg by leg, each leg a little
 * faster, playing splashes or gurgles at the corners. Scoring stops the coroutines and destroys
 * the sound's object before the base scoring runs; disabling does this only once the sound exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoundInstanceEIRaftAdventure : RoundInstanceEasterIsland
{
    public Rigidbody raft;
    public List<Transform> raftPositions;

    public bool isWater;

    AudioSource raftMovementSound;
    /// <summary>
    /// Units per second for the next leg; each completed leg adds 0.1, giving 3, 3.1, 3.2 and so
    /// on.
    /// </summary>
    float raftSpeed = 3;

    public override float ScoreRound()
    {
        StopAllCoroutines();
        if (raftMovementSound != null)
        {
            Destroy(raftMovementSound.gameObject);
        }

        return base.ScoreRound();
    }

    void OnDisable()
    {
        if (raftMovementSound != null)
        {
            StopAllCoroutines();
            Destroy(raftMovementSound.gameObject);
        }
    }

    public override void ActivateRound()
    {
        base.ActivateRound();

        StartCoroutine(DoRaftAdventure());
    }

    IEnumerator DoRaftAdventure()
    {
        yield return null;
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1.5f));

        if (isWater)
        {
            raftMovementSound = AudioController.instance.PlayMovingPositioned(SoundEnum.WaterLoop2, raft.transform);
            raftMovementSound.loop = true;
            raftMovementSound.volume = 0.2f;
        }
        else
        {
            raftMovementSound = AudioController.instance.PlayMovingPositioned(SoundEnum.BubbleLoop, raft.transform);
            raftMovementSound.loop = true;
            raftMovementSound.volume = 0.5f;
        }

        // Leg idx runs from waypoint idx-1 to idx, so with fewer than two waypoints the raft never
        // moves and the sound stops at once. From the second leg on, the turn at the shared
        // waypoint is the angle between the two legs. Above 30 degrees it plays a big splash on
        // water or a gurgle otherwise; on water, gentler turns play a small splash.
        for (int idx = 1; idx < raftPositions.Count; ++idx)
        {
            if (idx > 1)
            {
                if (isWater)
                {
                    var dirNext = raftPositions[idx-1].position - raftPositions[idx].position;
                    var dirPrev = raftPositions[idx-2].position - raftPositions[idx-1].position;

                    var angle = Vector3.Angle(dirNext, dirPrev);

                    if (angle > 30)
                    {
                        AudioController.instance.PlayPositionedOneShot(new[] { SoundEnum.BigSploosh1, SoundEnum.BigSploosh2, SoundEnum.BigSploosh3 }, raft.transform.position);
                    }
                    else
                    {
                        AudioController.instance.PlayPositionedOneShot(new[] { SoundEnum.SmallSploosh1, SoundEnum.SmallSploosh2, SoundEnum.SmallSploosh3 }, raft.transform.position);
                    }
                }
                else
                {
                    var dirNext = raftPositions[idx-1].position - raftPositions[idx].position;
                    var dirPrev = raftPositions[idx-2].position - raftPositions[idx-1].position;

                    var angle = Vector3.Angle(dirNext, dirPrev);

                    if (angle > 30)
                    {
                        AudioController.instance.PlayPositionedOneShot(new[] { SoundEnum.GurgleBig1, SoundEnum.GurgleBig2, SoundEnum.GurgleBig3, SoundEnum.GurgleBig4 }, raft.transform.position);
                    }
                }
            }

            yield return DoRaftMove(raftPositions[idx - 1], raftPositions[idx], raftSpeed);
            raftSpeed += .1f;
        }

        if (raftMovementSound != null)
        {
            raftMovementSound.Stop();
        }
    }

    IEnumerator DoRaftMove(Transform start, Transform end, float speed)
    {
        // Leg duration is length over speed, so 6 units at 3 units per second takes 2 s. A
        // zero-length leg skips the loop and snaps straight to the end.
        float time = (start.transform.position - end.transform.position).magnitude / speed;
        float timer = 0;

        //just translate position
        while (timer < time)
        {
            raft.MovePosition(Vector3.Lerp(start.position, end.position, timer / time));
            raft.MoveRotation(Quaternion.Lerp(start.rotation, end.rotation, timer / time));
            yield return null;
            timer += Time.deltaTime;
        }

        // Sets the exact end pose, since the last frame of the loop can stop short of it.
        raft.MovePosition(end.position);
        raft.MoveRotation(end.rotation);
    }
}
