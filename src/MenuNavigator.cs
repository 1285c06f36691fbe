/*
 * Button handlers that change menus through the menu system, each doing nothing unless the parent
 * menu has control.
 */
using UnityEngine;

public class MenuNavigator : MonoBehaviour {
	public Menu parentMenu;
	public FullScreenMenus menu;
	
	public void Navigate() {
		if(parentMenu.hasControl == false)
		{
			return;
		}

		// Going to multiplayer setup or level select clears co-op mode; SwitchToCoopMenu is the
		// path that sets it before opening multiplayer setup.
		if(menu == FullScreenMenus.multiplayerSetup || menu == FullScreenMenus.levelSelect) {
			// We are no longer in a coop game.
			Singleton<MultiplayerController>.instance.SetCooperativeMode(false);
		}

		Singleton<MenuSystem>.instance.SwitchToMenu(menu);
	}

	public void SwitchToCoopMenu() {
		if(parentMenu.hasControl == false)
		{
			return;
		}

		Singleton<MultiplayerController>.instance.SetCooperativeMode(true);
		Singleton<MenuSystem>.instance.SwitchToMenu(FullScreenMenus.multiplayerSetup);
	}

	public void GoBack() {
		if(parentMenu.hasControl == false)
		{
			return;
		}
		
		Singleton<MenuSystem>.instance.GoBackMenu();
	}

	public void QuitGame() {
		if(parentMenu.hasControl == false)
		{
			return;
		}
		
		Singleton<MenuSystem>.instance.QuitGame();
	}
}
