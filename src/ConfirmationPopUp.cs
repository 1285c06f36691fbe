using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Yes/no question. Each button runs its delegate, if any, and then hides the pop-up.
/// </summary>
public class ConfirmationPopUp : PopUpMenu
{
    public Text contentText;
    public Text yesText;
    public Text noText;

    private Action<PopUpMenu> yesDelegate;
    private Action<PopUpMenu> noDelegate;

    public void InitializePopUp(string content, string yesText, string noText, Action<PopUpMenu> yesDelegate, Action<PopUpMenu> noDelegate)
    {
        contentText.text = content;
        this.yesText.text = yesText;
        this.noText.text = noText;

        this.yesDelegate = yesDelegate;
        this.noDelegate = noDelegate;
    }

    /// <summary>
    /// Ignored while the pop-up has no control, so a second press during the hide does nothing.
    /// The delegate runs before HideMenu.
    /// </summary>
    public void YesButtonPressed()
    {
        if (!hasControl)
            return;

        if (yesDelegate != null)
            yesDelegate(this);

        HideMenu();
    }

    public void NoButtonPressed()
    {
        if (!hasControl)
            return;

        if (noDelegate != null)
            noDelegate(this);

        HideMenu();
    }
}
