/*
 * Builds and drives a horizontally scrolling carousel of level cards, plus a name-change control
 * shown only when one player is registered. Two frames after Start, InitializeOnStart creates one
 * card per ordered level, parks each card offscreen to the right and chains the cards' left/right
 * navigation. It also subscribes to the input module's selection-changed delegate. Selecting a
 * card, ScrollLeft or ScrollRight runs ScrollListTo, which updates listPosition, points the bottom
 * buttons' up-navigation at the centred card and tweens nearby cards between five slots with
 * MoveLevelMenuItem. A card's button calls SelectLevel, which opens the level detail menu only for
 * known, unlocked levels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LevelSelectMenu : FullScreenMenu {
	/// <summary>
	/// Instantiated once per level, and each instance must carry a LevelSelectScrollItem component.
	/// </summary>
	public GameObject scrollListContentPrefab;
	public GameObject scrollListContentEmptyPrefab;
	public RectTransform scrollContentParent;
	
	/// <summary>
	/// These anchors mark the three visible slots, and their local positions are copied straight
	/// onto card local positions.
	/// </summary>
	public RectTransform leftItemPosition;
	public RectTransform centerItemPosition;
	public RectTransform rightItemPosition;
	
	/// <summary>
	/// Holds one card per level, in GetOrderedLevelList order, so an index here is also a level's
	/// carousel position.
	/// </summary>
	public List<LevelSelectScrollItem> scrollListItems;
	/// <summary>
	/// Computed in InitializeOnStart as points beyond each side slot, where cards wait out of view.
	/// </summary>
	Vector3 offscreenLeftItemPosition;
	Vector3 offscreenRightItemPosition;
	
	/// <summary>
	/// Index of the centred card, starting at 0 and changed only in ScrollListTo, which keeps it
	/// within 0..Count-1.
	/// </summary>
	int listPosition;
	
	/// <summary>
	/// The centre card is full size, side cards use medScale and offscreen cards smallScale.
	/// </summary>
	Vector3 bigScale = Vector3.one;
	Vector3 medScale = 0.9f * Vector3.one;
	Vector3 smallScale = 0.8f * Vector3.one;
	
	public GameObject nameChangeGroup;
	public Button nameChangeButton;
	public Text nameText;
	
	/// <summary>
	/// With more than one registered player, going back returns to multiplayer setup instead of the
	/// base default.
	/// </summary>
	public override FullScreenMenus GetImplicitBackMenu() {
		if (Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount() > 1 ) {
			return FullScreenMenus.multiplayerSetup;
		}
		else {
			return base.GetImplicitBackMenu();
		}
	}
	
	public override void OnActivate() {
		base.OnActivate();
		
		//Set the navigation for multiplayer
		Navigation currentNav = menuButtons[0].navigation;
		// In multiplayer the name group is hidden, so right from the first two menu buttons leads
		// nowhere; otherwise it leads to the name button. menuButtons needs at least two entries.
		currentNav.selectOnRight = (Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount() > 1 ? null : nameChangeButton);
		menuButtons[0].navigation = currentNav;
		
		currentNav = menuButtons[1].navigation;
		currentNav.selectOnRight = (Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount() > 1 ? null : nameChangeButton);
		menuButtons[1].navigation = currentNav;
		
		// The name group is shown only for a single player, with the current stored name.
		if (Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount() > 1) {
			nameChangeGroup.SetActive(false);
		}
		else {
			nameChangeGroup.SetActive(true);
			nameText.text = Singleton<MultiplayerController>.instance.singlePlayerName;
		}
	}
	
	protected override void Start() {
		base.Start();
		
		StartCoroutine(InitializeOnStart());
	}
	
	public void ScrollLeft() {
		// ScrollListTo ignores out-of-range targets, so scrolling past either end does nothing.
		StartCoroutine(ScrollListTo(listPosition-1));
	}
	
	public void ScrollRight() {
		StartCoroutine(ScrollListTo(listPosition+1));
	}
	
	public override Selectable GetSelectedButton() {
		// Returns the centred card's button when listPosition is above 0 and valid, otherwise card
		// 0's button. Only with no cards at all does it fall back to the base choice of the first
		// interactable menu button.
		if (listPosition > 0 && scrollListItems.Count > listPosition && scrollListItems[listPosition] != null) {
			return scrollListItems[listPosition].selectButton;
		}
		else if (scrollListItems.Count > 0 && scrollListItems[0] != null) {
			return scrollListItems[0].selectButton;
		}
		else {
			return base.GetSelectedButton();
		}
	}
	
	IEnumerator InitializeOnStart() {
		// Defers the build by two frames, so until then the list holds no new cards.
		yield return null;
		yield return null;
		
		scrollListItems = new List<LevelSelectScrollItem>();
		
		// Each offscreen point extends a side slot's offset from centre by another 1.5 times: with
		// centre x=0 and left x=-300, offscreen left is -300 + 1.5*(-300) = -750.
		offscreenLeftItemPosition = leftItemPosition.transform.localPosition + 1.5f * (leftItemPosition.transform.localPosition - centerItemPosition.transform.localPosition);
		offscreenRightItemPosition = rightItemPosition.transform.localPosition + 1.5f * (rightItemPosition.transform.localPosition - centerItemPosition.transform.localPosition);
		
		//Start by initializing all of the level list elements
		List<LevelNames> orderedLevelList = Singleton<LevelModel>.instance.GetOrderedLevelList();
		for (int i=0; i<orderedLevelList.Count; i++) {
			GameObject newListContent = Instantiate(scrollListContentPrefab);
			newListContent.transform.SetParent(scrollContentParent, false);
			newListContent.transform.SetAsLastSibling();
			// Every card starts offscreen right and stays there until a scroll brings it in.
			newListContent.transform.localPosition = offscreenRightItemPosition;
			
			LevelSelectScrollItem newItem = newListContent.GetComponent<LevelSelectScrollItem>();
			scrollListItems.Add(newItem);
			
			// Navigation is a struct, so it is copied, edited and assigned back; down from any
			// card goes to the first menu button.
			Navigation newItemNavigation = newItem.selectButton.navigation;
			newItemNavigation.selectOnDown = menuButtons[0];
			
			// Links each card to the previous one in both directions, giving a chain with no
			// wrap-around at the ends.
			if (i>0) {
				newItemNavigation.selectOnLeft = scrollListItems[i-1].selectButton;
				Navigation oldItemNavigation = scrollListItems[i-1].selectButton.navigation;
				oldItemNavigation.selectOnRight = newItem.selectButton;
				scrollListItems[i-1].selectButton.navigation = oldItemNavigation;
			}
			newItem.selectButton.navigation = newItemNavigation;
			
			// Fills the card's visuals and stores this menu for later SelectLevel calls.
			newItem.Initialize(orderedLevelList[i], this);
		}
		
		//make sure menu buttons are also connected
		Navigation defaultNavigation = menuButtons[0].navigation;
		// Up from both bottom buttons starts at card 0, matching the initial listPosition of 0.
		defaultNavigation.selectOnUp= scrollListItems[0].selectButton;
		menuButtons[0].navigation = defaultNavigation;
		defaultNavigation = menuButtons[1].navigation;
		defaultNavigation.selectOnUp= scrollListItems[0].selectButton;
		menuButtons[1].navigation = defaultNavigation;
		
		//Then set up delegate
		Singleton<MenuSystem>.instance.menuSystemInputModule.SelectedGameObjectChangedDelegate += 
			NewGameObjectSelectedHandler;
		
		//Then adjust the first two elements to be visible
		scrollListItems[0].transform.localPosition = centerItemPosition.localPosition;
		// After the selection handler is subscribed, card 0 is placed at centre at full scale and
		// card 1 on the right at medium scale. Indexing card 1 here means the level list must hold
		// at least two levels.
		scrollListItems[1].transform.localPosition = rightItemPosition.localPosition;
		scrollListItems[1].transform.localScale = medScale;
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
		
		// Both are null-checked before unsubscribing, so teardown doesn't throw if they are
		// already gone.
		if (Singleton<MenuSystem>.instance != null && Singleton<MenuSystem>.instance.menuSystemInputModule != null) {
			Singleton<MenuSystem>.instance.menuSystemInputModule.SelectedGameObjectChangedDelegate -= 
				NewGameObjectSelectedHandler;
		}
	}
	
	void NewGameObjectSelectedHandler(GameObject newSelectedGO) {
		// Selection changes are ignored while this menu doesn't have control.
		if (hasControl == false) {
			return;
		}
		
		// A card's select button is a child of the card, so its parent holds the
		// LevelSelectScrollItem; selecting anything else finds none and scrolls nothing.
		LevelSelectScrollItem item = newSelectedGO.transform.parent.GetComponent<LevelSelectScrollItem>();
		if (item != null && scrollListItems.Contains(item)) {
			StartCoroutine(ScrollListTo(scrollListItems.IndexOf(item)));
		}
	}
	
	/// <summary>
	/// Targets that are out of range or equal to listPosition do nothing. Each branch animates as
	/// if the move were exactly one slot.
	/// </summary>
	IEnumerator ScrollListTo(int newListPosition) {
		if (newListPosition < scrollListItems.Count && newListPosition >= 0) {
			
			// Moving right: the old left card goes offscreen, the old centre moves to the left
			// slot, the new right card enters from offscreen, and the new centre slides in from
			// the right.
			if (newListPosition > listPosition) {
				//move to right
				listPosition = newListPosition;
				
				//reset up directions
				Navigation defaultNavigation = menuButtons[0].navigation;
				defaultNavigation.selectOnUp= scrollListItems[listPosition].selectButton;
				menuButtons[0].navigation = defaultNavigation;
				defaultNavigation = menuButtons[1].navigation;
				defaultNavigation.selectOnUp= scrollListItems[listPosition].selectButton;
				menuButtons[1].navigation = defaultNavigation;
				
				if (listPosition-2 >= 0) {
					StartCoroutine(MoveLevelMenuItem(scrollListItems[listPosition-2].gameObject, leftItemPosition.localPosition, offscreenLeftItemPosition, medScale, smallScale));
				}
				if (listPosition-1 >= 0) {
					StartCoroutine(MoveLevelMenuItem(scrollListItems[listPosition-1].gameObject, centerItemPosition.localPosition, leftItemPosition.localPosition, bigScale, medScale));
				}
				if (listPosition+1 < scrollListItems.Count) {
					StartCoroutine(MoveLevelMenuItem(scrollListItems[listPosition+1].gameObject, offscreenRightItemPosition, rightItemPosition.localPosition, smallScale, medScale));
				}
				// Only the centre tween is awaited; the others run alongside it with the same
				// duration.
				yield return StartCoroutine(MoveLevelMenuItem(scrollListItems[listPosition].gameObject, rightItemPosition.localPosition, centerItemPosition.localPosition, medScale, bigScale));
			}
			else if (newListPosition < listPosition) {
				//move to left
				listPosition = newListPosition;
				
				//reset up directions
				Navigation defaultNavigation = menuButtons[0].navigation;
				defaultNavigation.selectOnUp= scrollListItems[listPosition].selectButton;
				menuButtons[0].navigation = defaultNavigation;
				defaultNavigation = menuButtons[1].navigation;
				defaultNavigation.selectOnUp= scrollListItems[listPosition].selectButton;
				menuButtons[1].navigation = defaultNavigation;
				
				// Moving left mirrors this: the new left card enters from offscreen left and the
				// card two to the right leaves offscreen right.
				if (listPosition-1 >= 0) {
					StartCoroutine(MoveLevelMenuItem(scrollListItems[listPosition-1].gameObject, offscreenLeftItemPosition, leftItemPosition.localPosition, smallScale, medScale));
				}
				if (listPosition+1 < scrollListItems.Count) {
					StartCoroutine(MoveLevelMenuItem(scrollListItems[listPosition+1].gameObject, centerItemPosition.localPosition, rightItemPosition.localPosition, bigScale, medScale));
				}
				if (listPosition+2 < scrollListItems.Count) {
					StartCoroutine(MoveLevelMenuItem(scrollListItems[listPosition+2].gameObject, rightItemPosition.localPosition, offscreenRightItemPosition, medScale, smallScale));
				}
				yield return StartCoroutine(MoveLevelMenuItem(scrollListItems[listPosition].gameObject, leftItemPosition.localPosition, centerItemPosition.localPosition, medScale, bigScale));
			}
		}
	}
	
	protected IEnumerator MoveLevelMenuItem(GameObject item, Vector3 startPos, Vector3 endPos, Vector3 startScale, Vector3 endScale) {
		// A fixed 0.15 s tween timed by MenuSystem.uiDeltaTime rather than Time.deltaTime.
		float moveTime = 0.15f;
		float moveTimer = 0.0f;
		while (moveTimer < moveTime) {
			float percent = moveTimer/moveTime;
			item.transform.localPosition =  Vector3.Lerp(startPos, endPos, percent);
			item.transform.localScale = Vector3.Lerp(startScale, endScale, percent);
			
			yield return null;
			// The timer advances after the yield, so the first frame shows the start values.
			moveTimer += Singleton<MenuSystem>.instance.uiDeltaTime;
		}
		
		// Inside the loop percent stays below 1, so the end pose is set here explicitly.
		item.transform.localPosition = endPos;
		item.transform.localScale = endScale;
		
		yield return null;
	}
	
	public void SelectLevel(LevelSelectScrollItem item) {
		LevelNames levelName = item.myLevel;
		LevelInfo thisInfo = null;
		Singleton<LevelModel>.instance.allLevelInfo.TryGetValue(levelName, out thisInfo);
		// Levels without LevelInfo (the Coming Soon cards) and locked levels only log a message.
		if (thisInfo == null || thisInfo.LevelLocked()) {
			Debug.Log("Can't start level : " + levelName);
			return;
		}
		else {
			Debug.Log("Start level : " + levelName);
			Singleton<MenuSystem>.instance.SwitchToLevelDetail(levelName);
			return;
		}
	}
	
	public void NameChangeButtonPressed() {
		// Opens a text entry panel that accepts any controller and passes the entered text to
		// NameChangeComplete.
		Singleton<MenuSystem>.instance.CreateGenericTextEntryPanel(NameChangeComplete, ControllerID.Any);
	}
	
	public void NameChangeComplete(string newName) {
		Singleton<MultiplayerController>.instance.singlePlayerName = newName;
		nameText.text = Singleton<MultiplayerController>.instance.singlePlayerName;
		
		// Stores the new name and refreshes the label first, then saves through SaveModel.
		Singleton<SaveModel>.instance.Save(false);
	}
}
