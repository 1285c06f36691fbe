/*
 * Turns a player's stick into character movement relative to that player's camera, then drives the
 * animation controller and the facing. It can replace the visible character model at runtime,
 * copying public fields and extra components onto the new prefab. It also replaces skin and
 * clothing textures and hat prefabs, loaded by resource path. A random head-tracking coroutine
 * runs from Start for the character's lifetime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using InControl;
using UnityEngine;

public class HumanoidPusher : Pusher
{
	public Rigidbody myRigidBody;
	public float movementSpeed = 100f;
	public PusherCharacterAnimationControllerScript animator;
	public bool invertAnimator;
	/// <summary>
	/// When true, horizontal velocity is overwritten each step and the whole object turns. When
	/// false, force is added with forceMode, slope help applies, and only the animator object
	/// turns.
	/// </summary>
	public bool setVelocity = true;
	public bool slopeHelper = true;
	public float slopeHelpFactor = 0.1f;
	public ForceMode forceMode = ForceMode.VelocityChange;

	public TeamColor myTeamColor = TeamColor.White;
	public Humanoids myHumanoid;
	public SkinTone mySkinTone;
	public HatID myHatID;

	/// <summary>
	/// Local offsets for each humanoid model under the animator's parent; only LittleLady is
	/// shifted, 0.05 down.
	/// </summary>
	public static readonly Vector3 bigManOffset = new Vector3(0f, 0f, 0f);
	public static readonly Vector3 littleManOffset = new Vector3(0f, 0f, 0f);
	public static readonly Vector3 bigLadyOffset = new Vector3(0f, 0f, 0f);
	public static readonly Vector3 littleLadyOffset = new Vector3(0f, -0.05f, 0f);

	protected override void Start()
	{
		base.Start();
		StartCoroutine (HeadAnimations());
	}

	protected virtual void FixedUpdate ()
	{
		// Nothing moves until a camera is assigned, since directions come from it.
		if(this.playerCamera == null)
		{
			return;
		}
		InputDevice inputDevice = this.GetInput();
		// Keyboard devices are read through their own leftStick/rightStick fields rather than the
		// InControl stick controls; isLeft picks which stick drives this character.
		Vector2 stickInput = (isLeft) ? ( (this.GetInput().GetType() == typeof(KeyboardDeviceInput)) ? (inputDevice as KeyboardDeviceInput).leftStick : inputDevice.LeftStick.Value ) : ( (this.GetInput().GetType() == typeof(KeyboardDeviceInput)) ? (inputDevice as KeyboardDeviceInput).rightStick : inputDevice.RightStick.Value);
		Vector3 forward = playerCamera.transform.TransformDirection(Vector3.forward);
		forward.y = 0;
		forward = forward.normalized;
		Vector3 right = new Vector3(forward.z, 0, -forward.x);

		if(setVelocity)
		{
			// Example: movementSpeed 100 with a 0.02 s step gives 2 units per second for any
			// non-zero stick, because the direction is normalized first.
			Vector3 movementForce = this.movementSpeed * Time.fixedDeltaTime * (stickInput.x * right + stickInput.y * forward).normalized;
			// Only x and z are replaced, so vertical velocity from gravity or collisions is kept.
			Vector3 velocity = this.myRigidBody.velocity;
			velocity.x = movementForce.x;
			velocity.z = movementForce.z;
			this.myRigidBody.velocity = velocity;
			velocity.y = 0;
			float speed = velocity.magnitude;
			animator.SetSpeed(speed);
			SetCharacterRotation(movementForce);
		}
		else
		{
			Vector3 movementForce = this.movementSpeed * Time.fixedDeltaTime * (stickInput.x * right + stickInput.y * forward).normalized;
			// With slope help, a moving character gets a fixed upward component. Standing still
			// keeps y at 0, which the flat vector already has.
			if(this.slopeHelper && movementForce.sqrMagnitude > 0f)
			{
				movementForce.y = this.slopeHelpFactor;
			}
			else if(this.slopeHelper == false)
			{
				movementForce.y = 0f;
			}
			this.myRigidBody.AddForce(movementForce, this.forceMode);
			// y is cleared before speed and facing, so the slope boost does not tilt the
			// character.
			movementForce.y = 0;
			float speed = movementForce.magnitude;
			animator.SetSpeed(speed);
			SetCharacterRotation(movementForce);
		}
	}

	/// <summary>
	/// Zero vectors are skipped because LookRotation of a zero vector yields identity and would
	/// snap the facing.
	/// </summary>
	protected virtual void SetCharacterRotation(Vector3 movementVector)
	{
		if(setVelocity)
		{
			if(movementVector.sqrMagnitude > 0)
			{
				this.transform.rotation = Quaternion.LookRotation(movementVector, Vector2.up);
			}
		}
		else
		{
			if(movementVector.sqrMagnitude > 0)
			{
				this.animator.transform.rotation = Quaternion.LookRotation((this.invertAnimator) ? -movementVector : movementVector, Vector2.up);
			}
		}
	}

	/// <summary>
	/// Waits two frames, then loops forever. After a 1–10 s pause, half the time it looks at
	/// pushedPosition; otherwise a second coin flip picks targetPosition. Either look lasts 1–10 s
	/// before clearing, and a missing target falls through to the next check.
	/// </summary>
	private IEnumerator HeadAnimations()
	{
		yield return null;
		yield return null;
		while(true)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 10f));
			if(UnityEngine.Random.value < 0.5f && this.pushedPosition != null)
			{
				this.animator.SetHeadTrackingTransform(this.pushedPosition);
				yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 10f));
				this.animator.SetHeadTrackingTransform(null);
			}
			else if(UnityEngine.Random.value < 0.5f && this.targetPosition != null)
			{
				this.animator.SetHeadTrackingTransform(this.targetPosition);
				yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 10f));
				this.animator.SetHeadTrackingTransform(null);
			}
		}
	}

	public override void OnCollisionEnter(Collision collision)
	{
		base.OnCollisionEnter(collision);
		this.animator.OnCollisionEnter(collision);
	}

	public virtual void OnCollisionExit(Collision collision)
	{
		this.animator.OnCollisionExit(collision);
	}

	public override void Kill()
	{
		base.Kill();
		this.animator.SetSpeed(0);
	}

	/// <summary>
	/// Replaces the current model with Resources/Humanoids/&lt;name&gt;Prefab, keeping the parent,
	/// local rotation, local scale and animator controller. The old model is destroyed immediately,
	/// and the new hat object starts hidden.
	/// </summary>
	public void LoadHumanoid(Humanoids humanoid)
	{
		GameObject humanoidPrefab = Resources.Load("Humanoids/" + humanoid.ToString() + "Prefab") as GameObject;
		GameObject newHumanoid = GameObject.Instantiate(humanoidPrefab);
		PusherCharacterAnimationControllerScript newHumanoidScript = newHumanoid.GetComponent<PusherCharacterAnimationControllerScript>();
		newHumanoid.transform.SetParent(this.animator.gameObject.transform.parent);
		newHumanoid.transform.localRotation = this.animator.gameObject.transform.localRotation;
		newHumanoid.transform.localScale = this.animator.gameObject.transform.localScale;
		if(humanoid == Humanoids.BigLady) 
		{
			newHumanoid.transform.localPosition = bigLadyOffset;
		}
		else if(humanoid == Humanoids.BigMan)
		{
			newHumanoid.transform.localPosition = bigManOffset;
		}
		else if(humanoid == Humanoids.LittleLady)
		{
			newHumanoid.transform.localPosition = littleLadyOffset;
		}
		else if(humanoid == Humanoids.LittleMan)
		{
			newHumanoid.transform.localPosition = littleManOffset;
		}
		else
		{
			newHumanoid.transform.localPosition = Vector3.zero;
		}
		newHumanoidScript.animator.runtimeAnimatorController = this.animator.animator.runtimeAnimatorController;

		// If the current controller is a subclass, that subclass is added to the new model. It
		// gets public fields first from the old controller, then from the prefab's controller, so
		// prefab values win where both define a field.
		if(this.animator.GetType() != typeof(PusherCharacterAnimationControllerScript))
		{
			Component c = newHumanoid.AddComponent(this.animator.GetType());
			System.Reflection.FieldInfo[] fields = this.animator.GetType().GetFields();
			foreach (System.Reflection.FieldInfo field in fields) 
			{
				field.SetValue(c, field.GetValue(this.animator));
			}

			Type prefabScriptType = newHumanoidScript.GetType();
			System.Reflection.FieldInfo[] prefabFields = prefabScriptType.GetFields();
			foreach (System.Reflection.FieldInfo field in prefabFields) 
			{
				field.SetValue(c, field.GetValue(newHumanoidScript));
			}
			DestroyImmediate(newHumanoidScript);
			newHumanoidScript = (c as PusherCharacterAnimationControllerScript);
		}

		// Every other component on the old model except Transform, Animator and controller scripts
		// is re-added to the new one and given its public field values.
		Component[] comps = this.animator.gameObject.GetComponents<Component>();
		foreach(Component comp in comps)
		{
			if(comp.GetType() == typeof(Transform))
			{
				continue;
			}
			if(comp.GetType() == typeof(Animator))
			{
				continue;
			}
			if(typeof(PusherCharacterAnimationControllerScript).IsAssignableFrom(comp.GetType()))
			{
				continue;
			}
			Component newComp = newHumanoid.AddComponent(comp.GetType());
			if(newComp == null)
			{
				continue;
			}
			System.Reflection.FieldInfo[] fields = comp.GetType().GetFields();
			foreach (System.Reflection.FieldInfo field in fields) 
			{
				field.SetValue(newComp, field.GetValue(comp));
			}
		}
		DestroyImmediate(this.animator.gameObject);
		this.animator = newHumanoidScript;
		newHumanoidScript.hat.SetActive(false);
		// Collision sounds now come from the new model's characterSounds.
		collisionSounds = newHumanoidScript.characterSounds.ToArray();
		myHumanoid = humanoid;
	}

	public override void SwapSkin(SkinTone skinTone)
	{
		// In play mode .material edits a per-renderer instance; outside play mode .sharedMaterial
		// edits the material asset itself.
		if(Application.isPlaying)
		{
			// Skin path is CharacterTexture/<humanoid>_<skinTone>. Hair uses the tone's number
			// padded to two digits, so tone value 3 gives <humanoid>_hair03.
			this.animator.characterMesh.material.SetTexture("_MainTex", Resources.Load<Texture>("CharacterTexture/" + myHumanoid.ToString() + "_" + skinTone.ToString()));
			if(this.animator.hair != null)
			{
				this.animator.hair.GetComponent<SkinnedMeshRenderer>().material.SetTexture("_MainTex", Resources.Load<Texture>("CharacterTexture/" + myHumanoid.ToString() + "_" + "hair" + ((int) skinTone).ToString("00")));
			}
		}
		else
		{
			this.animator.characterMesh.sharedMaterial.SetTexture("_MainTex", Resources.Load<Texture>("CharacterTexture/" + myHumanoid.ToString() + "_" + skinTone.ToString()));
			if(this.animator.hair != null)
			{
				this.animator.hair.GetComponent<SkinnedMeshRenderer>().sharedMaterial.SetTexture("_MainTex", Resources.Load<Texture>("CharacterTexture/" + myHumanoid.ToString() + "_" + "hair" + ((int) skinTone).ToString("00")));
			}
		}
	}

	public override void SwapTeamColour(TeamColor teamColor)
	{
		if(Application.isPlaying)
		{
			this.animator.characterMesh.material.SetTexture("_DetailAlbedoMap", Resources.Load<Texture>("CharacterClothesTexture/" + teamColor.ToString()));
		}
		else
		{
			this.animator.characterMesh.sharedMaterial.SetTexture("_DetailAlbedoMap", Resources.Load<Texture>("CharacterClothesTexture/" + teamColor.ToString()));
		}
	}

	public override void SwapHat(HatID hatID)
	{
		// Any other humanoid leaves the prefix empty, so the load path becomes Hat/<hatID>.
		string texturePrefix = string.Empty;
		if(this.myHumanoid == Humanoids.BigMan)
		{
			texturePrefix = "MF_character_man01_prop_";
		}
		else if(this.myHumanoid == Humanoids.BigLady)
		{
			texturePrefix = "MF_character_woman02_prop_";
		}
		else if(this.myHumanoid == Humanoids.LittleMan)
		{
			texturePrefix = "MF_character_man02_prop_";
		}
		else if(this.myHumanoid == Humanoids.LittleLady)
		{
			texturePrefix = "MF_character_woman01_prop_";
		}

		bool hideHat = false;
		if(Application.isPlaying && !MultiplayerController.instance.isCooperativeMode && this.myRoundInstance != null)
		{
			// In non-cooperative play one side shows no hat each round: left characters are bare
			// on even rounds, right ones on odd rounds.
			hideHat = this.isLeft == (this.myRoundInstance.roundNumber % 2 == 0);
		}
		if(hideHat)
		{
			hatID = HatID.NullHat;
		}

		// A prefab must exist at Hat/<prefix><hatID> for every HatID used, NullHat included.
		GameObject newHat = GameObject.Instantiate(Resources.Load("Hat/" + texturePrefix + hatID.ToString())) as GameObject;
		Hat newHatScript = newHat.GetComponent<Hat>();
		newHat.transform.parent = this.animator.hat.transform.parent;
		newHat.transform.parent = this.animator.hat.transform.parent;
		newHat.transform.localPosition = newHatScript.localPosition;
		newHat.transform.localScale = newHatScript.localScale;
		newHat.transform.localRotation = Quaternion.Euler(newHatScript.localRotation);

		if(this.animator.hair != null)
		{
			this.animator.hair.SetActive(newHatScript.enableHair);
		}

		// The old hat goes immediately, and myHatID records the hat actually shown, which is
		// NullHat when hidden.
		DestroyImmediate(this.animator.hat);
		this.animator.hat = newHat;
		this.myHatID = hatID;
	}
}
