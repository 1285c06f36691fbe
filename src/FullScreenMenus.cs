/// <summary>
/// Menu ids; the prefab is "Menus/" + name + "Prefab". none must stay 0, the default of
/// FullScreenMenu.implicitBackMenu.
/// </summary>
public enum FullScreenMenus
{
    none,
    mainBase,
    main,
    multiplayerSetup,
    levelSelect,
    levelDetail,
    options,
    advancedOptions,
    credits,
    pauseMenu,
    scoreboard,
    endgame,
    exitGame
}
