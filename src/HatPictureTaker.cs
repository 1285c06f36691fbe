/*
 * Each press of P runs a coroutine that screenshots the hat currently shown and then swaps in the
 * next HatID's prefab under testHat. Repeated presses therefore walk the whole enum, writing one
 * PNG per hat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HatPictureTaker : MonoBehaviour
{

	private List<HatID> hats;
	public Transform testHat;
	public GameObject hatPo;
	private GameObject hatgo;
	/// <summary>
	/// Starts at 1 because each capture names the file after hats[listPos - 1], the hat loaded by
	/// the previous press.
	/// </summary>
	private int listPos = 1;

	void Start ()
	{
		this.hats = new List<HatID>((HatID[])System.Enum.GetValues(typeof(HatID)));
		this.hatPo.gameObject.SetActive(false);
	}
	
	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.P))
		{
			StartCoroutine( this.TakePhotos());
		}
	}

	IEnumerator TakePhotos()
	{
		yield return null;
		Application.CaptureScreenshot(this.hats[this.listPos - 1].ToString() + ".png");
		// The last hat's picture is taken; there is no next hat to load.
		if(this.listPos == this.hats.Count) yield break;
		HatID hat = this.hats[this.listPos];
		this.listPos ++;
		yield return null;

		if(this.hatgo != null)
		{
			GameObject.Destroy(this.hatgo);
		}
		yield return null;

		// Loads only the man01 prefab variant, which SwapHat uses for BigMan, and applies the same
		// placement fields SwapHat does.
		this.hatgo = Instantiate(Resources.Load("Hat/MF_character_man01_prop_" + hat.ToString()), this.testHat) as GameObject;
		Hat hatScript = this.hatgo.GetComponent<Hat>();
		this.hatgo.transform.localPosition = hatScript.localPosition;
		this.hatgo.transform.localRotation = Quaternion.Euler(hatScript.localRotation);
		this.hatgo.transform.localScale = hatScript.localScale;
	}
}
