/*
 * Base for menus: it holds the navigable buttons and a hasControl flag that gates input, and gives
 * subclasses empty virtual lifecycle hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Menu : MonoBehaviour {
	public List<Selectable> menuButtons;
	public bool hasControl { get; set; }
	protected Selectable selectedButton;
	public MenuTransition transition = MenuTransition.none;

	protected virtual void Start() {
		
	}
	
	public virtual void OnActivate() {
		
	}
	
	/// <summary>
	/// Caches the first interactable button on the first call and returns that cache afterwards,
	/// even if the button later becomes non-interactable. Returns null when no button is
	/// interactable.
	/// </summary>
	public virtual Selectable GetSelectedButton() {
		if (selectedButton == null) {
			foreach(Selectable s in menuButtons) {
				if (s.IsInteractable()) {
					selectedButton = s;
					break;
				}
			}
		}
		return selectedButton;
	}
	
	public void NavigateToFullScreenMenu(FullScreenMenus menu) {
		Singleton<MenuSystem>.instance.SwitchToMenu(menu);
	}
	
	public virtual void BackButtonPressed() {
		if (hasControl == false) {
			return;
		}
		Singleton<MenuSystem>.instance.GoBackMenu();
	}
	
	protected virtual void Update() {
		
	}
	
	protected virtual void OnDestroy() {
		
	}
}
