/// <summary>
/// Declaration order is the ready-up cycling order: no hat, the crown, then each level's hats in
/// unlock order, each plain hat followed by its golden one. Every member needs a HatModel entry.
/// </summary>
public enum HatID
{
    NullHat,
    crown,
    headband,
    headbandGolden,
    skull,
    skullGolden,
    laurel,
    laurelGolden,
    military,
    militaryGolden,
    royalHat,
    royalHatGolden,
    mask,
    maskGolden,
    rapanui,
    rapanuiGolden,
    rapanui_mask,
    rapanui_maskGolden,
    pharaoh,
    pharaohGolden,
    nefertiti,
    nefertitiGolden,
    minotaur,
    minotaurGolden,
    wings,
    wingsGolden
}
