/*
 * Runs a Unity menu system on one canvas. Full-screen menus are built from Resources prefabs on
 * first use, kept in a dictionary by enum, and ordered by a history list with a cursor, so
 * SwitchToMenu can tell a forward step, a back step and a new branch apart. Each frame, Update
 * measures unscaled time and switches between mouse and button input. In button mode it turns
 * keyboard or controller input into a movement vector and submit flag for the input module, or
 * into a back press on the active menu. Pop-ups take control from the active menu until
 * HidePopUpMenu hands it back one frame later. The scoreboard and in-game UI live in their own
 * fields, outside the history.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using InControl;

public class MenuSystem : Singleton<MenuSystem> {

    #region Variables

    // Some menus might exist only needlessly in the background. Set this boolean true to make them disable when not in use.
    private const bool TURN_OFF_INACTIVE_SLIDE_MENUS = true;

    /// <summary>
    /// When false, Update still measures time, handles F12 and can switch from button to mouse
    /// mode, but sends no navigation, submit or back input.
    /// </summary>
    public bool driveInput = true;

    public Canvas 				mainCanvas;
	public EventSystem 			activeEventSystem;
	public InputModule			menuSystemInputModule;
    public GraphicRaycaster     graphicRaycaster;

    public SoundEnum    buttonHighlightSound;
    /// <summary>
    /// Volume passed to AudioController each time the selection moves to an active object.
    /// </summary>
    public float        vuttonHighlightVolume = 1.0f;

    // Full screen menu history
    private List<FullScreenMenus>           fullScreenHistory;
    /// <summary>
    /// Index in fullScreenHistory of the menu now shown; -1 means nothing has been shown yet.
    /// Entries after it are forward history, and entries before it are back targets.
    /// </summary>
    private int                             fullScreenHistoryPosition = -1;

    // Popup menu history
    private Stack<PopUpMenus>    popUpHistory;
    /// <summary>
    /// Raised by each pop-up creator and reset to 0 by ClearAllMenus; HidePopUpMenu leaves it
    /// unchanged.
    /// </summary>
    private int                             popUpHistoryPosition;

    /// <summary>
    /// One instance per enum value, reused on later switches, so a menu keeps its state while it is
    /// off-screen.
    /// </summary>
    private Dictionary<FullScreenMenus, FullScreenMenu> activeMenus;
    /// <summary>
    /// Pop-ups stored here are moved off-screen when hidden and then reused; HidePopUpMenu destroys
    /// any pop-up whose type is not stored here.
    /// </summary>
    private Dictionary<PopUpMenus, PopUpMenu>   activePopUps;

    /// <summary>
    /// The menu that gets back presses and whose button is highlighted: a full-screen menu, a
    /// pop-up or the scoreboard.
    /// </summary>
    private Menu    activeMenu;
    // background
    public MenuBackground activeBackground { get; private set; }

    /// <summary>
    /// Real seconds between Update calls, so slides keep their speed when Time.timeScale is zero or
    /// changed.
    /// </summary>
    public float    uiDeltaTime { get; private set; }
    
	/// <summary>
	/// With Any, button-mode input comes from whichever device ControllerInputManager reports;
	/// otherwise it comes only from this controller.
	/// </summary>
	private ControllerID	exclusiveController = ControllerID.Any;

    private InGameUIBase activeInGameUIBase;

    /// <summary>
    /// Distance that puts a menu out of view; stays 5 until Start sets it to the canvas width.
    /// </summary>
    float    menuOutWidth = 5.0f;

    float   lastTimeStamp;

	#endregion

	#region INITIALIZE
	// Use this for initialization
	void Awake ()
    {
        // The collections must exist before the SwitchToMenu call below, which reads and writes
        // them.
        activeMenus = new Dictionary<FullScreenMenus, FullScreenMenu>();
        activePopUps = new Dictionary<PopUpMenus, PopUpMenu>();
        popUpHistory = new Stack<PopUpMenus>();
        fullScreenHistory = new List<FullScreenMenus>();
        fullScreenHistoryPosition = - 1;

        uiDeltaTime = 0.0f;
        // Seeded here so the first uiDeltaTime measures from Awake, not from startup.
        lastTimeStamp = Time.realtimeSinceStartup;

        // Shown before any menu so the background is the first sibling and menus draw over it.
        ShowBackground();
        // With empty history and cursor -1, this takes SwitchToMenu's new-branch path: nothing is
        // hidden, the cursor moves to 0 and mainBase is appended and shown.
        SwitchToMenu(FullScreenMenus.mainBase);
    }

    // Use this for initialization
    void Start ()
    {
        // From here on, slides and instant hides move menus by the full canvas width.
        menuOutWidth = mainCanvas.GetComponent<RectTransform>().rect.width;
        // Every selection change the input module reports goes through the handler below.
        menuSystemInputModule.SelectedGameObjectChangedDelegate += NewGameObjectSelectedHandler;
        if(graphicRaycaster == null)
        {
            graphicRaycaster = mainCanvas.gameObject.GetComponent<GraphicRaycaster>();
        }
    }

    void NewGameObjectSelectedHandler(GameObject newSelectedGO)
    {
        // Clearing the selection, or selecting an inactive object, plays no sound.
        if(newSelectedGO != null && newSelectedGO.activeInHierarchy)
        {
            AudioController.instance.PlaySound(buttonHighlightSound, Vector3.zero, AudioGroupEnum.UI, vuttonHighlightVolume, false);
        }
    }

    public void ToggleMenuVisibility(bool toggled)
    {
        mainCanvas.enabled = toggled;
    }
    #endregion

    #region UPDATE
    // Update is called once per frame
    void Update ()
    {
        // Both reads use realtimeSinceStartup, so pausing via timeScale does not stop menu timing.
        uiDeltaTime = Time.realtimeSinceStartup - lastTimeStamp;

        lastTimeStamp = Time.realtimeSinceStartup;

        if (Input.GetKeyDown(KeyCode.F12))
        {
            // Toggles the whole canvas, including background, pop-ups and scoreboard; no
            // hasControl flag changes.
            ToggleMenuVisibility(!mainCanvas.enabled);
        }

        if (!driveInput)
        {
            // Only the change from buttons to mouse can happen without driveInput. A squared mouse
            // delta above 1 means more than one unit of movement this frame. Unlike the later
            // mouse switch, this one leaves the current selection in place.
            if (menuSystemInputModule.inputMode == InputModule.InputMode.Buttons)
            {
                if (ControllerInputManager.instance.GetMouseDelta().sqrMagnitude > 1.0f)
                {
                    Debug.Log("Allow some mouse control");
                    Cursor.visible = true;
                    graphicRaycaster.enabled = true;
                    menuSystemInputModule.inputMode = InputModule.InputMode.Mouse;
                }
            }
        }

        if( !driveInput )
        {
            return;

        }

        // Any keyboard or controller input in mouse mode hides the cursor, turns off pointer
        // raycasts, clears the input module and reselects a button in the active menu.
        if ( menuSystemInputModule.inputMode != InputModule.InputMode.Buttons )
		{
            // A keyboard counts as used on any input this frame. Other devices count only on a
            // button, a Command press or left stick activity. Either way the cursor and pointer
            // raycasts go off and a button in the active menu is reselected.
            InputDevice input = ControllerInputManager.instance.GetInputInstance(ControllerID.Any);
            if (input is KeyboardDeviceInput)
            {
                KeyboardDeviceInput keyboardInput = input as KeyboardDeviceInput;
                if (keyboardInput.HasInputThisFrame)
                {
                    Cursor.visible = false;
                    graphicRaycaster.enabled = false;
                    menuSystemInputModule.Clear();
                    menuSystemInputModule.inputMode = InputModule.InputMode.Buttons;
                    HighlightAnyButton(activeMenu);
                }
            }
            else if(input != null)
            {
                if (input.AnyButton || input.Command.WasPressed || input.LeftStick)
                {
                    Cursor.visible = false;
                    graphicRaycaster.enabled = false;
                    menuSystemInputModule.Clear();
                    menuSystemInputModule.inputMode = InputModule.InputMode.Buttons;
                    HighlightAnyButton(activeMenu);
                }
            }
        }
		else if(ControllerInputManager.instance.GetMouseDelta().sqrMagnitude > 1.0f)
		{
            Debug.Log("Switch to mouse control");
            Cursor.visible = true;
            graphicRaycaster.enabled = true;
			menuSystemInputModule.inputMode = InputModule.InputMode.Mouse;
			activeEventSystem.SetSelectedGameObject (null);
		}

		// Checked again after the switches above: a frame that just left mouse mode already sends
		// navigation, and a frame that just entered it sends none.
		if (menuSystemInputModule.inputMode == InputModule.InputMode.Buttons)
		{
			InputDevice inputDevice = null;
			if(exclusiveController == ControllerID.Any)
			{
				inputDevice = ControllerInputManager.instance.GetInputInstance(ControllerID.Any);
			}
			else
			{
				inputDevice = ControllerInputManager.instance.GetInputInstance(exclusiveController);
			}
            if (inputDevice != null)
            {
                // An exact type match, unlike the is check above, so a subclass of
                // KeyboardDeviceInput takes the controller path here.
                if (inputDevice.GetType() == typeof(KeyboardDeviceInput))
                {
                    KeyboardDeviceInput keyboardInput = inputDevice as KeyboardDeviceInput;
                    // A back press returns early, so no movement or submit is sent in that frame.
                    if (keyboardInput.BackButtonDown)
                    {
                        if(activeMenu != null)
							activeMenu.BackButtonPressed();
						return;
					}
					Vector2 movement = keyboardInput.dPad;
					menuSystemInputModule.SetMovementVector(movement);
					// Start or A submits on the keyboard.
					menuSystemInputModule.SetSubmitButtonPressed(keyboardInput.StartButtonDown || keyboardInput.AButtonDown);
				}
				else
				{	
					// Action2 is back on controllers; like the keyboard path, it skips movement
					// and submit for this frame.
					if(inputDevice.Action2.WasPressed)
                    {
                        if (activeMenu != null)
							activeMenu.BackButtonPressed();
						return;
					}

					// Each axis is reduced to -1, 0 or 1 with a 0.5 threshold, and the stick wins
					// over the d-pad when both are pressed. Up is tested before down and left
					// before right. Example: stick up 0.8 and right 0.3 gives (0, 1); a diagonal
					// needs both values above 0.5.
					Vector2 movement = Vector2.zero;
					if(inputDevice.LeftStick.IsPressed)
					{
						if(inputDevice.LeftStickUp.Value > 0.5f)
						{
							movement.y = 1.0f;
						}
						else if(inputDevice.LeftStickDown.Value > 0.5f)
						{
							movement.y = -1.0f;
						}

						if(inputDevice.LeftStickLeft.Value > 0.5f)
						{
							movement.x = -1.0f;
						}
						else if(inputDevice.LeftStickRight.Value > 0.5f)
						{
							movement.x = 1.0f;
						}
					}
					else if(inputDevice.DPad.IsPressed)
					{
						if(inputDevice.DPadUp.Value > 0.5f)
						{
							movement.y = 1.0f;
						}
						else if(inputDevice.DPadDown.Value > 0.5f)
						{
							movement.y = -1.0f;
						}

						if(inputDevice.DPadLeft.Value > 0.5f)
						{
							movement.x = -1.0f;
						}
						else if(inputDevice.DPadRight.Value > 0.5f)
						{
							movement.x = 1.0f;
						}
					}

					menuSystemInputModule.SetMovementVector(movement);
					// Submit comes from Action1, from Start if the device reports having that
					// control, or from Command.
					menuSystemInputModule.SetSubmitButtonPressed( inputDevice.Action1.WasPressed
                        || (inputDevice.HasControl(InControl.InputControlType.Start) && inputDevice.GetControl(InControl.InputControlType.Start).WasPressed )
                        || inputDevice.Command.WasPressed );
				}
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Calling with no argument returns button input to any device.
	/// </summary>
	public void SetExclusiveControl(ControllerID controller = ControllerID.Any)
	{
		exclusiveController = controller;
	}

    /// <summary>
    /// Counts every created full-screen menu, hidden ones included, plus stored pop-ups; the
    /// scoreboard and unstored pop-ups are not counted.
    /// </summary>
    public int GetActiveMenuCount()
    {
        return activeMenus.Count + activePopUps.Count;
    }

    /// <summary>
    /// Returns null for a menu that has not been created yet.
    /// </summary>
    public FullScreenMenu GetFullScreenMenu( FullScreenMenus menu )
    {
        if (activeMenus.ContainsKey(menu))
        {
            return activeMenus[menu];
        }
        return null;
    }
    #region Background

    /// <summary>
    /// The first call loads the prefab and parents it as first sibling; later calls only reactivate
    /// it. HideBackground expects this to have run, which Awake does.
    /// </summary>
    public void ShowBackground()
    {
        if( activeBackground == null )
        {
            GameObject backgroundObject = Instantiate(Resources.Load("Menus/menuBackgroundPrefab")) as GameObject;
            activeBackground = backgroundObject.GetComponent<MenuBackground>();

            activeBackground.gameObject.GetComponent<RectTransform>().SetParent(mainCanvas.transform, false);
            activeBackground.gameObject.GetComponent<RectTransform>().SetAsFirstSibling();
        }
        else
        {
            activeBackground.gameObject.SetActive(true);
        }
    }

    public void HideBackground()
    {
        activeBackground.gameObject.SetActive(false);
    }
    #endregion

    #region Utility
    /// <summary>
    /// Destroys every full-screen menu and stored pop-up and empties the history with the cursor at
    /// -1. Background, scoreboard and in-game UI are left alone. With activeMenu null, the next
    /// SwitchToMenu starts a fresh history without hiding anything. The pop-up creators dereference
    /// activeMenu, so they need a menu shown first.
    /// </summary>
    public void ClearAllMenus()
    {
		foreach( KeyValuePair<FullScreenMenus, FullScreenMenu> pair in activeMenus )
		{
			Destroy( pair.Value.gameObject );
		}
        fullScreenHistoryPosition = -1;
        fullScreenHistory.Clear();
        activeMenus.Clear();

		foreach(KeyValuePair<PopUpMenus, PopUpMenu> pair in activePopUps)
		{
			Destroy (pair.Value.gameObject);
		}
        popUpHistoryPosition = 0;
        popUpHistory.Clear();
        activePopUps.Clear();

        activeMenu = null;
    }
    #endregion

    #region Handling Screen Menus

    /// <summary>
    /// Normally switches to the entry before the cursor, which SwitchToMenu treats as a back step.
    /// Expects the cursor at 0 or above.
    /// </summary>
    public void GoBackMenu()
    {
        int goBackTarget = fullScreenHistoryPosition - 1;


        // At the start of history, the current menu's implicit back menu, if it is not none, is
        // inserted in front of it. Example: history [A], cursor 0, implicit B: insert gives [B, A]
        // and cursor 1, then SwitchToMenu(B) finds B before the cursor, goes back, and ends on
        // cursor 0 with A kept as forward history.
        if( goBackTarget < 0 )
        {
            // Implicit back
            if( activeMenus[ fullScreenHistory[fullScreenHistoryPosition] ].GetImplicitBackMenu() != FullScreenMenus.none )
            {
                FullScreenMenus nextMenu = activeMenus[ fullScreenHistory[fullScreenHistoryPosition] ].GetImplicitBackMenu();
                
                fullScreenHistory.Insert(fullScreenHistoryPosition, nextMenu);
                fullScreenHistoryPosition++;
                SwitchToMenu(fullScreenHistory[fullScreenHistoryPosition - 1]);

                Debug.Log("move back implicit");
                return;
            }
            else
            {
                Debug.Log("too far back");
                return;
            }
        }


        SwitchToMenu(fullScreenHistory[goBackTarget]);
    }

    // At this point, we know that the menus are of different types
    public void SwitchToMenu( FullScreenMenus nextMenu )
    {
        FullScreenMenu nextFSM = null;
        if(activeMenus.ContainsKey(nextMenu) && activeMenus[nextMenu] != null )
        {
            nextFSM = activeMenus[nextMenu];
        }
        else
        {
            //create it ( this shouldn't ever fail)
            nextFSM = CreateFullScreenMenu(nextMenu);
            // Menus are registered here on creation, so later switches reuse the same instance.
            activeMenus.Add(nextMenu, nextFSM);            
        }


        if ( fullScreenHistory.Count > fullScreenHistoryPosition+1 && fullScreenHistory[fullScreenHistoryPosition + 1] == nextMenu)
        {
            // Its in history so deal with history
            
            // This should actually happen
            if (activeMenu != null)
            {
                // Hide current menu
                HideFullScreenMenu(activeMenu as FullScreenMenu, fullScreenHistoryPosition, nextFSM.transition, 1);
            }
            fullScreenHistoryPosition++;

            ShowFullScreenMenu(nextFSM, fullScreenHistoryPosition,nextFSM.transition,-1);
        }
        else if (fullScreenHistoryPosition - 1 >= 0 && fullScreenHistory[fullScreenHistoryPosition - 1] == nextMenu)
        {
            // Go back in history
            if (activeMenu != null)
            {
                // Hide current menu
                if(activeMenu is FullScreenMenu)
                {
                    HideFullScreenMenu(activeMenu as FullScreenMenu, fullScreenHistoryPosition, activeMenu.transition, -1);
                }
                else if(activeMenu is PopUpMenu)
                {
                    HidePopUpMenu(activeMenu as PopUpMenu);
                }
                else
                {
                    Debug.LogWarning("Active menu is neither pop up nor full?");
                    Destroy(activeMenu.gameObject);
                }
            }
            // show next menu
            ShowFullScreenMenu(nextFSM, fullScreenHistoryPosition, activeMenu != null ? activeMenu.transition : MenuTransition.none , 1);

            fullScreenHistoryPosition--;
        }
        else
        {
            if (activeMenu != null)
            {
                // Hide current menu
                HideFullScreenMenu(activeMenu as FullScreenMenu, fullScreenHistoryPosition, nextFSM.transition, 1);
            }
            // New branch. Example: history [A, B, C] with cursor 0, switching to D moves the
            // cursor to 1, overwrites B and removes C, giving [A, D]. At the end of history D is
            // simply appended.
            fullScreenHistoryPosition++;
            if (fullScreenHistory.Count > fullScreenHistoryPosition)
            {
                fullScreenHistory[fullScreenHistoryPosition] = nextMenu;
                fullScreenHistory.RemoveRange(fullScreenHistoryPosition + 1, fullScreenHistory.Count - (fullScreenHistoryPosition + 1));
            }
            else
            {
                fullScreenHistory.Add(nextMenu);
            }
            ShowFullScreenMenu(nextFSM, fullScreenHistoryPosition,nextFSM.transition, -1);
        }

        // OnActivate runs at once, before any slide finishes; hasControl is only set when the show
        // completes.
        activeMenu = nextFSM;
        nextFSM.OnActivate();
    }

    /// <summary>
    /// Control is removed at once. Without a slide, the menu shifts left by the canvas width and
    /// stays active. That shift is relative, so it assumes the menu sat at the origin.
    /// </summary>
    void HideFullScreenMenu(FullScreenMenu menu, int position, MenuTransition menuTransition, int direction)
    {
        menu.hasControl = false;

        if (menuTransition == MenuTransition.slide)
        {
            StartCoroutine(SlideMenu(menu, position, direction, false));
        }
        else
        {
            menu.gameObject.transform.localPosition += menuOutWidth * Vector3.left;
        }
    }

    /// <summary>
    /// Reparenting with SetAsLastSibling draws the menu above the others. With a slide, SlideMenu
    /// grants control when it ends; without one, control and highlight are given here.
    /// </summary>
    void ShowFullScreenMenu( FullScreenMenu menu, int position, MenuTransition menuTransition, int direction )
    {
        // SHOW NEW MENU
        if (menuTransition == MenuTransition.slide)
        {
            menu.GetComponent<RectTransform>().SetParent(mainCanvas.transform, false);
            menu.GetComponent<RectTransform>().SetAsLastSibling();
            StartCoroutine(SlideMenu(menu, position, direction, true));
        }
        else
        {
            menu.GetComponent<RectTransform>().SetParent(mainCanvas.transform, false);
            menu.GetComponent<RectTransform>().SetAsLastSibling();
            // Back from where a hide without a slide moved it.
            menu.transform.localPosition = Vector3.zero;

            HighlightAnyButton(menu);
            menu.hasControl = true;
        }
    }

    /// <summary>
    /// Direction 1 places the out position one canvas width left of centre, and -1 places it to the
    /// right. Over 0.25 s of uiDeltaTime the menu lerps between the two positions. Example: width
    /// 1920, direction -1, moving in: it starts at x 1920 and is near x 960 after about 0.125 s. A
    /// further 0.05 s pause follows before the menu gets control or is deactivated.
    /// </summary>
    IEnumerator SlideMenu( FullScreenMenu menu, int position, int direction, bool moveIn )
    {
        // Activated first, since a slide out deactivates the menu and a later slide in must show
        // it again.
        menu.gameObject.SetActive(true);

        Debug.Log("Slide started");

        Vector3 inPosition = Vector3.zero;
        Vector3 outPosition = inPosition + direction * menuOutWidth * Vector3.left;

        #region MOVE IN
        float moveTime = 0.25f;
        float moveTimer = 0.0f;
        while( moveTimer < moveTime )
        {
            moveTimer += uiDeltaTime;

            menu.transform.localPosition = moveIn ? Vector3.Lerp(outPosition, inPosition, moveTimer / moveTime) : Vector3.Lerp(inPosition, outPosition, moveTimer / moveTime);

            yield return null; 
        }
        // Snaps to the exact end point, because the last lerp step may stop short of t = 1.
        menu.transform.localPosition = moveIn ? inPosition : outPosition;
        #endregion
        #region Wait
        // Wait on frame
        moveTime = 0.05f;
        moveTimer = 0.0f;
        while( moveTimer < moveTime )
        {
            moveTimer += uiDeltaTime;

            yield return null;
        }
        #endregion
        
        if( moveIn )
        {
            HighlightAnyButton(menu);
            menu.hasControl = true;
        }
        else
        {
            menu.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Selects the given menu's button, not the field of the same name, and only in button mode, so
    /// mouse mode keeps no selection.
    /// </summary>
    public void HighlightAnyButton(Menu activeMenu)
    {
        if (menuSystemInputModule.inputMode == InputModule.InputMode.Buttons && activeMenu != null && activeEventSystem != null && activeMenu.GetSelectedButton() != null)
        {
            activeEventSystem.SetSelectedGameObject(activeMenu.GetSelectedButton().gameObject);
        }
    }

    #endregion

    /// <summary>
    /// The prefab path is built from the enum name. For example, mainBase loads
    /// Menus/mainBasePrefab. Callers must add the result to activeMenus themselves.
    /// </summary>
    private FullScreenMenu CreateFullScreenMenu(FullScreenMenus menu)
    {
        GameObject resourceMenu = Resources.Load("Menus/" + menu + "Prefab") as GameObject;

        if (resourceMenu != null)
        {
            GameObject newMenu = Instantiate<GameObject>(resourceMenu);
            newMenu.GetComponent<RectTransform>().SetParent(mainCanvas.transform, false);

            return newMenu.GetComponent<FullScreenMenu>();
        }
        else
        {
            //create something if done badly
            GameObject badMenu = new GameObject("dummy " + menu + " menu");
            badMenu.AddComponent<RectTransform>().SetParent(mainCanvas.transform, false);
            return badMenu.AddComponent<FullScreenMenu>();
        }
    }

    public void SwitchToLevelDetail(LevelNames levelToDetail)
	{
        // If the detail menu already exists, use it
        LevelDetailMenu nextMenu = null;
        if (activeMenus.ContainsKey(FullScreenMenus.levelDetail) && activeMenus[FullScreenMenus.levelDetail] != null)
        {
            nextMenu = activeMenus[FullScreenMenus.levelDetail] as LevelDetailMenu;
        }
        else
		{
            // If for some reason the menu doesn't exist, make it
            nextMenu = CreateFullScreenMenu(FullScreenMenus.levelDetail) as LevelDetailMenu;
            activeMenus.Add(FullScreenMenus.levelDetail, nextMenu);            
		}
		// Initialized before the switch, so the level's content is set before SwitchToMenu calls
		// OnActivate. The levelDetail prefab must carry a LevelDetailMenu for the cast to be
		// non-null.
		nextMenu.Initialize(levelToDetail);
        SwitchToMenu(FullScreenMenus.levelDetail);
	}
    #region Handling Pop Up Menus

    /// <summary>
    /// Needs activeMenu set, since that menu loses control first. A stored instance is reused; a
    /// null stored entry is replaced and stored. When no entry exists, the new instance is not
    /// added to activePopUps, so HidePopUpMenu destroys it on hide.
    /// </summary>
    public void CreateConfirmationPanel(Action<PopUpMenu> yesButtonDelegate, Action<PopUpMenu> noButtonDelegate, string content, string yesButtonText, string noButtonText)
    {
        //hide current world
        activeMenu.hasControl = false;

        ConfirmationPopUp confirmation;
        if( activePopUps.ContainsKey(PopUpMenus.confirmation) )
        {
            // safety
            if( activePopUps[PopUpMenus.confirmation] != null )
            {
                // if it exists, cache it
                confirmation = activePopUps[PopUpMenus.confirmation] as ConfirmationPopUp;
            }
            else
            {
                // create it
                GameObject Obj = Instantiate(Resources.Load("Menus/confirmationPrefab")) as GameObject;
                confirmation = Obj.GetComponent<ConfirmationPopUp>();
                activePopUps[PopUpMenus.confirmation] = confirmation;
            }
        }
        else
        {
            // create it
            GameObject Obj = Instantiate(Resources.Load("Menus/confirmationPrefab")) as GameObject;
            confirmation = Obj.GetComponent<ConfirmationPopUp>();
        }
        
        
        confirmation.InitializePopUp(content,yesButtonText, noButtonText, yesButtonDelegate, noButtonDelegate);
        
        popUpHistoryPosition++;

        // Placed last so it draws over every menu, and then made activeMenu so back presses go to
        // it.
        confirmation.GetComponent<RectTransform>().SetParent(mainCanvas.transform, false);
        confirmation.GetComponent<RectTransform>().SetAsLastSibling();

        HighlightAnyButton(confirmation);
        confirmation.hasControl = true;

        activeMenu = confirmation;        
    }

    public void CreateAddPlayerPanel()
    {
        // Same flow as the confirmation panel, with a separate prefab and dictionary key.
        activeMenu.hasControl = false;

        AddPlayerPopUp addPlayer;
        if (activePopUps.ContainsKey(PopUpMenus.addPlayer))
        {
            // safety
            if (activePopUps[PopUpMenus.addPlayer] != null)
            {
                // if it exists, cache it
                addPlayer = activePopUps[PopUpMenus.addPlayer] as AddPlayerPopUp;
            }
            else
            {
                // create it
                GameObject Obj = Instantiate(Resources.Load("Menus/addPlayerPrefab")) as GameObject;
                addPlayer = Obj.GetComponent<AddPlayerPopUp>();
                activePopUps[PopUpMenus.addPlayer] = addPlayer;
            }
        }
        else
        {
            // create it
            GameObject Obj = Instantiate(Resources.Load("Menus/addPlayerPrefab")) as GameObject;
            addPlayer = Obj.GetComponent<AddPlayerPopUp>();
        }

        addPlayer.GetComponent<RectTransform>().SetParent(mainCanvas.transform, false);
        addPlayer.GetComponent<RectTransform>().SetAsLastSibling();

        // Toggling active runs any OnDisable and OnEnable handlers again on a reused instance.
        addPlayer.gameObject.SetActive(false);
        addPlayer.gameObject.SetActive(true);
        // Gets the next player number, e.g. 2 registered players gives 3.
        addPlayer.Initialize(MultiplayerController.instance.GetRegisteredPlayerCount()+1);
        popUpHistoryPosition++;

        HighlightAnyButton(addPlayer);
        addPlayer.hasControl = true;

        activeMenu = addPlayer;
    }

    // Hide sender, show own
    public void CreateTextEntryPanel(PopUpMenu sender, ControllerID controllerID)
	{
		// Hiding the sender returns activeMenu to the full-screen menu and schedules a control
		// return for the next frame. That coroutine reads activeMenu when it runs, and by then
		// this pop-up has become activeMenu.
		if(sender != null)
		{
			HidePopUpMenu(sender);
		}
		// input goes through menu then
		SetExclusiveControl( controllerID );
		activeMenu.hasControl = false;
        TextEntryPopUp textEntry;
		if( activePopUps.ContainsKey(PopUpMenus.textEntry) )
		{
			// safety
			if(activePopUps[PopUpMenus.textEntry] != null)
			{
				// if it exists, cache it
				textEntry = activePopUps[PopUpMenus.textEntry] as TextEntryPopUp;
			}
			else
			{
				// create it
				GameObject Obj = Instantiate(Resources.Load("Menus/textEntryPrefab")) as GameObject;
				textEntry = Obj.GetComponent<TextEntryPopUp>();
				activePopUps[PopUpMenus.textEntry] = textEntry;
			}
		}
		else
		{
			// create it
			GameObject Obj = Instantiate(Resources.Load("Menus/textEntryPrefab")) as GameObject;
			textEntry = Obj.GetComponent<TextEntryPopUp>();
		}

		// hacky reopening
		textEntry.gameObject.SetActive(false);
		textEntry.gameObject.SetActive(true);

		textEntry.Initialize(controllerID);
		
		popUpHistoryPosition++;

		textEntry.GetComponent<RectTransform>().SetParent(mainCanvas.transform, false);
		textEntry.GetComponent<RectTransform>().SetAsLastSibling();

        HighlightAnyButton(textEntry);
        textEntry.hasControl = true;

        activeMenu = textEntry;
	}

    public void CreateGenericTextEntryPanel(Action<string> callback, ControllerID controllerID)
    {  
        // input goes through menu then
        SetExclusiveControl(controllerID);
        // Works like CreateTextEntryPanel, but hides no sender and hands the callback to the
        // pop-up.
        activeMenu.hasControl = false;
        GenericTextEntryPopUp textEntry;
        if (activePopUps.ContainsKey(PopUpMenus.genericTextEntry))
        {
            // safety
            if (activePopUps[PopUpMenus.genericTextEntry] != null)
            {
                // if it exists, cache it
                textEntry = activePopUps[PopUpMenus.genericTextEntry] as GenericTextEntryPopUp;
            }
            else
            {
                // create it
                GameObject Obj = Instantiate(Resources.Load("Menus/genericTextEntryPrefab")) as GameObject;
                textEntry = Obj.GetComponent<GenericTextEntryPopUp>();
                activePopUps[PopUpMenus.genericTextEntry] = textEntry;
            }
        }
        else
        {
            // create it
            GameObject Obj = Instantiate(Resources.Load("Menus/genericTextEntryPrefab")) as GameObject;
            textEntry = Obj.GetComponent<GenericTextEntryPopUp>();
        }

        // hacky reopening
        textEntry.gameObject.SetActive(false);
        textEntry.gameObject.SetActive(true);

        textEntry.Initialize(controllerID, callback);

        popUpHistoryPosition++;

        textEntry.GetComponent<RectTransform>().SetParent(mainCanvas.transform, false);
        textEntry.GetComponent<RectTransform>().SetAsLastSibling();

        HighlightAnyButton(textEntry);
        textEntry.hasControl = true;

        activeMenu = textEntry;
    }



    /// <summary>
    /// activeMenu goes back to the full-screen menu at the history cursor, not to an earlier
    /// pop-up. Control returns a frame later, so that menu does not take control in the frame the
    /// pop-up closed.
    /// </summary>
    public void HidePopUpMenu(PopUpMenu popUpMenu)
    {
        popUpMenu.hasControl = false;
        popUpMenu.OnHide();

        //get previous active menu from history
        activeMenu = activeMenus[fullScreenHistory[fullScreenHistoryPosition]];
        StartCoroutine(WaitAFrameToReturnControl());

        if (activePopUps.ContainsKey(popUpMenu.popUpType))
        {
            // Stored pop-ups are only pushed off-screen by the canvas width and stay active; the
            // shift adds to the pop-up's current position.
            popUpMenu.gameObject.transform.localPosition += menuOutWidth * Vector3.left;
        }
        else
        {
            Destroy ( popUpMenu.gameObject );
        }
    }

    IEnumerator WaitAFrameToReturnControl()
    {
        // Waits one frame, then acts on whatever activeMenu is at that point.
        yield return null;
        activeMenu.hasControl = true;
        HighlightAnyButton(activeMenu);
    }
    #endregion

    #region SPECIFIC ACTIONS

    public void QuitGame()
    {
        Debug.Log("Show quit confirmation");
        // All three strings go through LocalizationModel. No is given no delegate, so the pop-up
        // decides what that button does.
        CreateConfirmationPanel(QuitGameYesHandler, null, Singleton<LocalizationModel>.instance.GetLocalizedString("Quit Game?"), Singleton<LocalizationModel>.instance.GetLocalizedString("Quit"), Singleton<LocalizationModel>.instance.GetLocalizedString("Cancel"));
    }

    private void QuitGameYesHandler( PopUpMenu sender )
    {
        Debug.Log("Quit game!");
        // Application.Quit has no effect in the Unity editor.
        Application.Quit();
    }

    public void RefreshMultiplayerMenu()
    {
        // Refreshes only if the multiplayer setup menu has been created and is a MultiplayerMenu.
        if (activeMenus.ContainsKey(FullScreenMenus.multiplayerSetup))
        {
			MultiplayerMenu multiplayerMenu = activeMenus[ FullScreenMenus.multiplayerSetup ] as MultiplayerMenu;
			if( multiplayerMenu != null )
			{
				multiplayerMenu.RefreshMultiplayerMenu();
			}
        }
    }
    #endregion

    #region Scoreboard

    /// <summary>
    /// Created lazily and kept outside activeMenus and the history, so SwitchToMenu and
    /// ClearAllMenus never touch it.
    /// </summary>
    public ScoreboardMenu activeScoreboardMenu { get; private set; }
    void CheckAndCreateScoreboard()
    {
        if (activeScoreboardMenu == null)
        {
            FullScreenMenu fsm = CreateFullScreenMenu(FullScreenMenus.scoreboard);
            (fsm as ScoreboardMenu).Initialize();
            activeScoreboardMenu = fsm as ScoreboardMenu;
        }
    }

    /// <summary>
    /// Makes the scoreboard activeMenu directly; the previous menu is neither hidden nor stripped
    /// of control. HideScoreboard only deactivates it and leaves activeMenu pointing at it.
    /// </summary>
    public void ShowScoreboard()
    {
        CheckAndCreateScoreboard();

        activeScoreboardMenu.gameObject.SetActive(true);

        activeMenu = activeScoreboardMenu;
        activeMenu.transform.localPosition = Vector3.zero;
        activeMenu.hasControl = true;

        HighlightAnyButton(activeMenu);
    }

    public void HideScoreboard()
    {
        if (activeScoreboardMenu != null)
        {
            activeScoreboardMenu.gameObject.SetActive(false);
        }
    }

    public ScoreboardMenu GetScoreboard()
    {
        CheckAndCreateScoreboard();

        return activeScoreboardMenu;
    }

    public bool ScoreboardActive()
    {
        if (activeScoreboardMenu == null)
            return false;

        // activeInHierarchy is also false when the canvas's game object or a parent is inactive.
        return activeScoreboardMenu.gameObject.activeInHierarchy;
    }

    public void AbsolutelyClearScoreboard()
    {
        if (activeScoreboardMenu != null)
        {
            // Once Destroy takes effect at the end of the frame, Unity's null check on the field
            // turns true, and CheckAndCreateScoreboard builds a new one.
            Destroy(activeScoreboardMenu.gameObject);
        }
    }
    #endregion

    #region In Game UI

    // Dude, the naming, we got In Game UI menu, and in game UIBase, this has to stop
    public InGameUIBase GetInGameUIBase()
    {
        return activeInGameUIBase;
    }

    /// <summary>
    /// A coroutine, so it must be run with StartCoroutine. The old base is destroyed and the prefab
    /// is loaded asynchronously. As first sibling it sits before the background, which then draws
    /// over it. Yielding on Initialize means a caller that yields on this gets a ready UI.
    /// </summary>
    public IEnumerator CreateInGameUI(LevelDefinition levelDefinition)
    {
        if (activeInGameUIBase != null)
        {
            Destroy(activeInGameUIBase.gameObject);
        }
        ResourceRequest request = Resources.LoadAsync("Menus/InGameUIBase");
        yield return request;
        GameObject inGameUIGO = Instantiate(request.asset as GameObject);

        inGameUIGO.transform.SetParent(mainCanvas.transform, false);
        inGameUIGO.transform.SetAsFirstSibling();

        activeInGameUIBase = inGameUIGO.GetComponent<InGameUIBase>();

        yield return StartCoroutine( activeInGameUIBase.Initialize(levelDefinition) );
    }

    public InGameUI GetInGameUI(int player)
    {
        // Indexes activeUIs by player, so it needs CreateInGameUI to have finished.
        return activeInGameUIBase.activeUIs[player];
    }

    /// <summary>
    /// Null entries are skipped. If there are no ready-up menus at all, the result is true.
    /// </summary>
    public bool ArePlayersReady()
    {
		foreach (InGameReadyUp readyUp in activeInGameUIBase.activeReadyMenus.Values)
		{
			// dead player, aka player not in this mode
			if (readyUp == null)
				continue;
			
			if (!readyUp.ready)
			{
				return false;
			}
		}

        return true;
    }
    #endregion
}
