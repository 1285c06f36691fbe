/*
 * Lets the player pick graphics settings without applying them until the Apply button is pressed.
 * Antialiasing, vsync, shadow projection, shadow resolution and FOV each keep a current value
 * (what OptionsModel holds) and a target value (what is shown), plus a dirty flag set while the
 * two differ. Every change recomputes the Apply button's label and red or green colours from those
 * flags. Terrain detail and anisotropic filtering are not tracked this way: their buttons toggle
 * the setting in OptionsModel at once. Start must run before the arrow handlers, since it fills
 * the current and target values from OptionsModel.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdvancedOptionMenu : FullScreenMenu
{
    public Text antialiasingButtonText;
    public ButtongroupButton antialiasingButton;
    public MultiButton antialiasingForwardButton;
    public MultiButton antialiasingBackButton;
    /// <summary>
    /// currentantialiasing is the applied sample count and targetantialiasing is the pending one;
    /// antialiasingDirty is true only while they differ, and the same pattern holds for the other
    /// four tracked settings.
    /// </summary>
    private int currentantialiasing;
    private int targetantialiasing;
    private bool antialiasingDirty = false;

    public Text shadowProjectionButtonText;
    public ButtongroupButton shadowProjectionButton;
    public MultiButton shadowProjectionForwardButton;
    public MultiButton shadowProjectionBackButton;
    private ShadowProjection currentshadowProjection;
    private ShadowProjection targetshadowProjection;
    private bool shadowProjectionDirty = false;

    public Text shadowResolutionButtonText;
    public ButtongroupButton shadowResolutionButton;
    public MultiButton shadowResolutionForwardButton;
    public MultiButton shadowResolutionBackButton;
    private ShadowResolution currentshadowResolution;
    private ShadowResolution targetshadowResolution;
    private bool shadowResolutionDirty = false;

    public Text vsyncButtonText;
    public ButtongroupButton vsyncButton;
    public MultiButton vsyncForwardButton;
    public MultiButton vsyncBackButton;
    private int currentvsync;
    private int targetvsync;
    private bool vsyncDirty = false;

    private bool fovDirty = false;
    public Slider fovSlider;
    public Text fovSliderPairText;
    private float targetFOV;
    private float currentFOV;

    /// <summary>
    /// These two toggles have no dirty flag and never change the Apply button; their state is read
    /// straight back from OptionsModel.
    /// </summary>
    public Button terrainDetailButton;
    public Text terrainDetailButtonText;
    public GameObject terrainDetailCheckMark;
    public GameObject terrainDetailCross;

    public Button anistropicFilteringButton;
    public Text anistropicFilteringButtonText;
    public GameObject anistropicFilteringCheckMark;
    public GameObject anistropicFilteringCross;

    public Button applyButton;
    public Text applyButtonText;

    public Color applyButtonHighlightGreen;
    public Color applyButtonNormalGreen;

    public Color applyButtonHighlightRed;
    public Color applyButtonNormalRed;

    /// <summary>
    /// Copies each setting from OptionsModel into both current and target, so every dirty flag
    /// starts false and the Apply button starts green.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        currentFOV = OptionsModel.instance.fovSetting;
        targetFOV = currentFOV;
        fovSlider.value = targetFOV;
        // The "##" format rounds to a whole number, e.g. 60.4 shows as "60".
        fovSliderPairText.text = targetFOV.ToString("##");

        if (OptionsModel.instance.drawTerrainDetails)
        {
            terrainDetailCheckMark.SetActive(true);
            terrainDetailCross.SetActive(false);
        }
        else
        {
            terrainDetailCheckMark.SetActive(false);
            terrainDetailCross.SetActive(true);
        }

        // Both Enable and ForceEnable count as on; any other mode shows the cross.
        if (OptionsModel.instance.anisotropicFilteringMode == AnisotropicFiltering.ForceEnable || OptionsModel.instance.anisotropicFilteringMode == AnisotropicFiltering.Enable)
        {
            anistropicFilteringCheckMark.SetActive(true);
            anistropicFilteringCross.SetActive(false);
        }
        else
        {
            anistropicFilteringCheckMark.SetActive(false);
            anistropicFilteringCross.SetActive(true);
        }

        currentantialiasing = OptionsModel.instance.antiAliasingMode;
        targetantialiasing = currentantialiasing;
        antialiasingButtonText.text = targetantialiasing + " Samples";

        currentvsync = OptionsModel.instance.vsyncCountSetting;
        targetvsync = currentvsync;
        UpdateVsyncButtonText(targetvsync);

        currentshadowProjection = OptionsModel.instance.shadowProjectionMode;
        targetshadowProjection = currentshadowProjection;
        shadowProjectionButtonText.text = targetshadowProjection == ShadowProjection.CloseFit ? "Close Fit" : "Stable Fit";

        currentshadowResolution = OptionsModel.instance.shadowResolutionMode;
        targetshadowResolution = currentshadowResolution;
        shadowResolutionButtonText.text = targetshadowResolution.ToString();

        UpdateApplyButton();
    }

    public void antialiasingForward()
    {
        // OptionsModel decides which value comes next. The dirty flag is set from the new target,
        // so stepping forward and then back to the applied value clears it again.
        targetantialiasing = OptionsModel.instance.GetNextAntialiasing(targetantialiasing);
        if (targetantialiasing != currentantialiasing)
        {
            antialiasingDirty = true;
            UpdateApplyButton();
        }
        else
        {
            antialiasingDirty = false;
            UpdateApplyButton();
        }
        antialiasingButtonText.text = targetantialiasing + " Samples";
    }

    public void antialiasingBack()
    {
        targetantialiasing = OptionsModel.instance.GetPreviousAntialiasing(targetantialiasing);
        if (targetantialiasing != currentantialiasing)
        {
            antialiasingDirty = true;
            UpdateApplyButton();
        }
        else
        {
            antialiasingDirty = false;
            UpdateApplyButton();
        }
        antialiasingButtonText.text = targetantialiasing + " Samples";
    }

    public void shadowProjectionForward()
    {
        targetshadowProjection = OptionsModel.instance.GetNextShadowProjection(targetshadowProjection);
        if (targetshadowProjection != currentshadowProjection)
        {
            shadowProjectionDirty = true;
            UpdateApplyButton();
        }
        else
        {
            shadowProjectionDirty = false;
            UpdateApplyButton();
        }
        // Any projection other than CloseFit is labelled "Stable Fit".
        shadowProjectionButtonText.text = targetshadowProjection == ShadowProjection.CloseFit ? "Close Fit" : "Stable Fit";
    }

    public void shadowProjectionBack()
    {
        targetshadowProjection = OptionsModel.instance.GetPreviousShadowProjection(targetshadowProjection);
        if (targetshadowProjection != currentshadowProjection)
        {
            shadowProjectionDirty = true;
            UpdateApplyButton();
        }
        else
        {
            shadowProjectionDirty = false;
            UpdateApplyButton();
        }
        shadowProjectionButtonText.text = targetshadowProjection == ShadowProjection.CloseFit ? "Close Fit" : "Stable Fit";
    }

    public void shadowResolutionForward()
    {
        targetshadowResolution = OptionsModel.instance.GetNextShadowResolution(targetshadowResolution);
        if (targetshadowResolution != currentshadowResolution)
        {
            shadowResolutionDirty = true;
            UpdateApplyButton();
        }
        else
        {
            shadowResolutionDirty = false;
            UpdateApplyButton();
        }
        // The label is the enum member's name.
        shadowResolutionButtonText.text = targetshadowResolution.ToString();
    }

    public void shadowResolutionBack()
    {
        targetshadowResolution = OptionsModel.instance.GetPreviousShadowResolution(targetshadowResolution);
        if (targetshadowResolution != currentshadowResolution)
        {
            shadowResolutionDirty = true;
            UpdateApplyButton();
        }
        else
        {
            shadowResolutionDirty = false;
            UpdateApplyButton();
        }
        shadowResolutionButtonText.text = targetshadowResolution.ToString();
    }

    public void vsyncForward()
    {
        targetvsync = OptionsModel.instance.GetNextVsync(targetvsync);
        if (targetvsync != currentvsync)
        {
            vsyncDirty = true;
            UpdateApplyButton();
        }
        else
        {
            vsyncDirty = false;
            UpdateApplyButton();
        }
        UpdateVsyncButtonText(targetvsync);
    }

    public void vsyncBack()
    {
        targetvsync = OptionsModel.instance.GetPreviousVsync(targetvsync);
        if (targetvsync != currentvsync)
        {
            vsyncDirty = true;
            UpdateApplyButton();
        }
        else
        {
            vsyncDirty = false;
            UpdateApplyButton();
        }
        UpdateVsyncButtonText(targetvsync);
    }

    /// <summary>
    /// 1 shows "Single Buffer" and 2 shows "Double Buffer". Every other count, such as 0, shows
    /// "Off".
    /// </summary>
    void UpdateVsyncButtonText(int vsync)
    {
        if (vsync == 1)
        {
            vsyncButtonText.text = "Single Buffer";
        }
        else if (vsync == 2)
        {
            vsyncButtonText.text = "Double Buffer";
        }
        else
        {
            vsyncButtonText.text = "Off";
        }
    }

    /// <summary>
    /// Called with the slider value. The comparison is exact, so the flag clears only when the
    /// slider returns to exactly the applied FOV.
    /// </summary>
    public void FOVChanged(float fov)
    {
        targetFOV = fov;

        if (targetFOV == currentFOV)
        {
            fovDirty = false;
        }
        else
        {
            fovDirty = true;
        }

        fovSliderPairText.text = targetFOV.ToString("##");
        UpdateApplyButton();
    }

    public void TerrainDetailButtonPressed()
    {
        // ToggleTerrainDetail flips the setting and returns its new state, which then chooses
        // between the check mark and the cross.
        bool isTerrainDetail = OptionsModel.instance.ToggleTerrainDetail();
        if (isTerrainDetail)
        {
            terrainDetailCheckMark.SetActive(true);
            terrainDetailCross.SetActive(false);
        }
        else
        {
            terrainDetailCheckMark.SetActive(false);
            terrainDetailCross.SetActive(true);
        }
    }

    public void AnisotropicFilteringButtonPressed()
    {
        bool isAnisotropicFiltering = OptionsModel.instance.ToggleAnistropicFiltering();
        if (isAnisotropicFiltering)
        {
            anistropicFilteringCheckMark.SetActive(true);
            anistropicFilteringCross.SetActive(false);
        }
        else
        {
            anistropicFilteringCheckMark.SetActive(false);
            anistropicFilteringCross.SetActive(true);
        }
    }

    /// <summary>
    /// Red with "Apply Settings" while any of the five tracked settings has a pending change.
    /// Otherwise it is green with "Current Settings Applied". The ColorBlock is a struct, so it is
    /// edited as a copy and then assigned back to the button.
    /// </summary>
    void UpdateApplyButton()
    {
        if (fovDirty || antialiasingDirty || vsyncDirty || shadowProjectionDirty || shadowResolutionDirty)
        {
            applyButtonText.text = "Apply Settings";

            ColorBlock tempColors = applyButton.colors;
            tempColors.normalColor = applyButtonNormalRed;
            tempColors.highlightedColor = applyButtonHighlightRed;
            applyButton.colors = tempColors;
        }
        else
        {
            applyButtonText.text = "Current Settings Applied";

            ColorBlock tempColors = applyButton.colors;
            tempColors.normalColor = applyButtonNormalGreen;
            tempColors.highlightedColor = applyButtonHighlightGreen;
            applyButton.colors = tempColors;
        }
    }

    /// <summary>
    /// Pushes only the dirty settings to OptionsModel, clears their flags and saves the system
    /// settings. A press with nothing dirty still saves and leaves the button green.
    /// </summary>
    public void ApplyButtonPressed()
    {
        Debug.Log("Apply");
        if (fovDirty)
        {
            OptionsModel.instance.UpdateFOV(targetFOV);
            // FOV is read back from OptionsModel instead of taken from the target, so current
            // holds whatever value the model ended up storing.
            currentFOV = OptionsModel.instance.fovSetting;
            fovDirty = false;
        }

        if (antialiasingDirty)
        {
            OptionsModel.instance.SetAntialiasing(targetantialiasing);
            // Antialiasing is read back too, and the target and label are reset to that value, so
            // the display matches what the model actually stored.
            currentantialiasing = OptionsModel.instance.antiAliasingMode;
            targetantialiasing = currentantialiasing;
            antialiasingButtonText.text = targetantialiasing + " Samples";
            antialiasingDirty = false;
        }

        if (vsyncDirty)
        {
            OptionsModel.instance.SetVsync(targetvsync);
            // Vsync and the shadow settings take the target directly as the new current value,
            // without reading it back from the model.
            currentvsync = targetvsync;
            vsyncDirty = false;
        }

        if (shadowProjectionDirty)
        {
            OptionsModel.instance.SetShadowProjection(targetshadowProjection);
            currentshadowProjection = targetshadowProjection;
            shadowProjectionDirty = false;
        }

        if (shadowResolutionDirty)
        {
            OptionsModel.instance.SetShadowResolution(targetshadowResolution);
            currentshadowResolution = targetshadowResolution;
            shadowResolutionDirty = false;
        }

        // The save runs after all setters so it captures every applied change in one call.
        SaveModel.instance.SaveSystem();

        // All flags are false here, so this turns the button green.
        UpdateApplyButton();
    }
}
