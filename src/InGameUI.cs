/*
 * Drives the in-match HUD. It shows a progress radial that can slide off screen, and a countdown
 * whose last ten seconds beep and pulse. It also shows randomly chosen score-god animations that
 * announce a score with a drum roll and a reaction sound. Start records the circle's on-screen
 * position one frame later, and ToggleCircle relies on that stored position. InitializeGods must
 * run before MoveScoreGodIn, which sets the active animation that MoveScoreGodOut later hides.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class InGameUI : MonoBehaviour {

	#region Data Objects
	public RectTransform cicrcleContainer;

	public Image circleRadial;
	public Image timerRadial;
	public Text timerText;

	public RectTransform scoreGodParent;

	private List<GodAnimationPrefab> godAnimations;
	private GodAnimationPrefab activeGodAnimation;
	private Vector3 circleInPos;
	private Vector3 circleOutPos;
	#endregion


	#region Gameboard Control

	// Use this for initialization
	protected virtual void Start () {
		StartCoroutine (FixPositionAtStart ());
	}

	/// <summary>
	/// Reads the container's anchored position one frame after Start and stores it as the on-screen
	/// spot. A copy with y set to -200 becomes the off-screen spot.
	/// </summary>
	private IEnumerator FixPositionAtStart () {
		yield return null;
		circleInPos = cicrcleContainer.anchoredPosition;
		circleOutPos = circleInPos;
		circleOutPos.y = -200f;
	}

	/// <summary>
	/// The last whole second for which the beep check ran, so each second triggers at most once.
	/// </summary>
	private int lastBoopedTime;

	public virtual void SetCircleProgress (float progress) {
		circleRadial.fillAmount = progress;
	}

	/// <summary>
	/// Times of 99 or less show one decimal (12.3), and larger times show whole seconds (120). Ceil
	/// 4.2 gives 5, which plays Beep2 with a 1.5 pulse. 7.9 gives 8, which plays Beep1 with a 1.2
	/// pulse. 0 plays Beep3, and 10.5 gives 11, which plays nothing. With a total of 60 and 15
	/// seconds left, the radial fill is 0.75.
	/// </summary>
	public virtual void UpdateTimer (float totalTime, float timeLeft) {
		if (timeLeft <= 99) {
			timerText.text = timeLeft.ToString ("#0.0");
		} else {
			timerText.text = timeLeft.ToString ("#00");
		}

		int roundedUpTime = Mathf.CeilToInt (timeLeft);
		if (roundedUpTime != lastBoopedTime) {
			if (roundedUpTime == 0) {
				AudioController.instance.PlaySound (SoundEnum.Beep3, transform.position, AudioGroupEnum.SoundEffects, 0.5f);
				StartCoroutine (PulseTimerText (1));
			} else if (roundedUpTime > 0 && roundedUpTime <=5) {
				AudioController.instance.PlaySound (SoundEnum.Beep2, transform.position, AudioGroupEnum.SoundEffects, 0.5f);
				StartCoroutine (PulseTimerText (1.5f));
			} else if (roundedUpTime <= 10) {
				AudioController.instance.PlaySound (SoundEnum.Beep1, transform.position, AudioGroupEnum.SoundEffects, 0.5f);
				StartCoroutine (PulseTimerText (1.2f));
			}
			lastBoopedTime = roundedUpTime;
		}

		timerRadial.fillAmount = 1 - (timeLeft / totalTime);
	}

	/// <summary>
	/// Jumps the text to the given scale and turns it red, then lerps the scale back to 1 over 0.5
	/// seconds of Time.deltaTime. Finally it snaps the scale to 1 and restores the original color.
	/// </summary>
	private IEnumerator PulseTimerText (float amount = 1.5f) {
		Color atStart = timerText.color;

		float scaleTime = 0.5f;
		float timer = 0;
		timerText.transform.localScale = amount * Vector3.one;
		timerText.color = Color.red;
		while (timer < scaleTime) {
			timer += Time.deltaTime;
			yield return null;
			timerText.transform.localScale = Vector3.Lerp (amount * Vector3.one, Vector3.one, timer / scaleTime);
		}
		timerText.transform.localScale = Vector3.one;
		timerText.color = atStart;
	}

	/// <summary>
	/// Moving in is instant, while moving out animates over 0.3 seconds.
	/// </summary>
	public virtual void ToggleCircle (bool isIn) {
		if (isIn) {
			cicrcleContainer.anchoredPosition = circleInPos;
		} else {
			StartCoroutine (moveCircleOut ());
		}
	}

	/// <summary>
	/// Advances by MenuSystem's uiDeltaTime, and the final assignment lands exactly on the off
	/// position.
	/// </summary>
	private IEnumerator moveCircleOut () {
		float moveOutTime = 0.3f;
		float timer = 0;
		while (timer <= moveOutTime) {
			timer += Singleton<MenuSystem>.instance.uiDeltaTime;
			cicrcleContainer.anchoredPosition = Vector3.Lerp (circleInPos, circleOutPos, timer / moveOutTime);
			yield return null;
		}
		cicrcleContainer.anchoredPosition = circleOutPos;
	}

	/// <summary>
	/// With these defaults, a score of 4 or less gets a bad reaction, 5 to 7 a meh reaction, and 8
	/// or more a good one.
	/// </summary>
	public int badReactionThreshold = 4;
	public int mehReactionThreshold = 7;

	public SoundEnum[] drumRolls;
	public SoundEnum[] goodReactions;
	public SoundEnum[] mehReactions;
	public SoundEnum[] badReactions;

	/// <summary>
	/// Destroys any previously built instances, then creates one inactive copy per prefab under
	/// scoreGodParent, keeping local layout. Each prefab needs a GodAnimationPrefab component.
	/// </summary>
	public virtual void InitializeGods (List<GameObject> godAnimatorPrefabs) {
		if (godAnimations != null) {
			for (int i = godAnimations.Count - 1; i >= 0; i--) {
				Destroy (godAnimations [i].gameObject);
			}
			godAnimations.Clear ();
		}
		godAnimations = new List<GodAnimationPrefab> ();
		foreach (GameObject godGO in godAnimatorPrefabs) {
			GameObject newGOD = GameObject.Instantiate (godGO);
			newGOD.transform.SetParent (scoreGodParent, false);
			godAnimations.Add (newGOD.GetComponent<GodAnimationPrefab> ());
			newGOD.gameObject.SetActive (false);
		}
	}


	/// <summary>
	/// Picks one god at random, because the integer Random.Range excludes its upper bound. It then
	/// waits 0.35 seconds for the move-in and 0.5 seconds for the reaction, both in uiDeltaTime.
	/// </summary>
	public IEnumerator MoveScoreGodIn (int score) {
		activeGodAnimation = godAnimations [Random.Range (0, godAnimations.Count)];
		activeGodAnimation.gameObject.SetActive (true);
		activeGodAnimation.SetScore (score);
		activeGodAnimation.MoveIn ();
		float moveInTime = 0.35f;
		float timer = 0;
		AudioController.instance.PlaySound (drumRolls, Vector3.zero, AudioGroupEnum.UI);
		while (timer <= moveInTime) {
			timer += Singleton<MenuSystem>.instance.uiDeltaTime;
			yield return null;
		}

		float reactionTime = 0.5f;
		timer = 0;
		if (score <= badReactionThreshold) {
			AudioController.instance.PlaySound (badReactions, Vector3.zero, AudioGroupEnum.UI);
		} else if (score <= mehReactionThreshold) {
			AudioController.instance.PlaySound (mehReactions, Vector3.zero, AudioGroupEnum.UI);
		} else {
			AudioController.instance.PlaySound (goodReactions, Vector3.zero, AudioGroupEnum.UI);
		}
		while (timer <= reactionTime) {
			timer += Singleton<MenuSystem>.instance.uiDeltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Plays the exit, waits 1.35 seconds, then hides the god that MoveScoreGodIn activated.
	/// </summary>
	public IEnumerator MoveScoreGodOut () {
		float moveOutTime = 1.35f;
		float timer = 0;
		activeGodAnimation.MoveOut ();
		while (timer <= moveOutTime) {
			timer += Singleton<MenuSystem>.instance.uiDeltaTime;
			yield return null;
		}
		activeGodAnimation.gameObject.SetActive (false);
	}
	#endregion

	#region Styling

	/// <summary>
	/// Unlike the ready-up panel, this scales every child, keeping z at 1.
	/// </summary>
	public virtual void SetScale (float scale) {
		Vector3 newScale = scale * Vector3.one;
		newScale.z = 1;
		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild (i).localScale = newScale;
		}
	}

	#endregion

	#region Dummy

	/// <summary>
	/// Destroys every child, leaving an empty HUD.
	/// </summary>
	public virtual void MakeDummy () {
		List<GameObject> children = new List<GameObject> ();
		foreach (Transform child in transform) {
			children.Add (child.gameObject);
		}
		children.ForEach((child)=>{
			Destroy (child);
		});
	}
	#endregion
}
