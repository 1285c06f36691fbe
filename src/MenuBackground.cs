/*
 * Fades the background image toward dark grey or white over half a second; each call stops this
 * component's running coroutines first, so two fades don't overlap.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MenuBackground : FullScreenMenu {
	public List<AutoSineMove> movers;
	float defaultCycles = 0.05f;
	public Image backgroundImage;
	
	public void DarkenBackground() {
		StopAllCoroutines();
		StartCoroutine(ChangeBackgroundColor(new Color(0.12f, 0.12f, 0.12f)));
	}
	
	public void LightenBackground() {
		StopAllCoroutines();
		StartCoroutine(ChangeBackgroundColor(Color.white));
	}
	
	IEnumerator ChangeBackgroundColor(Color newColor) {
		float time = 0.5f;
		float timer = 0;
		
		Color oldColor = backgroundImage.color;
		while (timer < time) {
			// The timer advances before the yield, so the first visible change is already a
			// partial step; Color.Lerp clamps the fraction once it passes 1.
			timer += Time.deltaTime;
			yield return null;
			
			backgroundImage.color = Color.Lerp(oldColor, newColor, timer/time);
		}
		
		backgroundImage.color = newColor;
	}
}
