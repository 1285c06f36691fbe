/*
 * Menu with a back target set in the inspector, which subclasses may override.
 */
using UnityEngine;

public class FullScreenMenu : Menu
{
    public FullScreenMenus implicitBackMenu;

    public virtual FullScreenMenus GetImplicitBackMenu()
    {
        return implicitBackMenu;
    }
}
