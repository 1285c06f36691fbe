/*
 * Floating text pop-up that faces the camera. It fades out and destroys itself once it is more
 * than 4 units from where Initialize found it, which happens when the body it is parented to is
 * pushed that far.
 */
using InControl;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PushedPushTutorial : MonoBehaviour 
{
	public Text tutorialText;

	private Transform cameraPosition;

	private bool destroying = false;

	private Vector3 startPos;

	public void Initialize( Transform cameraPosition )
	{
		this.cameraPosition = cameraPosition;
		startPos = transform.position;
	}

	private void CheckAndRemove()
	{
		// A squared distance of 16 means a straight-line move of more than 4 units.
		if ((transform.position - startPos).sqrMagnitude > 16)
		{
			destroying = true;
			FadeOutAndDestroy();
		}
	}

	public void FadeOutAndDestroy()
	{
		StartCoroutine(DoFadeOutAndDestroy());
	}

	IEnumerator DoFadeOutAndDestroy()
	{
		float time = 1f;
		float timer = time;
		Color textColor = tutorialText.color;

		while (timer > 0f)
		{
			yield return null;

			timer -= Time.deltaTime;

			float percent = timer / time;

			textColor.a = percent;
			tutorialText.color = textColor;
		}

		Destroy(this.gameObject);
	}

	private void Update()
	{
		if (cameraPosition == null)
			return;

		if (!destroying)
		{
			CheckAndRemove();
		}

		this.transform.rotation = Quaternion.LookRotation(this.transform.position - cameraPosition.gameObject.transform.position, Vector3.up);
	}
}
