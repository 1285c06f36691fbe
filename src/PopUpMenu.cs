/*
 * A menu shown as a pop-up of a set type, which hides itself through MenuSystem when back is
 * pressed.
 */
using UnityEngine;

public class PopUpMenu : Menu {

  #region PublicMembers
  public PopUpMenus popUpType;
  #endregion

  protected virtual void HideMenu() {
    Singleton<MenuSystem>.instance.HidePopUpMenu(this);
  }

  // Implement pop up menu input here
  public override void BackButtonPressed() {
    HideMenu();
  }

  #region Events
  public virtual void OnHide() {}
  #endregion
  
}
