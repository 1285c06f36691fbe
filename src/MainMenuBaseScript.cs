/*
 * Main-menu screen whose back button quits the game; asking it for a selected button switches to
 * the main menu when at most one menu is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuBaseScript : FullScreenMenu {
protected override void Start() {

}

public override void BackButtonPressed()
{
	if (hasControl == false) {
		return;
	}
	Debug.Log("Back button pressed");
	Singleton<MenuSystem>.instance.QuitGame();
}

public override Selectable GetSelectedButton() {
	if(Singleton<MenuSystem>.instance.GetActiveMenuCount() <= 1)
	{
		Singleton<MenuSystem>.instance.SwitchToMenu(FullScreenMenus.main);
	}

	return base.GetSelectedButton();
}

}
