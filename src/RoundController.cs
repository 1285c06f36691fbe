/*
 * Runs one player's rounds, or the shared cooperative ones, through a state machine with the
 * states None, StartRound, InRound and EndRound. Initialize or InitializeCooperative must be
 * called first to store the level, camera and UI and to set up every round instance. StartRound
 * then takes the next round instance, sets the timer, camera and fog, and uses a coroutine to wait
 * until the instance has finished starting before it enters InRound. InRound counts the timer down
 * and lets players end the round early by holding the A/Action1 button for lockInTime, which fills
 * a UI circle and raises a looping sound's pitch and volume. EndRound is reached by timeout, by
 * lock-in or by ForceEndRound.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using MonsterLove.StateMachine;
using InControl;

public class RoundController : MonoBehaviour {
	#region state machine

	private StateMachine<RoundState> roundStateMachine;

	void Awake () {
		// The state machine binds methods named like StartRound_Enter and InRound_Update to the
		// matching states by name.
		roundStateMachine = StateMachine<RoundState>.Initialize (this);
		roundStateMachine.ChangeState (RoundState.None);
	}

	#endregion

	/// <summary>
	/// roundTimer holds the seconds left and roundTime the full length shown by the UI. lockInTime
	/// is the hold needed to end early, and lockInTimer is the hold built up so far.
	/// </summary>
	protected float roundTimer = 10f;
	protected float roundTime = 60f;
	protected float lockInTime = 1f;
	protected float lockInTimer = 0f;

	private AudioSource chargeSound;
	/// <summary>
	/// The charge sound's pitch and volume run from the low to the high value as hold progress goes
	/// from 0 to 1.
	/// </summary>
	float freqLow = 0.95f;
	float freqHigh = 1.45f;
	float vollow = 0.25f;
	float volhigh = 0.7f;

	public int roundNumber {
		get;
		protected set;
	}

	public RoundInstance currentRound {
		get;
		protected set;
	}

	private int playerIndex;
	private LevelDefinition playerLevelDefinition;
	private ControllerID playerControls;
	private GameCamera playerCamera;
	private InGameUI playerUI;

	public void Initialize (int playerIndex, ControllerID playerControls,  LevelDefinition playerLevelDefinition, GameCamera playerCamera, InGameUI playerUI) {
		this.playerIndex = playerIndex;
		this.playerLevelDefinition = playerLevelDefinition;
		this.playerControls = playerControls;
		this.playerCamera = playerCamera;
		this.playerUI = playerUI;

		// Every round instance gets the controls, the camera and this controller before any round
		// starts.
		for(int i = 0; i < playerLevelDefinition.GetRoundCount(); i ++) {
			playerLevelDefinition.GetRoundInstance(i).Initialize(playerControls, playerCamera, this);
		}
		roundNumber = 0;
	}

	public void InitializeCooperative (LevelDefinition playerLevelDefinition, GameCamera playerCamera, InGameUI playerUI) {
		this.playerIndex = 0;
		this.playerLevelDefinition = playerLevelDefinition;
		// Any device may drive the shared rounds.
		this.playerControls = ControllerID.Any;
		this.playerCamera = playerCamera;
		this.playerUI = playerUI;

		for(int i = 0; i < playerLevelDefinition.GetRoundCount(); i ++) {
			playerLevelDefinition.GetRoundInstance(i).InitializeCooperative(playerCamera, this);
		}
		roundNumber = 0;
	}

	public RoundState GetCurrentRoundState () {
		return roundStateMachine.State;
	}

	/// <summary>
	/// Takes a 0-based round index. The score is rounded up and clamped to 0..100, so 99.2 gives
	/// 100, 100.4 gives 101 and then 100, and -3.5 gives -3 and then 0.
	/// </summary>
	public int GetRoundScore (int round)
	{
		float score = playerLevelDefinition.GetRoundInstance(round).ScoreRound();

		int returnScore = Mathf.CeilToInt(score);

		if(returnScore > 100) {
			returnScore = 100;
		}

		if(returnScore < 0) {
			returnScore = 0;
		}

		return returnScore;
	}

	public void StartRound () {
		roundStateMachine.ChangeState (RoundState.StartRound);
	}

	void StartRound_Enter () {
		// Once every round has been used, this returns without starting the coroutine, so the
		// machine stays in StartRound.
		if(roundNumber >= playerLevelDefinition.GetRoundCount ()) {
			Debug.Log ("end that round already");
			return;
		}
		currentRound = playerLevelDefinition.GetRoundInstance (roundNumber);
		// After the increment roundNumber counts the rounds started, so the current round's index
		// is roundNumber - 1.
		roundNumber++;
		playerUI.SetCircleProgress (0f);

		roundTime = currentRound.roundTime;
		roundTimer = currentRound.roundTime;

		playerUI.UpdateTimer (roundTime, roundTimer);

		currentRound.StartRound (playerCamera);

		playerCamera.InitializeRoundCamera (currentRound, currentRound.otherTrackedObjects);

		playerCamera.SetFogDistance (currentRound.fogDistance);
		playerCamera.SetClippingDistance (currentRound.nearClippingDistance);

		StartCoroutine (WaitForRoundInstanceStarted ());
	}

	/// <summary>
	/// Polls once a frame until the round instance clears startingRound.
	/// </summary>
	IEnumerator WaitForRoundInstanceStarted () {
		while (currentRound.startingRound) {
			yield return null;
		}

		roundStateMachine.ChangeState (RoundState.InRound);
	}

	void InRound_Enter () {
		// Hold progress starts fresh in every round.
		lockInTimer = 0f;
	}
	void InRound_Update () {
		roundTimer -= Time.deltaTime;
		playerUI.UpdateTimer (roundTime, roundTimer);

		// The UI shows 0 rather than a negative time.
		if (roundTimer <= 0f) {
			playerUI.UpdateTimer (roundTime, 0f);
			roundStateMachine.ChangeState (RoundState.EndRound);
			// The lock-in check below would turn the inputs back on and empty the circle.
			return;
		}

		//check for end round button press
		if (Singleton<MultiplayerController>.instance.isCooperativeMode) {
			bool buttonStillDown = false;
			// Each holding player adds deltaTime / playerCount * 1.25, so holds add up. With 4
			// players all holding, a frame adds 1.25 * deltaTime and a 1 s lock-in takes 0.8 s.
			// One of 4 players holding alone adds 0.3125 * deltaTime and needs 3.2 s.
			float overall = Time.deltaTime / Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount ();
			overall *= 1.25f;
			for (int i = 0; i < Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount (); i++) {
				InControl.InputDevice inputInstance = Singleton<ControllerInputManager>.instance.GetInputInstance (Singleton<MultiplayerController>.instance.registeredPlayers[i].playerControllerID);
				if (inputInstance != null) {
					// Keyboard devices are read through their own A-button properties, and every
					// other device through Action1.
					if (inputInstance.GetType () == typeof (KeyboardDeviceInput)) {
						KeyboardDeviceInput keyboard = inputInstance as KeyboardDeviceInput;
						// A new press blocks gameplay input during the hold and starts the loop
						// only if none is playing, so several players share one sound.
						if (keyboard.AButtonDown) {
							currentRound.ToggleInputsEnabled (false);
							buttonStillDown = true;
							if (chargeSound == null) {
								chargeSound = AudioController.instance.PlaySound (SoundEnum.SparkleLoop, transform.position, AudioGroupEnum.SoundEffects, 0.3f);
								chargeSound.loop = true;
								chargeSound.pitch = freqLow;
								chargeSound.volume = vollow;
							}
						}
						if (keyboard.AButtonPressed) {
							lockInTimer += overall;
							playerUI.SetCircleProgress (lockInTimer / lockInTime);
							if (chargeSound != null) {
								chargeSound.pitch = Mathf.Lerp (freqLow, freqHigh, lockInTimer / lockInTime);
								chargeSound.volume = Mathf.Lerp (vollow, volhigh, lockInTimer / lockInTime);
							}
							// Passing lockInTime removes the loop, plays the confirming sound and
							// ends the round.
							if (lockInTimer > lockInTime) {
								if (chargeSound != null) {
									Destroy (chargeSound.gameObject);
								}
								AudioController.instance.PlaySound (SoundEnum.Ting, transform.position, AudioGroupEnum.SoundEffects, 0.3f);
								roundStateMachine.ChangeState (RoundState.EndRound);
							}
							buttonStillDown = true;
						}
					} else {
						if (inputInstance.Action1.WasPressed) {
							currentRound.ToggleInputsEnabled (false);
							buttonStillDown = true;
							if (chargeSound == null) {
								chargeSound = AudioController.instance.PlaySound (SoundEnum.SparkleLoop, transform.position, AudioGroupEnum.SoundEffects, 0.3f);
								chargeSound.loop = true;
								chargeSound.pitch = freqLow;
								chargeSound.volume = vollow;
							}
						}
						if (inputInstance.Action1) {
							lockInTimer += overall;
							playerUI.SetCircleProgress (lockInTimer / lockInTime);
							if (chargeSound != null) {
								chargeSound.pitch = Mathf.Lerp (freqLow, freqHigh, lockInTimer / lockInTime);
								chargeSound.volume = Mathf.Lerp (vollow, volhigh, lockInTimer / lockInTime);
							}
							if (lockInTimer > lockInTime) {
								if (chargeSound != null) {
									Destroy (chargeSound.gameObject);
								}
								AudioController.instance.PlaySound (SoundEnum.Ting, transform.position, AudioGroupEnum.SoundEffects, 0.3f);
								roundStateMachine.ChangeState (RoundState.EndRound);
							}
							buttonStillDown = true;
						}
					}
				}
			}
			// If no player held the button this frame, progress resets completely, inputs return
			// and the loop is removed, so partial holds never carry over.
			if (!buttonStillDown) {
				currentRound.ToggleInputsEnabled (true);
				lockInTimer = 0f;
				playerUI.SetCircleProgress (0);
				if (chargeSound != null) {
					Destroy (chargeSound.gameObject);
				}
			}
		} else {
			// In single-player mode the hold builds at full deltaTime. A release is detected from
			// the button-up event, not from the absence of a hold.
			InputDevice inputInstance;
			if (playerControls == ControllerID.Any) {
				inputInstance = Singleton<ControllerInputManager>.instance.GetInputInstance (ControllerID.Any);
			} else {
				inputInstance = Singleton<ControllerInputManager>.instance.GetInputInstance (playerControls);
			}
			if (inputInstance != null) {

				if (inputInstance.GetType () == typeof (KeyboardDeviceInput)) {
					KeyboardDeviceInput keyboard = inputInstance as KeyboardDeviceInput;
					if (keyboard.AButtonDown) {
						currentRound.ToggleInputsEnabled (false);
						// Any leftover loop is removed before a fresh one starts, so only one
						// plays.
						if (chargeSound != null) {
							Destroy (chargeSound.gameObject);
						}
						chargeSound = AudioController.instance.PlaySound (SoundEnum.SparkleLoop, transform.position, AudioGroupEnum.SoundEffects, 0.3f);
						chargeSound.loop = true;
						chargeSound.pitch = freqLow;
						chargeSound.volume = vollow;
					}
					if (keyboard.AButtonPressed) {
						lockInTimer += Time.deltaTime;
						playerUI.SetCircleProgress (lockInTimer / lockInTime);
						if (chargeSound != null) {
							chargeSound.pitch = Mathf.Lerp (freqLow, freqHigh, lockInTimer / lockInTime);
							chargeSound.volume = Mathf.Lerp (vollow, volhigh, lockInTimer / lockInTime);
						}
						if (lockInTimer > lockInTime) {
							if (chargeSound != null) {
								Destroy (chargeSound.gameObject);
							}
							AudioController.instance.PlaySound (SoundEnum.Ting, transform.position, AudioGroupEnum.SoundEffects, 0.3f);
							roundStateMachine.ChangeState (RoundState.EndRound);
						}
					}
					// Releasing the key cancels the lock-in and restores gameplay input.
					if (keyboard.AButtonUp) {
						currentRound.ToggleInputsEnabled (true);
						lockInTimer = 0f;
						playerUI.SetCircleProgress (0);
						if (chargeSound != null) {
							Destroy (chargeSound.gameObject);
						}
					}
				} else {
					if (inputInstance.Action1.WasPressed) {
						currentRound.ToggleInputsEnabled (false);
						if (chargeSound != null) {
							Destroy (chargeSound.gameObject);
						}
						chargeSound = AudioController.instance.PlaySound (SoundEnum.SparkleLoop, transform.position, AudioGroupEnum.SoundEffects, 0.3f);
						chargeSound.loop = true;
						chargeSound.pitch = freqLow;
						chargeSound.volume = vollow;
					}
					if (inputInstance.Action1) {
						lockInTimer += Time.deltaTime;
						playerUI.SetCircleProgress (lockInTimer / lockInTime);
						if (chargeSound != null) {
							chargeSound.pitch = Mathf.Lerp (freqLow, freqHigh, lockInTimer / lockInTime);
							chargeSound.volume = Mathf.Lerp (vollow, volhigh, lockInTimer / lockInTime);
						}
						if (lockInTimer > lockInTime) {
							roundStateMachine.ChangeState (RoundState.EndRound);
							AudioController.instance.PlaySound (SoundEnum.Ting, transform.position, AudioGroupEnum.SoundEffects, 0.3f);
							if (chargeSound != null) {
								Destroy (chargeSound.gameObject);
							}
						}
					}
					// Same reset as the keyboard release branch, for Action1.
					if (inputInstance.Action1.WasReleased) {
						currentRound.ToggleInputsEnabled (true);
						lockInTimer = 0f;
						playerUI.SetCircleProgress (0);
						if (chargeSound != null) {
							Destroy (chargeSound.gameObject);
						}
					}
				}
			}

		}
	}

	/// <summary>
	/// Leaving InRound by any path removes the charge loop.
	/// </summary>
	void InRound_Exit () {
		if (chargeSound != null) {
			Destroy (chargeSound.gameObject);
		}
	}

	/// <summary>
	/// requester must not be null, because its name is read. This works from any state, not only
	/// InRound.
	/// </summary>
	public virtual void ForceEndRound (GameObject requester) {
		Debug.Log ("End round forced from " + requester.name);
		roundStateMachine.ChangeState (RoundState.EndRound);
	}

	/// <summary>
	/// The loop is removed here too, since this state can be entered straight from ForceEndRound.
	/// The circle is shown full and round input stays off.
	/// </summary>
	void EndRound_Enter () {
		if (chargeSound != null) {
			Destroy (chargeSound.gameObject);
		}
		playerUI.SetCircleProgress (1);
		currentRound.EndRound ();
		currentRound.ToggleInputsEnabled (false);
		playerCamera.SwitchToEndRound ();
	}
}
