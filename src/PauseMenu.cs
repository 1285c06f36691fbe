/*
 * Pause screen that unpauses the game on back, ignoring back presses during its first two frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PauseMenu : FullScreenMenu
{
    private bool closeable = false;

    protected override void Start()
    {
        base.Start();
        StartCoroutine(Init());
    }

    /// <summary>
    /// closeable turns true only after two frames have passed.
    /// </summary>
    IEnumerator Init()
    {
        closeable = false;
        yield return null;
        yield return null;
        closeable = true;
    }
    
    public override void BackButtonPressed(){
        if(!closeable) return;
        Debug.Log("Back button pressed");
        Singleton<GameController>.instance.UnpauseGame();
    }
}
