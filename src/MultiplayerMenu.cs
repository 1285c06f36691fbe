/*
 * Runs the multiplayer setup screen. It reads the registered-player count and list from
 * MultiplayerController and mirrors them in three places: which buttons can be pressed, the
 * up/down navigation loop between those buttons, and the player slot entries. Start clears
 * leftover data when fewer than two players are registered. The add and start handlers open the
 * add-player panel or level select, but only while the menu has control. Going back with players
 * registered asks for confirmation first. The confirmed path then waits a frame, resets the mode,
 * leaves the menu, clears players and controller pairs and refreshes. The screen shows the player
 * data as of the last RefreshMultiplayerMenu call; Start and GoBackHack make that call, and the
 * method is public for other callers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MultiplayerMenu : FullScreenMenu
{
    public Text titleText;

    public Button addButton;

    public Button startButton;

    public Button backButton;

    public Sprite keyboardIcon;

    public Sprite controller0Icon;

    public Sprite controller1Icon;

    public Sprite controller2Icon;

    public Sprite controller3Icon;

    public Sprite controller4Icon;

    /// <summary>
    /// Slot entries in display order. Slot i shows registeredPlayers[i] while i is below the
    /// registered count and is hidden otherwise; players past the list's length get no slot.
    /// </summary>
    public List<MenuItemTextPair> registeredPlayerList;

    protected override void Start () {
        base.Start();
        // Data is cleared only when fewer than two players are registered. With two or more, the
        // existing registrations are kept and shown by the refresh below.
        if (Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount() < 2){
            Singleton<MultiplayerController>.instance.ClearData();
        }
        RefreshMultiplayerMenu();
    }

    public override void OnActivate()
    {
        base.OnActivate();
        // The title is set on every activation, so it follows any mode change made while the menu
        // was inactive.
        titleText.text = (Singleton<MultiplayerController>.instance.isCooperativeMode) ? "Co-op Set Up" : "Versus Set Up";
    }

    /// <summary>
    /// Initial focus goes to the add button while fewer than four players are registered, because
    /// at four the refresh makes it non-interactable; otherwise focus goes to start.
    /// </summary>
    public override Selectable GetSelectedButton()
    {
        if (Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount() < 4)
        {
            return addButton;
        }
        return startButton;
    }

    public void GoToLevelSelect(){
        // Ignores presses while the menu lacks control; AddPlayer and BackButtonPressed guard the
        // same way.
        if (!hasControl) { return;}
        Singleton<MenuSystem>.instance.SwitchToMenu(FullScreenMenus.levelSelect);
    }

    public void AddPlayer(){
        if (!hasControl) { return;}
        Singleton<MenuSystem>.instance.CreateAddPlayerPanel();
    }

    public override void BackButtonPressed(){
        if (!hasControl) { return;}
        // With at least one registered player, leaving would discard them, so a Yes/No pop-up is
        // shown. GoBackConfirmed runs on Yes, and No passes no callback.
        if(Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount() > 0){
            Singleton<MenuSystem>.instance.CreateConfirmationPanel(GoBackConfirmed, null, 
                                                                   Singleton<LocalizationModel>.instance.GetLocalizedString("Delete registered players and go back?"), 
                                                                   Singleton<LocalizationModel>.instance.GetLocalizedString("Yes"), 
                                                                   Singleton<LocalizationModel>.instance.GetLocalizedString("No"));
        }else{
            // There is nothing to discard, so cooperative mode is reset to false and the menu goes
            // back at once.
            Singleton<MultiplayerController>.instance.SetCooperativeMode(false);
            Singleton<MenuSystem>.instance.GoBackMenu();
        }
    }
    
    private void GoBackConfirmed(PopUpMenu popUpMenu){
        StartCoroutine(GoBackHack());
    }

    IEnumerator GoBackHack(){
        // Waits one frame, so the steps below run only after the pop-up callback that started this
        // coroutine has returned.
        yield return null;
        Singleton<MultiplayerController>.instance.SetCooperativeMode(false);
        Singleton<MenuSystem>.instance.GoBackMenu();
        // Players and controller pairs are cleared after GoBackMenu. The refresh then leaves this
        // menu in its empty state, with start disabled and every slot hidden.
        Singleton<MultiplayerController>.instance.ClearData();
        Singleton<ControllerInputManager>.instance.ClearControllerPairs();
        RefreshMultiplayerMenu();
    }

    public void RefreshMultiplayerMenu(){
        
        // Up/down navigation is rebuilt as a loop over the interactable buttons only. With zero or
        // one player, add and back point at each other and start is left out of the loop.
        if (Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount() <= 1){
            // can't start game with just one player so don't let them join
            startButton.interactable = false;
            addButton.interactable = true;
            
            // Navigation is a struct returned by a property, so each one is copied, edited and
            // assigned back; setting selectOnUp on addButton.navigation directly would not
            // compile.
            var addButtonNavigation = addButton.navigation;
            var startButtonNavigation = startButton.navigation;
            var backButtonNavigation = backButton.navigation;
            addButtonNavigation.selectOnUp = backButton;
            addButtonNavigation.selectOnDown = backButton;
            startButtonNavigation.selectOnUp = null;
            startButtonNavigation.selectOnDown = null;
            backButtonNavigation.selectOnUp = addButton;
            backButtonNavigation.selectOnDown = addButton;
            addButton.navigation = addButtonNavigation;
            startButton.navigation = startButtonNavigation;
            backButton.navigation = backButtonNavigation;
        }else if (Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount() == 4){
            // can't register any more players
            addButton.interactable = false;
            startButton.interactable = true;

            // At four players the loop is only start and back, with add cut out.
            var addButtonNavigation = addButton.navigation;
            var startButtonNavigation = startButton.navigation;
            var backButtonNavigation = backButton.navigation;
            addButtonNavigation.selectOnUp = null;
            addButtonNavigation.selectOnDown = null;
            startButtonNavigation.selectOnUp = backButton;
            startButtonNavigation.selectOnDown = backButton;
            backButtonNavigation.selectOnUp = startButton;
            backButtonNavigation.selectOnDown = startButton;
            addButton.navigation = addButtonNavigation;
            startButton.navigation = startButtonNavigation;
            backButton.navigation = backButtonNavigation;
        }else{
            // normal
            addButton.interactable = true;
            startButton.interactable = true;

            // Three-button loop: going down runs add, start, back, add; going up runs the reverse.
            var addButtonNavigation = addButton.navigation;
            var startButtonNavigation = startButton.navigation;
            var backButtonNavigation = backButton.navigation;
            addButtonNavigation.selectOnUp = backButton;
            addButtonNavigation.selectOnDown = startButton;
            startButtonNavigation.selectOnUp = addButton;
            startButtonNavigation.selectOnDown = backButton;
            backButtonNavigation.selectOnUp = startButton;
            backButtonNavigation.selectOnDown = addButton;
            addButton.navigation = addButtonNavigation;
            startButton.navigation = startButtonNavigation;
            backButton.navigation = backButtonNavigation;
        }

        // update beebers
        for (int i = 0 ; i < registeredPlayerList.Count ; i++){
            // Example: with three registered players and four slots, slots 0 to 2 are shown with
            // name and icon, and slot 3 is hidden.
            if (i >= Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount()){
                registeredPlayerList[i].gameObject.SetActive(false);
            }else{
                registeredPlayerList[i].gameObject.SetActive(true);
                registeredPlayerList[i].text.text = Singleton<MultiplayerController>.instance.registeredPlayers[i].playerName;
                ControllerID cID = Singleton<MultiplayerController>.instance.registeredPlayers[i].playerControllerID;
                // Keyboard and P1 to P4 each get their own sprite; any other controller ID falls
                // back to controller0Icon.
                if (cID == ControllerID.KB){
                    registeredPlayerList[i].image.sprite = keyboardIcon;
                }else if(cID == ControllerID.P1){
                    registeredPlayerList[i].image.sprite = controller1Icon;
                }else if (cID == ControllerID.P2){
                    registeredPlayerList[i].image.sprite = controller2Icon;
                }else if (cID == ControllerID.P3){
                    registeredPlayerList[i].image.sprite = controller3Icon;
                }else if (cID == ControllerID.P4){
                    registeredPlayerList[i].image.sprite = controller4Icon;
                }else{
                    registeredPlayerList[i].image.sprite = controller0Icon;
                }
            }
        }
    }
}
