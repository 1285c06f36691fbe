/// <summary>
/// Four pop-up kinds with no explicit numbers, so confirmation is 0 and the default.
/// </summary>
public enum PopUpMenus
{
    confirmation,
    addPlayer,
    textEntry,
    genericTextEntry
}
