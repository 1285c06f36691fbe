using System;

/// <summary>
/// A struct, so a copy can be changed (GameController crowns one) without touching the original.
/// </summary>
[Serializable]
public struct DefaultPlayerCustomizationSetting
{
    public SkinTone skinTone;
    public TeamColor teamColor;
    public HatID hatID;
}
