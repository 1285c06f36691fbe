using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// Normal button doesnt work with multiplayers because OnDeselect doesnt consider who is deselecting

public class MultiButton : Button { 
  public bool disableAllInteraction { get; set; }
  bool showsDisabled;

  protected override void Awake() {
    base.Awake(); 
    disableAllInteraction = false;
  }

  /// <summary>
  /// The base pointer-exit only asks for Normal, which the override drops, so the highlight is
  /// cleared here explicitly.
  /// </summary>
  public override void OnPointerExit (UnityEngine.EventSystems.PointerEventData eventData) {
    base.OnPointerExit(eventData);
    Deselect();
  }

  /// <summary>
  /// In play mode a Normal request is dropped, so one player's deselect can't clear a highlight
  /// another player set, unless it ends the Disabled look of a button made interactable again. A
  /// non-interactable button is always forced to Disabled. In edit mode every state passes through.
  /// </summary>
  protected override void DoStateTransition(SelectionState state, bool instant) {
    if (Application.isPlaying) {
      // Never let Normal state override the disabled state or vice versa
      if (!interactable && state != SelectionState.Disabled) { return; }
      if (!interactable) { state = SelectionState.Disabled; }

      if (state == SelectionState.Normal && !showsDisabled) { return; }
      showsDisabled = state == SelectionState.Disabled;
      // Otherwise Allow highlights and select statesy

      base.DoStateTransition(state, instant);
    }
    else {
      base.DoStateTransition(state, instant);
    }
  }

  // Setting normal also clears the selection state flag. This way trigger things like "OnDeselect" and whatever are triggered by mouse over
  // wont trigger this. Even though this menu uses mouseOver as a means of controlling highlight via controller.
  public void Highlight() {
    if (!interactable){ return; }
    base.DoStateTransition(SelectionState.Highlighted, false);
  }

  public void Deselect() {
    if (!interactable){ return; }
    base.DoStateTransition(SelectionState.Normal, false);
  }

  /// <summary>
  /// Shows Pressed for 0.05 s, then Highlighted. It must be run with StartCoroutine, since calling
  /// an iterator alone does nothing.
  /// </summary>
  public IEnumerator PulsePressed() {
    if (!interactable){ yield break; }
    base.DoStateTransition(SelectionState.Pressed, false);
    yield return new WaitForSeconds(.05f);
    base.DoStateTransition(SelectionState.Highlighted, false);
  }
}
