/*
 * Holds the paired text label and image for one menu item.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuItemTextPair : MonoBehaviour {
	public Text text;
	public Image image;
}
