/*
 * Holds a set of characters and gives them all the same skin tone, team colour and hat,
 * remembering the setting in use. ApplyCustomizationSet applies a whole setting and stores it;
 * each Change method writes one field into that stored setting and reapplies just that field to
 * every character.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelCustomizationGroup : MonoBehaviour
{
    public Transform cameraPosition;

    public List<HumanoidPusher> characters;
    public List<DefaultPlayerCustomizationSetting> defaultSettings;
    DefaultPlayerCustomizationSetting currentSetting;

    public DefaultPlayerCustomizationSetting GetCurrentSetting()
    {
        return currentSetting;
    }

    public void ApplyCustomizationSet(DefaultPlayerCustomizationSetting set)
    {
        foreach (var item in characters) {
            item.SwapSkin(set.skinTone);
            item.SwapTeamColour(set.teamColor);
            item.SwapHat(set.hatID);
        }
        // The Change methods write into this stored setting, so one of them needs a setting
        // applied here first.
        currentSetting = set;
    }

    public void ChangeSkin(SkinTone skinTone)
    {
        currentSetting.skinTone = skinTone;
        foreach (var item in characters) {
            item.SwapSkin(skinTone);
        }

    }


    public void ChangeTeamColor(TeamColor teamColor)
    {
        currentSetting.teamColor = teamColor;
        foreach (var item in characters) {
            item.SwapTeamColour(teamColor);
        }

    }

    public void changeHatID(HatID hatID)
    {
        currentSetting.hatID = hatID;
        foreach (var item in characters) {
            item.SwapHat(hatID);
        }

    }

}
