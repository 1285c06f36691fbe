/*
 * Shows and edits the game's options, reading its starting values from OptionsModel each time the
 * screen is activated. Volume sliders write straight to OptionsModel as they move. Resolution,
 * fullscreen and quality are staged instead: each keeps a current value, a target value that the
 * forward, back and toggle handlers change, and a dirty flag marking that the two differ.
 * ApplyButtonPressed pushes only the dirty targets to OptionsModel and makes them current, and
 * UpdateApplyButton restyles the apply button after every change to the flags. Going back saves
 * through SaveModel before leaving the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : FullScreenMenu {

  #region PublicMembers
  //audio
	public Slider masterVolumeSlider;
  public Text masterVolumeSliderPairText;
  public Slider sfxVolumeSlider;
  public Text sfxVolumeSliderPairText;
  public Slider musicVolumeSlider;
  public Text musicVolumeSliderPairText;
  //resolution
  public Text resolutionButtonText;
  public ButtongroupButton resolutionButton;
  public MultiButton resolutionForwardButton;
  public MultiButton resolutionBackButton;
  //fullscreen
  public Button fullscreenButton;
  public Text fullscreenButtonText;
  public GameObject fullscreenCheckMark;
  public GameObject fullscreenCross;
  //quality
  public Text qualityButtonText;
  public ButtongroupButton qualityButton;
  public MultiButton qualityForwardButton;
  public MultiButton qualityBackButton;

  // apply
  public Button applyButton;
  public Text applyButtonText;
  public Color applyButtonHighlightGreen;
  public Color applyButtonNormalGreen;
  public Color applyButtonHighlightRed;
  public Color applyButtonNormalRed;
  #endregion

  #region PrivateMembers
  // resolution 
  private Resolution currentResolution;
  /// <summary>
  /// Current holds what OptionsModel last reported or was last given; target is what the label
  /// shows and what Apply would send.
  /// </summary>
  private Resolution targetResolution;
  /// <summary>
  /// True only while target and current differ; every handler recomputes it instead of only setting
  /// it, so stepping back to the current value clears it.
  /// </summary>
  private bool resolutionDirty = false;


  // fullscreen
  private bool currentFullscreenSetting;
  private bool targetFullscreenSetting;
  private bool fullscreenDirty = false;

  // quality
  private string currentQualityPreset;
  private string targetQualityPreset;
  private bool qualityDirty = false;
  #endregion

  #region UnityFunctions
  protected override void Start() {
    base.Start();
  }
  #endregion

  #region InterfaceImplementation
  public override void OnActivate() { // This is called when a screen is navigated to
    base.OnActivate();
    masterVolumeSlider.value = OptionsModel.instance.masterVolume;
    // Example: a volume of 0.456 becomes 45.6 and shows as " 46". The format rounds to a whole
    // number and pads to width 3, so 0 shows as "  0".
    masterVolumeSliderPairText.text = string.Format("{0,3:##0}", OptionsModel.instance.masterVolume*100f);
    sfxVolumeSlider.value = OptionsModel.instance.soundFXVolume;
    sfxVolumeSliderPairText.text = string.Format("{0,3:##0}", OptionsModel.instance.soundFXVolume*100f);
    musicVolumeSlider.value = OptionsModel.instance.musicVolume;
    musicVolumeSliderPairText.text = string.Format("{0,3:##0}", OptionsModel.instance.musicVolume*100f);
    // Resolution

    currentResolution = OptionsModel.instance.resolutionMode;
    targetResolution = currentResolution;
    resolutionButtonText.text = targetResolution.width+" x "+targetResolution.height;
    
    currentFullscreenSetting = OptionsModel.instance.fullScreenMode;
    targetFullscreenSetting = currentFullscreenSetting;

    if (targetFullscreenSetting) {
      fullscreenCheckMark.SetActive(true);
      fullscreenCross.SetActive(false);
    }
    else {
      fullscreenCheckMark.SetActive(false);
      fullscreenCross.SetActive(true);
    }

    // When OptionsModel flags custom quality, the literal "Custom" is used as the current preset
    // name and is the starting point passed to the next and previous preset lookups.
    currentQualityPreset = OptionsModel.instance.customQuality ? "Custom" : OptionsModel.instance.currentQuality;
    targetQualityPreset = currentQualityPreset;
    qualityButtonText.text = targetQualityPreset;
    // Changes left without Apply are dropped with their targets above.
    resolutionDirty = fullscreenDirty = qualityDirty = false;
    UpdateApplyButton();
  }

  /// <summary>
  /// Saves through SaveModel, then lets the base handler leave the screen; resolution, fullscreen
  /// and quality targets not yet applied are not sent to OptionsModel here.
  /// </summary>
  public override void BackButtonPressed() {
    Debug.Log("save and go back!");
    SaveModel.instance.SaveSystem();
    base.BackButtonPressed();
  }

  #endregion

  #region Audio
  /// <summary>
  /// Applied at once, with no dirty flag. The label is rebuilt from the model's stored value rather
  /// than from the argument, so it shows whatever SetMasterVolume kept.
  /// </summary>
  public void MasterVolumeChanged(float volume) {
    OptionsModel.instance.SetMasterVolume(volume);
    masterVolumeSliderPairText.text = string.Format("{0,3:##0}", OptionsModel.instance.masterVolume*100f);
  }
  public void SFXVolumeChanged(float volume) {
    OptionsModel.instance.SetSFXVolume(volume);
    sfxVolumeSliderPairText.text = string.Format("{0,3:##0}", OptionsModel.instance.soundFXVolume*100f);
  }
  public void MusicVolumeChanged(float volume) {
    OptionsModel.instance.SetMusicVolume(volume);
    musicVolumeSliderPairText.text = string.Format("{0,3:##0}", OptionsModel.instance.musicVolume*100f);
  }
  #endregion 

  #region ResolutionMethods
  public void ResolutionForward() {
    targetResolution = OptionsModel.instance.GetNextResolution(targetResolution);
    // Only width and height are compared. Example: with current 1920 x 1080, stepping to 2560 x
    // 1440 sets dirty; stepping back to 1920 x 1080 clears it again.
    if (targetResolution.width != currentResolution.width || targetResolution.height != currentResolution.height) {
      resolutionDirty = true;
      UpdateApplyButton();
    }
    else {
      resolutionDirty = false;
      UpdateApplyButton();
    }
    resolutionButtonText.text = targetResolution.width+" x "+targetResolution.height;
  }
  public void ResolutionBack() {
    targetResolution = OptionsModel.instance.GetPreviousResolution(targetResolution);
    if (targetResolution.width != currentResolution.width || targetResolution.height != currentResolution.height) {
      resolutionDirty = true;
      UpdateApplyButton();
    }
    else {
      resolutionDirty = false;
      UpdateApplyButton();
    }
    resolutionButtonText.text = targetResolution.width+" x "+targetResolution.height;
  }
  public void FullscreenButtonPressed() {
    targetFullscreenSetting = !targetFullscreenSetting;
    if (targetFullscreenSetting) {
      fullscreenCheckMark.SetActive(true);
      fullscreenCross.SetActive(false);
    }
    else {
      fullscreenCheckMark.SetActive(false);
      fullscreenCross.SetActive(true);
    }
    // Dirty after an odd number of toggles, clean after an even number.
    fullscreenDirty = !(currentFullscreenSetting == targetFullscreenSetting);
    UpdateApplyButton();
  }
  #endregion

  #region QualityMethods
  public void QualityForward() {
    targetQualityPreset = OptionsModel.instance.GetNextQualityPreset(targetQualityPreset);
    // A plain string comparison of preset names, so returning to the starting name, including
    // "Custom", clears the flag.
    if (targetQualityPreset != currentQualityPreset) {
      qualityDirty = true;
      UpdateApplyButton();
    }
    else {
      qualityDirty = false;
      UpdateApplyButton();
    }
    qualityButtonText.text = targetQualityPreset;
  }
  public void QualityBack() {
    targetQualityPreset = OptionsModel.instance.GetPreviousQualityPreset(targetQualityPreset);
    if (targetQualityPreset != currentQualityPreset) {
      qualityDirty = true;
      UpdateApplyButton();
    }
    else {
      qualityDirty = false;
      UpdateApplyButton();
    }
    qualityButtonText.text = targetQualityPreset;
  }
  #endregion

  #region ApplyButton
  /// <summary>
  /// Each setting is pushed only if dirty, in the order fullscreen, resolution, quality. After each
  /// push, current takes the target's value, so later handlers compare against what was just
  /// applied.
  /// </summary>
  public void ApplyButtonPressed() {
    Debug.Log("Apply");

    // fullscreen
    if (fullscreenDirty) {
      OptionsModel.instance.SetFullscreen(targetFullscreenSetting);
      currentFullscreenSetting = targetFullscreenSetting;
      fullscreenDirty = false;
    }
    if (resolutionDirty) {
      OptionsModel.instance.SetResolution(targetResolution);
      currentResolution = targetResolution;
      resolutionDirty = false;
    }
    if (qualityDirty) {
      OptionsModel.instance.SetQualityPreset(targetQualityPreset);
      currentQualityPreset = targetQualityPreset;
      qualityDirty = false;
    }
    UpdateApplyButton();
  }
  /// <summary>
  /// Any one dirty flag gives a red "Apply Settings" button; with none dirty it turns green.
  /// ColorBlock is a struct, so it is copied out, edited, and assigned back for the change to take
  /// effect.
  /// </summary>
  private void UpdateApplyButton() {
    if (resolutionDirty || fullscreenDirty || qualityDirty) {
      applyButtonText.text = "Apply Settings";
      ColorBlock colors = applyButton.colors;
      colors.normalColor = applyButtonNormalRed;
      colors.highlightedColor = applyButtonHighlightRed;
      applyButton.colors = colors;
    }
    else {
      applyButtonText.text = "Current Settings Applied";
      ColorBlock colors = applyButton.colors;
      colors.normalColor = applyButtonNormalGreen;
      colors.highlightedColor = applyButtonHighlightGreen;
      applyButton.colors = colors;
    }
  }
  #endregion

}
