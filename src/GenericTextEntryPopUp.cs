/*
 * Collects up to 12 letters, typed on the keyboard or sent through EnterLetter, and hands the
 * result to a callback. Initialize must be called first, since it clears the text and stores the
 * callback that Submit uses. Update maps the A–Z keys to uppercase letters and Delete or Backspace
 * to BackSpace, and each change refreshes the display. Submit accepts only a non-empty string,
 * invokes the callback and then hides the popup; OnHide returns input control to every controller.
 */
using UnityEngine;
using UnityEngine.UI;


public class GenericTextEntryPopUp : PopUpMenu
{
    public Text titleText;

    //entered name
    private string enteredString;
    public Text enteredStringDisplay;

    //max amount of characters
    const int MAX_CHARS = 12;

    //stuff needed for submission
    System.Action<string> callback;

    ControllerID ownerPlayer = ControllerID.Any;

    /**
     * Call this when ready for info to be entered.  
     * string will be populated in callback function
     */
    public void Initialize(ControllerID ownerPlayer, System.Action<string> callback)
    {

        // Reset on each call, so a reused popup starts empty.
        enteredString = string.Empty;
        UpdateDisplayEntry();
        
        this.ownerPlayer = ownerPlayer;
        this.callback = callback;
    }



    public override void OnHide()
    {
        // Releases exclusive input so every controller can drive menus again once the popup hides.
        MenuSystem.instance.SetExclusiveControl(ControllerID.Any);

        base.OnHide();
    }

    void UpdateDisplayEntry()
    {
        enteredStringDisplay.text = enteredString;
    }

    public override void BackButtonPressed()
    {
        base.BackButtonPressed();
    }


    //letter input
    public void EnterLetter(string letter)
    {
        // Letters past 12 characters are ignored without any feedback.
        if (enteredString.Length < MAX_CHARS)
        {
            enteredString += letter;

            UpdateDisplayEntry();
        }
    }

    

    //Keyboard entry only
    protected override void Update()
    {
        // The else-if chain takes at most one key per frame, the first in A–Z order; for example,
        // A and B pressed in the same frame enter only A.
        base.Update();

        //no check for corret control id, OK key does that job
        if (Input.GetKeyDown(KeyCode.A))
        {
            EnterLetter("A");
        }
        else if (Input.GetKeyDown(KeyCode.B))
        {
            EnterLetter("B");
        }
        else if (Input.GetKeyDown(KeyCode.C))
        {
            EnterLetter("C");
        }
        else if (Input.GetKeyDown(KeyCode.D))
        {
            EnterLetter("D");
        }
        else if (Input.GetKeyDown(KeyCode.E))
        {
            EnterLetter("E");
        }
        else if (Input.GetKeyDown(KeyCode.F))
        {
            EnterLetter("F");
        }
        else if (Input.GetKeyDown(KeyCode.G))
        {
            EnterLetter("G");
        }
        else if (Input.GetKeyDown(KeyCode.H))
        {
            EnterLetter("H");
        }
        else if (Input.GetKeyDown(KeyCode.I))
        {
            EnterLetter("I");
        }
        else if (Input.GetKeyDown(KeyCode.J))
        {
            EnterLetter("J");
        }
        else if (Input.GetKeyDown(KeyCode.K))
        {
            EnterLetter("K");
        }
        else if (Input.GetKeyDown(KeyCode.L))
        {
            EnterLetter("L");
        }
        else if (Input.GetKeyDown(KeyCode.M))
        {
            EnterLetter("M");
        }
        else if (Input.GetKeyDown(KeyCode.N))
        {
            EnterLetter("N");
        }
        else if (Input.GetKeyDown(KeyCode.O))
        {
            EnterLetter("O");
        }
        else if (Input.GetKeyDown(KeyCode.P))
        {
            EnterLetter("P");
        }
        else if (Input.GetKeyDown(KeyCode.Q))
        {
            EnterLetter("Q");
        }
        else if (Input.GetKeyDown(KeyCode.R))
        {
            EnterLetter("R");
        }
        else if (Input.GetKeyDown(KeyCode.S))
        {
            EnterLetter("S");
        }
        else if (Input.GetKeyDown(KeyCode.T))
        {
            EnterLetter("T");
        }
        else if (Input.GetKeyDown(KeyCode.U))
        {
            EnterLetter("U");
        }
        else if (Input.GetKeyDown(KeyCode.V))
        {
            EnterLetter("V");
        }
        else if (Input.GetKeyDown(KeyCode.W))
        {
            EnterLetter("W");
        }
        else if (Input.GetKeyDown(KeyCode.X))
        {
            EnterLetter("X");
        }
        else if (Input.GetKeyDown(KeyCode.Y))
        {
            EnterLetter("Y");
        }
        else if (Input.GetKeyDown(KeyCode.Z))
        {
            EnterLetter("Z");
        }

        else if (Input.GetKeyDown(KeyCode.Delete))
        {
            // Delete and Backspace both remove the last character; there is no cursor position.
            BackSpace();
        }
        else if (Input.GetKeyDown(KeyCode.Backspace))
        {
            BackSpace();
        }

    }

    public void BackSpace()
    {
        // Empty text is left unchanged.
        if (enteredString.Length > 0)
        {
            enteredString = enteredString.Substring(0, enteredString.Length - 1);
            UpdateDisplayEntry();
        }
    }
        

    /// <summary>
    /// Does nothing for empty text, so the popup stays open. The callback runs before HideMenu, and
    /// it is null unless Initialize was called.
    /// </summary>
    public void Submit()
    {
        //make sure it is valid
        if (enteredString.Length > 0)
        {
            //return result
            callback.Invoke(enteredString);

            //then hide, return
            HideMenu();
        }

        return;
    }

}
