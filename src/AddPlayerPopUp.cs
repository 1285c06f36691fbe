/*
 * Prompts the given player number to press Start or Enter, then polls each frame for a controller
 * press and passes that controller to the menu system to open a text entry panel. Input is ignored
 * until two frames after Initialize, and the successful flag stops a second panel from being
 * created.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AddPlayerPopUp : PopUpMenu
{
    public Text mainText;

    bool initialized = false;
    bool successful = false;

    public void Initialize(int playerCount)
    {
        initialized = false;
        successful = false;

        mainText.text = "Player #" + playerCount + " press Start / Enter";

        StartCoroutine(InitHelper());
    }

    IEnumerator InitHelper()
    {
        yield return null;
        yield return null;
        initialized = true;
    }

    protected override void Update()
    {
        base.Update();

        if (!initialized || successful)
            return;
        
        ControllerID pressed = ControllerInputManager.instance.LookForController();

        if (pressed != ControllerID.Any)
        {
            StartCoroutine(WaitAndCreateNextPanel(pressed));
        }
    }

    IEnumerator WaitAndCreateNextPanel(ControllerID controllerID)
    {
        // This is set before the first yield, and that part runs inside StartCoroutine, so Update
        // already returns early on the next frame.
        successful = true;
        yield return null;
        AudioController.instance.PlaySound(SoundEnum.SelectPositive, Vector3.zero, AudioGroupEnum.UI, 1f, false);
        MenuSystem.instance.CreateTextEntryPanel(this, controllerID);
    }
}
