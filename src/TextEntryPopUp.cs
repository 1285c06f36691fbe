/*
 * Collects a name of up to twelve letters for one controller and, on submit, registers a player
 * under it. Initialize resets the entry and records the owning controller. Update turns key
 * presses into EnterLetter and BackSpace calls, and Submit hides the pop-up only once a non-empty,
 * unused name is given. Backing out cancels the owner's found controller, and hiding hands
 * exclusive control back to any controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextEntryPopUp : PopUpMenu {

  #region members
  private const int MAX_CHARS = 12;
  public Text titleText;
  public Text enteredStringDisplay;
  /// <summary>
  /// Null until Initialize runs, so Initialize must be called before any letter, BackSpace or
  /// Submit call reads its length.
  /// </summary>
  private string enteredString;
  private ControllerID ownerPlayer = ControllerID.Any;
  #endregion

  public void Initialize(ControllerID ownerPlayer) {
    enteredString = string.Empty;
    UpdateDisplayEntry();
    this.ownerPlayer = ownerPlayer;
  }

  public override void OnHide() {
    Singleton<MenuSystem>.instance.SetExclusiveControl(ControllerID.Any);
    base.OnHide();
  }

  private void UpdateDisplayEntry() {
    enteredStringDisplay.text = enteredString;
  }

  public override void BackButtonPressed() {
    Singleton<ControllerInputManager>.instance.CancelFoundController(ownerPlayer);
    base.BackButtonPressed();
  }
  public void EnterLetter(string letter) {
    // Letters past MAX_CHARS are ignored: the 12th is appended, and a 13th leaves the entry
    // unchanged.
    if (enteredString.Length < MAX_CHARS) {
      enteredString += letter;
      UpdateDisplayEntry();
    }
  }

  /// <summary>
  /// The else-if chain handles at most one key per frame, taking the first match in order A to Z,
  /// then Delete, then Backspace; every letter is added in upper case.
  /// </summary>
  protected override void Update() {
    base.Update();
    // check inputs

    if (Input.GetKeyDown(KeyCode.A)) {
      EnterLetter("A");
    }
    else if (Input.GetKeyDown(KeyCode.B)) {
      EnterLetter("B");
    }
    else if (Input.GetKeyDown(KeyCode.C)) {
      EnterLetter("C");
    }
    else if (Input.GetKeyDown(KeyCode.D)) {
      EnterLetter("D");
    }
    else if (Input.GetKeyDown(KeyCode.E)) {
      EnterLetter("E");
    }
    else if (Input.GetKeyDown(KeyCode.F)) {
      EnterLetter("F");
    }
    else if (Input.GetKeyDown(KeyCode.G)) {
      EnterLetter("G");
    }
    else if (Input.GetKeyDown(KeyCode.H)) {
      EnterLetter("H");
    }
    else if (Input.GetKeyDown(KeyCode.I)) {
      EnterLetter("I");
    }
    else if (Input.GetKeyDown(KeyCode.J)) {
      EnterLetter("J");
    }
    else if (Input.GetKeyDown(KeyCode.K)) {
      EnterLetter("K");
    }
    else if (Input.GetKeyDown(KeyCode.L)) {
      EnterLetter("L");
    }
    else if (Input.GetKeyDown(KeyCode.M)) {
      EnterLetter("M");
    }
    else if (Input.GetKeyDown(KeyCode.N)) {
      EnterLetter("N");
    }
    else if (Input.GetKeyDown(KeyCode.O)) {
      EnterLetter("O");
    }
    else if (Input.GetKeyDown(KeyCode.P)) {
      EnterLetter("P");
    }
    else if (Input.GetKeyDown(KeyCode.Q)) {
      EnterLetter("Q");
    }
    else if (Input.GetKeyDown(KeyCode.R)) {
      EnterLetter("R");
    }
    else if (Input.GetKeyDown(KeyCode.S)) {
      EnterLetter("S");
    }
    else if (Input.GetKeyDown(KeyCode.T)) {
      EnterLetter("T");
    }
    else if (Input.GetKeyDown(KeyCode.U)) {
      EnterLetter("U");
    }
    else if (Input.GetKeyDown(KeyCode.V)) {
      EnterLetter("V");
    }
    else if (Input.GetKeyDown(KeyCode.W)) {
      EnterLetter("W");
    }
    else if (Input.GetKeyDown(KeyCode.X)) {
      EnterLetter("X");
    }
    else if (Input.GetKeyDown(KeyCode.Y)) {
      EnterLetter("Y");
    }
    else if (Input.GetKeyDown(KeyCode.Z)) {
      EnterLetter("Z");
    }
    else if (Input.GetKeyDown(KeyCode.Delete)) {
      BackSpace();
    }
    else if (Input.GetKeyDown(KeyCode.Backspace)) {
      BackSpace();
    }
  }
  public void BackSpace() {
    if (enteredString.Length > 0) {
      // Removes the last character; on an empty entry nothing happens.
      enteredString = enteredString.Substring(0, enteredString.Length-1);
      UpdateDisplayEntry();
    }
  }
  public void Submit() {
    // An empty or already-taken name leaves the pop-up open with nothing done.
    if (enteredString.Length > 0 && !Singleton<MultiplayerController>.instance.DoesPlayerNameExist(enteredString)) {
      // With no specific owner, the pop-up closes without adding a player.
      if (ownerPlayer != ControllerID.Any) {
        Singleton<MultiplayerController>.instance.AddPlayer(enteredString, ownerPlayer);
      }
      HideMenu();
    }
  }
}
