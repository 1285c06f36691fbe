/*
 * Sinks a list of platforms one after another once the round activates. DoQuickSandEffect waits a
 * frame and a random 0.5 to 1.5 s, then starts DoPlatformSink for each platform in order, waiting
 * sinkSpread seconds between them. Each sink wiggles the block, plays a crumble sound and eases
 * the block down by sinkDistance while its dust effect follows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoundInstancePyramidQuicksand : RoundInstancePyramid
{
	public GameObject garbageCan;
	public List<Rigidbody> sinkingPlatforms;
	public float sinkSpeed = 9.5f;
	public float sinkDistance = 7.5f;
	public float sinkSpread = 5f;
	[Range(0f, 0.25f)]
	public float sinkRamp = 0.1f;

	public override void StartRound(GameCamera gameCamera)
	{
		base.StartRound(gameCamera);
	}

	public override void ActivateRound()
	{
		base.ActivateRound();
		StartCoroutine(DoQuickSandEffect());
	}

	private IEnumerator DoQuickSandEffect()
	{
		yield return null;
		yield return new WaitForSeconds(Random.Range(0.5f, 1.5f));
		for (int i = 0; i < sinkingPlatforms.Count; i++)
		{
			// The first inactive platform ends the whole sequence, so later platforms never sink.
			if(!sinkingPlatforms[i].gameObject.activeInHierarchy)
			{
				break;
			}
			StartCoroutine(DoPlatformSink(sinkingPlatforms[i], sinkSpeed));
			yield return new WaitForSeconds(sinkSpread);
			// sinkSpread is a field, so each gap is sinkRamp shorter than the last and the
			// reduction persists: 5, 4.9, then 4.8 seconds with the defaults.
			sinkSpread -= sinkRamp;
		}
	}

	private IEnumerator DoPlatformSink(Rigidbody block, float speed)
	{
		// The defaults give 7.5 / 9.5, about 0.79 s.
		float time = sinkDistance / speed;
		float timer = 0f;
		Vector3 start = block.transform.position;
		Vector3 end = start + sinkDistance * Vector3.down;

		ParticleSystem dustPS = block.gameObject.GetComponentInChildren<ParticleSystem>();
		Wiggler wiggler = block.gameObject.GetComponentInChildren<Wiggler>();

		// The dust is moved out from under the block, keeping its world pose, so it no longer
		// follows the block and is positioned by hand in the loop.
		dustPS.transform.SetParent(garbageCan.transform, true);

		dustPS.Play();
		dustPS.Emit(10);

		wiggler.Wiggle(time / 2f, 1f);

		AudioController.instance.PlayPositionedOneShot(new SoundEnum[] {SoundEnum.RockCrumble0, SoundEnum.RockCrumble1, SoundEnum.RockCrumble2, SoundEnum.RockCrumble3},
			block.transform.position + Random.insideUnitSphere, null, Random.Range(0.2f, 0.3f));

		while (timer < time)
		{
			float percent = timer / time;
			// Quadratic ease-in starts the sink slowly and speeds it up.
			percent = Easing.Quadratic.In(percent);
			block.MovePosition(Vector3.Lerp(start, end, percent));
			// The dust follows a quarter of the eased depth, 0.28 units above that point.
			dustPS.transform.position = Vector3.Lerp(start, end, percent / 4f) + (0.28f * Vector3.up);
			yield return null;
			timer += Time.deltaTime;
		}

		// The loop can stop short of the end, so the block is set there exactly.
		block.MovePosition(end);

		dustPS.Stop();
	}
}
