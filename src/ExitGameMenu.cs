/*
 * Handles the choices after a game. Retry reloads the level, while player setup, level select and
 * main menu each unload it toward that menu; main menu also clears multiplayer data afterward.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitGameMenu : FullScreenMenu
{
    public Button mpButton;
    public Button northButton;
    public Button southButton;

    protected override void Start()
    {
        base.Start();

        // With fewer than two registered players, mpButton is hidden; each Navigation struct is
        // copied, edited and assigned back so north and south link to each other directly.
        if(MultiplayerController.instance.GetRegisteredPlayerCount() < 2)
        {
            mpButton.gameObject.SetActive(false);

            UnityEngine.UI.Navigation nav = northButton.navigation;

            nav.selectOnDown = southButton;

            northButton.navigation = nav;

            nav = southButton.navigation;
            nav.selectOnUp = northButton;

            southButton.navigation = nav;
        }
    }

    public void RetryButtonPressed()
    {
        Debug.Log("Retry");

        GameController.instance.ReloadLevel();
    }

    public void PlayerSetUpPressed()
    {
        Debug.Log("Player Set Up");

        GameController.instance.UnloadLevel(FullScreenMenus.multiplayerSetup);
    }

    public void LevelSelectButtonPressed()
    {
        Debug.Log("Level Select");

        GameController.instance.UnloadLevel(FullScreenMenus.levelSelect);
    }

    public void MainMenuButtonPressed()
    {
        Debug.Log("Main Menu");

        GameController.instance.UnloadLevel(FullScreenMenus.main);

        MultiplayerController.instance.ClearData();
    }

    

}
