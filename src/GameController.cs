/*
 * Runs one play session of a level as a state machine: EnterLevel loads a lighting scene plus one
 * content copy per player (or one shared copy in co-op), then StartGame_Enter runs customisation
 * and ready-up, and StartRound, InRound and EndRound repeat until ten rounds are scored, after
 * which EndGame_Enter records and shows the results. The per-player dictionaries are filled by
 * LoadLevel and read by every later state, all keyed by player index. UnloadLevel and ReloadLevel
 * tear that state down, and pausing freezes time only outside the loading, start and end states.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using InControl;
using UnityEngine.SceneManagement;
using MonsterLove.StateMachine;
using Steamworks;

/// <summary>
/// Reached through the Singleton base as Singleton&lt;GameController&gt;.instance; the state
/// methods below are found by name, so renaming one detaches it from its state.
/// </summary>
public class GameController : Singleton<GameController>
{
    /// <summary>
    /// Drives the flow; methods named State_Enter or State_Update on this class run when that state
    /// is entered or while it is current.
    /// </summary>
    private StateMachine<GameState> gameStateMachine;

    /// <summary>
    /// Keyed by player index 0..3; in co-op the entries above 0 are temporary clones that
    /// StartGame_Enter destroys, leaving them reading as null.
    /// </summary>
    private Dictionary<int, GameCamera> playerCameras;
    /// <summary>
    /// In co-op only key 0 exists, since one shared content copy is loaded; otherwise each player
    /// has an offset copy of their own.
    /// </summary>
    private Dictionary<int, LevelDefinition> playerLevels;
    /// <summary>
    /// One entry per player, or only key 0 in co-op, built at the end of LoadLevel.
    /// </summary>
    private Dictionary<int, RoundController> playerRoundControllers;

    /// <summary>
    /// Each list holds ten per-round scores, indexed by round slot 0..9 and summed for totals.
    /// </summary>
    private Dictionary<int, List<int>> playerScores; 

    private LevelNames currentLevel;

    //PAUSE VARIABLES
    private bool paused;
    /// <summary>
    /// Remembers whether the scoreboard was visible when pausing, so UnpauseGame can bring it back.
    /// </summary>
    private bool scoreboardActiveOnPause;

    /// <summary>
    /// Used by other systems to check the current flow state, such as whether a round is running.
    /// </summary>
    public GameState GetPresentState()
    {
        return gameStateMachine.State;
    }


	// Use this for initialization
	void Awake ()
    {
        // Binding to this object is what lets the state machine find the named _Enter and _Update
        // methods.
        gameStateMachine = StateMachine<GameState>.Initialize(this);

        // Starting in None means PauseGame ignores input until a level is loading or running.
        gameStateMachine.ChangeState(GameState.None);
	}

    void Update()
    {
        // The paused check keeps a second press from re-running PauseGame and overwriting
        // scoreboardActiveOnPause with false.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(!paused)
            {
                PauseGame();
            }
        }

        // Any connected device's command button pauses too; unpausing is left to the pause menu
        // calling UnpauseGame.
        foreach(var device in InputManager.Devices)
        {
            if(device.CommandWasPressed)
            { 
                if (!paused)
                {
                    PauseGame();
                }
            }
        }
    }

    public void PauseGame()
    {
        // Pausing is ignored while loading, idle, in the ready-up phase or on the end-game
        // sequence.
        if(gameStateMachine.State == GameState.Loading || gameStateMachine.State == GameState.None || 
            gameStateMachine.State == GameState.EndGame || gameStateMachine.State == GameState.StartGame)
        {
            return;
        }

        paused = true;
        // Read before hiding it, because after HideScoreboard the answer would always be false.
        scoreboardActiveOnPause = Singleton<MenuSystem>.instance.ScoreboardActive();

        if(scoreboardActiveOnPause)
        {
            Singleton<MenuSystem>.instance.HideScoreboard();
        }

        // A time scale of 0 also stalls the WaitForSeconds waits in EndRound_Enter and
        // EndGame_Enter until unpausing.
        Time.timeScale = 0f;
        Singleton<MenuSystem>.instance.SwitchToMenu(FullScreenMenus.pauseMenu);
    }

    public void UnpauseGame()
    {
        // Does not check any state; callers are expected to use it only after PauseGame took
        // effect.
        paused = false;

        Time.timeScale = 1f;
        Singleton<MenuSystem>.instance.ClearAllMenus();

        if(scoreboardActiveOnPause)
        {
            Singleton<MenuSystem>.instance.ShowScoreboard();
        }
    }

    /*
       In-Game Reloading
    */
    public void UnloadLevel(FullScreenMenus next)
    {
        // Overwrite switches to None straight away even if a state's enter coroutine is still
        // running, so no round logic keeps going during teardown.
        gameStateMachine.ChangeState(GameState.None, StateTransition.Overwrite);

        // Stops LoadLevel, ready-up and end-of-round coroutines started on this object before
        // their objects are destroyed.
        StopAllCoroutines();

        // Must run before the waits below, since a time scale left at 0 from the pause menu would
        // make the next level start frozen.
        CheckPauseFix();

        //Manual Memory Wipes, and staggered so not too intense of a single frame hit
        ClearAllOnUnload();

        // Music is switched at once, while the scene unload itself is spread over the next frames.
        AudioController.instance.musicPlayer.SwitchToMenuMusic();

        StartCoroutine(UnloadLevelAndSwitchToMenu(next));
    }

    /// <summary>
    /// Each yield spaces one heavy step per frame: menus, scene unload, sound flush, then the asset
    /// unload.
    /// </summary>
    IEnumerator UnloadLevelAndSwitchToMenu(FullScreenMenus next)
    {
        Singleton<MenuSystem>.instance.ShowBackground();
        Singleton<MenuSystem>.instance.ClearAllMenus();
        Singleton<MenuSystem>.instance.AbsolutelyClearScoreboard();

        yield return null;

        // Content copies were merged into the lighting scene during loading, so unloading it
        // removes all of them as well.
        SceneManager.UnloadScene(currentLevel.ToString() + "Lighting");

        yield return null;

        AudioController.instance.FlushLoadedSoundEnum();

        yield return null;

        // Frees assets no longer referenced by any scene; the menu switch waits until this has
        // finished.
        AsyncOperation unloader = Resources.UnloadUnusedAssets();
        while(!unloader.isDone)
        {
            yield return null;
        }

        // The main menu frees the devices that played, once nothing of the level asks for them.
        if (next == FullScreenMenus.main) Singleton<ControllerInputManager>.instance.ClearControllerPairs();

        Singleton<MenuSystem>.instance.SwitchToMenu(next);
    }

    /// <summary>
    /// Same teardown as UnloadLevel, but keeps level music and loaded sounds and enters
    /// currentLevel again.
    /// </summary>
    public void ReloadLevel()
    {
        gameStateMachine.ChangeState(GameState.None, StateTransition.Overwrite);

        StopAllCoroutines();

        CheckPauseFix();

        ClearAllOnUnload();

        StartCoroutine(ReloadHelp());
    }

    /// <summary>
    /// Player registrations are not cleared here, so EnterLevel loads the same number of copies as
    /// before.
    /// </summary>
    IEnumerator ReloadHelp()
    {
        Singleton<MenuSystem>.instance.ShowBackground();
        Singleton<MenuSystem>.instance.ClearAllMenus();
        Singleton<MenuSystem>.instance.AbsolutelyClearScoreboard();

        yield return null;

        SceneManager.UnloadScene(currentLevel.ToString() + "Lighting");

        yield return null;

        // The state machine is already None, so EnterLevel can move it to Loading and start a
        // fresh LoadLevel.
        EnterLevel(currentLevel);
    }

    /// <summary>
    /// Null checks cover a teardown before any level was loaded, when the dictionaries have not
    /// been created yet.
    /// </summary>
    private void ClearAllOnUnload()
    {
        if (playerCameras != null)
        {
            foreach (KeyValuePair<int, GameCamera> entry in playerCameras)
            {
                // Unity's == treats destroyed objects as null, which skips the co-op camera clones
                // already destroyed in StartGame_Enter.
                if (entry.Value != null)
                {
                    Destroy(entry.Value.gameObject);
                }
            }
            playerCameras.Clear();
        }

        if (playerLevels != null)
        {
            foreach (KeyValuePair<int, LevelDefinition> entry in playerLevels)
            {
                if (entry.Value != null)
                {
                    // Destroying the LevelDefinition root object removes the level copy it belongs
                    // to.
                    Destroy(entry.Value.gameObject);
                }
            }
            playerLevels.Clear();
        }

        if (playerRoundControllers != null)
        {
            foreach (KeyValuePair<int, RoundController> entry in playerRoundControllers)
            {
                if (entry.Value != null)
                {
                    // Input of the current round is switched off before its controller object is
                    // destroyed.
                    entry.Value.currentRound.ToggleInputsEnabled(false);
                    Destroy(entry.Value.gameObject);
                }
            }
            playerRoundControllers.Clear();
        }

        if(playerScores != null)
        {
            foreach(KeyValuePair<int, List<int>> entry in playerScores)
            {
                if (entry.Value != null)
                {
                    // Clearing each list and then the dictionary leaves no score from this game
                    // for the next load.
                    entry.Value.Clear();
                }
            }
            playerScores.Clear();
        }
    }

    /// <summary>
    /// Resets pause state directly instead of calling UnpauseGame, which would clear menus and
    /// could reshow the scoreboard.
    /// </summary>
    private void CheckPauseFix()
    {
        if (paused)
        {
            paused = false;
            scoreboardActiveOnPause = false;

            Time.timeScale = 1f;
        }

        // Runs whether or not the game was paused, so teardown never leaves a scoreboard up.
        Singleton<MenuSystem>.instance.AbsolutelyClearScoreboard();
    }

    /* 
       END -- In-Game Reloading
    */


    public void EnterLevel(LevelNames levelName)
    {
        // Loading blocks pausing until StartRound begins.
        gameStateMachine.ChangeState(GameState.Loading);

        //This covers the case where they quick elvelGame
        if(Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount() == 0)
        {
            // Registers a single default player on any controller so that the loop below always
            // has at least one player.
            Singleton<MultiplayerController>.instance.AddPlayer(Singleton<MultiplayerController>.instance.singlePlayerName, ControllerID.Any);
            // This static flag is turned off again in EndGame_Enter.
            ControllerInputManager.JOYSTICKS_ADD_CONTROLLER = true;
        }

        // Remembered so ReloadLevel, UnloadLevel and the end-game records know which scenes and
        // level info to use.
        currentLevel = levelName;

        Singleton<MenuSystem>.instance.ClearAllMenus();

        // The player count is taken once here and used later for the viewport layout.
        StartCoroutine(LoadLevel(Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount(), levelName));
    }

	/// <summary>
	/// Loads the lighting scene first, then the content, then builds cameras, UI, round controllers
	/// and score lists in that order before handing over to StartGame.
	/// </summary>
	IEnumerator LoadLevel (int playerCount, LevelNames levelName)
    {
        AsyncOperation ao = SceneManager.LoadSceneAsync(levelName.ToString() + "Lighting", LoadSceneMode.Additive);
        while (!ao.isDone)
        {
            // Async scene progress stops at 0.9 until activation, so dividing by 0.9 maps it to
            // 0..1; a raw 0.45 logs as 50%.
            float progress = Mathf.Clamp01(ao.progress / 0.9f);
            Debug.Log("Loading lighting progress: " + (progress * 100f) + "%");
            yield return null;
        }

        // Making the lighting scene active puts its lighting in effect and makes it the target for
        // objects created afterwards.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(levelName.ToString() + "Lighting"));

        // Fresh dictionaries each load; the old ones were already cleared by teardown.
        playerLevels = new Dictionary<int, LevelDefinition>();
        playerCameras = new Dictionary<int, GameCamera>(); 

        //BEGIN Co-Op
        if (Singleton<MultiplayerController>.instance.isCooperativeMode)
        {
            // Co-op loads a single content copy shared by every player and stores it under key 0.
            ao = SceneManager.LoadSceneAsync(levelName.ToString() + "Content", LoadSceneMode.Additive);
            while (!ao.isDone)
            {
                float progress = Mathf.Clamp01(ao.progress / 0.9f);
                Debug.Log("Loading content progress: " + (progress * 100f) + "%");
                yield return null;
            }

            // One extra frame before reading the scene's root objects.
            yield return null;

            Scene lastLoaded = SceneManager.GetSceneByName(levelName.ToString() + "Content");
            foreach (GameObject rootGO in lastLoaded.GetRootGameObjects())
            {
                LevelDefinition levelDef = rootGO.GetComponent<LevelDefinition>();
                if (levelDef != null)
                {
                    // If several roots carry a LevelDefinition, the last one found wins.
                    playerLevels[0] = levelDef;
                    levelDef.boundingCube.SetActive(true);
                }

                GameCamera gameCamera = rootGO.GetComponent<GameCamera>();
                if (gameCamera != null)
                {
                    playerCameras[0] = gameCamera;
                }
            }

            // Merging removes the Content scene by name, so the next GetSceneByName for Content
            // finds the newly loaded copy rather than this one.
            SceneManager.MergeScenes(lastLoaded, SceneManager.GetSceneByName(levelName.ToString() + "Lighting"));

            yield return null;
        }
        //BEGIN Traditional
        else
        {
            // Traditional mode loads the same content scene once per player and moves each copy to
            // its own quadrant of the world.
            for (int i = 0; i < Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount(); i++)
            {
                ao = SceneManager.LoadSceneAsync(levelName.ToString() + "Content", LoadSceneMode.Additive);
                while (!ao.isDone)
                {
                    float progress = Mathf.Clamp01(ao.progress / 0.9f);
                    Debug.Log("Loading content progress: " + (progress * 100f) + "%");
                    yield return null;
                }

                yield return null;

                Scene lastLoaded = SceneManager.GetSceneByName(levelName.ToString() + "Content");

                // EasterIsland copies are spread twice as far apart; other levels use 520 units.
                float offsetAmount = levelName == LevelNames.EasterIsland ? 1040 : 520;

                Vector3 offset = Vector3.zero;
                // Players 0..3 get the four diagonal quadrants; with 520, player 1 lands at (520,
                // 0, -520) and any index above 3 keeps a zero offset.
                if (i == 0)
                {
                    offset = new Vector3(-offsetAmount, 0f, -offsetAmount);
                }
                else if (i == 1)
                {
                    offset = new Vector3(offsetAmount, 0f, -offsetAmount);
                }
                else if (i == 2)
                {
                    offset = new Vector3(-offsetAmount, 0f, offsetAmount);
                }
                else if (i == 3)
                {
                    offset = new Vector3(offsetAmount, 0f, offsetAmount);
                }

                foreach (GameObject rootGO in lastLoaded.GetRootGameObjects())
                {
                    // Every root object is shifted, so a copy keeps its internal layout while
                    // sitting apart from the others.
                    rootGO.transform.position += offset;

                    LevelDefinition levelDef = rootGO.GetComponent<LevelDefinition>();
                    if (levelDef != null)
                    {
                        // Stored under the loop index, matching the player order of
                        // registeredPlayers.
                        playerLevels[i] = levelDef;
                        levelDef.boundingCube.SetActive(true);
                    }

                    GameCamera gameCamera = rootGO.GetComponent<GameCamera>();
                    if (gameCamera != null)
                    {
                        playerCameras[i] = gameCamera;
                    }
                }

                // Merged for the same reason as in co-op, so the next iteration's lookup finds the
                // new copy.
                SceneManager.MergeScenes(lastLoaded, SceneManager.GetSceneByName(levelName.ToString() + "Lighting"));

                yield return null;
            }
        }

        if (Singleton<MultiplayerController>.instance.isCooperativeMode)
        {
            //Make all the player cameras the same as the Player 1's for simplicity
            for(int i = 1; i < Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount(); ++i)
            {
                // The clones give each co-op player a view during ready-up; StartGame_Enter
                // destroys them again afterwards.
                GameObject newCamera = Instantiate(playerCameras[0].gameObject);
                playerCameras[i] = newCamera.GetComponent<GameCamera>();
            }
        }

        //ADJUST camera viewport rects
        if (playerCount == 1)
        {
            // One player takes the full screen.
            Rect view = playerCameras[0].camera.rect;
            view.x = 0f; view.y = 0f; view.width = 1f; view.height = 1f;
            playerCameras[0].camera.rect = view;
        }
        else if (playerCount == 2)
        {
            // Two players split the screen into left and right halves.
            Rect view = playerCameras[0].camera.rect;
            view.x = 0f; view.y = 0f; view.width = 0.5f; view.height = 1f;
            playerCameras[0].camera.rect = view;

            view = playerCameras[1].camera.rect;
            view.x = 0.5f; view.y = 0f; view.width = 0.5f; view.height = 1f;
            playerCameras[1].camera.rect = view;
        }
        else if (playerCount == 3)
        {
            // Three players take top-left, top-right and bottom-left, leaving the bottom-right
            // quarter empty.
            Rect view = playerCameras[0].camera.rect;
            view.x = 0f; view.y = 0.5f; view.width = 0.5f; view.height = 0.5f;
            playerCameras[0].camera.rect = view;

            view = playerCameras[1].camera.rect;
            view.x = 0.5f; view.y = 0.5f; view.width = 0.5f; view.height = 0.5f;
            playerCameras[1].camera.rect = view;

            view = playerCameras[2].camera.rect;
            view.x = 0f; view.y = 0f; view.width = 0.5f; view.height = 0.5f;
            playerCameras[2].camera.rect = view;
        }
        else
        {
            // Four players get one quarter each; this branch expects cameras 0..3 to exist.
            Rect view = playerCameras[0].camera.rect;
            view.x = 0f; view.y = 0.5f; view.width = 0.5f; view.height = 0.5f;
            playerCameras[0].camera.rect = view;

            view = playerCameras[1].camera.rect;
            view.x = 0.5f; view.y = 0.5f; view.width = 0.5f; view.height = 0.5f;
            playerCameras[1].camera.rect = view;

            view = playerCameras[2].camera.rect;
            view.x = 0f; view.y = 0f; view.width = 0.5f; view.height = 0.5f;
            playerCameras[2].camera.rect = view;

            view = playerCameras[3].camera.rect;
            view.x = 0.5f; view.y = 0f; view.width = 0.5f; view.height = 0.5f;
            playerCameras[3].camera.rect = view;
        }

        // Passes every camera, including co-op clones, to the audio system, then adjusts volume
        // for the player count.
        AudioController.instance.AssignCameras(new List<GameCamera>(playerCameras.Values));
        AudioController.instance.AdjustVolumeForMultiplayer();

        yield return null;

        // The in-game UI is built from the first level copy and must exist before round
        // controllers ask for it through GetInGameUI.
        yield return StartCoroutine(Singleton<MenuSystem>.instance.CreateInGameUI(playerLevels[0]));

        yield return null;

        playerRoundControllers = new Dictionary<int, RoundController>();
        // Co-op gets a single round controller; otherwise each registered player gets one bound to
        // their controller ID.
        for (int i = 0; i < (Singleton<MultiplayerController>.instance.isCooperativeMode ? 1 : Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount()); ++i)
        {
            GameObject roundControllerGO = new GameObject("Round Controller Player " + (i + 1));
            RoundController roundController = roundControllerGO.AddComponent<RoundController>();

            if (Singleton<MultiplayerController>.instance.isCooperativeMode)
                roundController.InitializeCooperative(playerLevels[i], playerCameras[i], Singleton<MenuSystem>.instance.GetInGameUI(i));
            else
                roundController.Initialize(i, Singleton<MultiplayerController>.instance.registeredPlayers[i].playerControllerID, playerLevels[i], playerCameras[i], Singleton<MenuSystem>.instance.GetInGameUI(i));

            // Yielding after each controller spreads their setup over separate frames.
            playerRoundControllers.Add(i, roundController);

            yield return null;
        }

        yield return null;

        ScoreboardMenu scoreboard = Singleton<MenuSystem>.instance.GetScoreboard();
        // Continue on the scoreboard calls ContinueFromScoreboard, which ends the round or starts
        // the next one.
        scoreboard.ContinueButtonPressedDelegate += ContinueFromScoreboard;

        Singleton<MenuSystem>.instance.HideScoreboard();

        yield return null;

        //Round Management
        playerScores = new Dictionary<int, List<int>>();
        for (int i = 0; i < (Singleton<MultiplayerController>.instance.isCooperativeMode ? 1 : Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount()); ++i)
        {
            // Ten zeroed slots, one per round; FinishEndRoundSequence ends the game once round 10
            // is reached.
            List<int> scores = new List<int>(10);
            for (int j = 0; j < 10; ++j)
            {
                scores.Add(0);
            }

            playerScores.Add(i, scores);
        }

        yield return null;

        // Moving to StartGame runs StartGame_Enter, which is the customisation and ready-up phase.
        gameStateMachine.ChangeState(GameState.StartGame);
	}

    /// <summary>
    /// Places each player's camera at their customisation group, waits for everyone to ready up,
    /// applies the chosen settings to the level, then clears the ready-up objects and starts round
    /// one.
    /// </summary>
    IEnumerator StartGame_Enter()
    {
        // Menu input stays off while players customise; it is switched back on once everyone is
        // ready.
        Singleton<MenuSystem>.instance.driveInput = false;
        Singleton<MenuSystem>.instance.GetInGameUIBase().ToggleInGameUIs(false);

        List<LevelCustomizationGroup> tempCoopCustomizers = new List<LevelCustomizationGroup>();
        if (Singleton<MultiplayerController>.instance.isCooperativeMode)
        {
            for(int i = 0; i < Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount(); ++i)
            {
                // In co-op camera i may be a clone made in LoadLevel, since all players share
                // level copy 0.
                GameObject cameraGO = playerCameras[i].gameObject;

                LevelCustomizationGroup customizationGroup;
                if (i == 0)
                {
                    playerLevels[i].customizationGroup.gameObject.SetActive(true);
                    customizationGroup = playerLevels[i].customizationGroup;
                }
                else
                {
                    // Co-op players after the first get a copy of the group at an extra position;
                    // player 2 uses customizationGroupAdditionalPositions[0].
                    GameObject tempCustomizationGroupGO = Instantiate(playerLevels[0].customizationGroup.gameObject, playerLevels[0].customizationGroupAdditionalPositions[i - 1].position, playerLevels[0].customizationGroupAdditionalPositions[i - 1].rotation) as GameObject;
                    customizationGroup = tempCustomizationGroupGO.GetComponent<LevelCustomizationGroup>();
                    tempCoopCustomizers.Add(customizationGroup);
                }
                    

                //Adjust camera positions 
                cameraGO.transform.position = customizationGroup.cameraPosition.position;
                cameraGO.transform.rotation = customizationGroup.cameraPosition.rotation;

                if(Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount() == 2)
                {
                    // With exactly two players, the camera is moved three units back along its
                    // facing direction.
                    cameraGO.transform.position += -3 * cameraGO.transform.forward;
                }

                //Apply Default Customization
                customizationGroup.ApplyCustomizationSet(customizationGroup.defaultSettings[i]);
            }
        }
        else
        {
            for (int i = 0; i < Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount(); ++i)
            {
                playerLevels[i].customizationGroup.gameObject.SetActive(true);
                GameObject cameraGO = playerCameras[i].gameObject;
                LevelCustomizationGroup customizationGroup = playerLevels[i].customizationGroup;
                //Adjust camera position
                cameraGO.transform.position = customizationGroup.cameraPosition.position;
                cameraGO.transform.rotation = customizationGroup.cameraPosition.rotation;

                if (Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount() == 2)
                {
                    cameraGO.transform.position += -3 * cameraGO.transform.forward;
                }

                //Apply Default Customization
                if (Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount() > 1 && Singleton<MultiplayerController>.instance.lastWinner != null && Singleton<MultiplayerController>.instance.lastWinner.playerName == Singleton<MultiplayerController>.instance.registeredPlayers[i].playerName)
                {
                    DefaultPlayerCustomizationSetting crownSetting = customizationGroup.defaultSettings[i];
                    crownSetting.hatID = HatID.crown;
                    customizationGroup.ApplyCustomizationSet(crownSetting);
                }
                else
                {
                    customizationGroup.ApplyCustomizationSet(customizationGroup.defaultSettings[i]);
                }
            }
        }

        AudioController.instance.musicPlayer.SwitchToLevelMusic(playerLevels[0].levelTracks);

        yield return null;

        // Ready-up menus must exist before activeReadyMenus can be indexed below.
        yield return StartCoroutine(Singleton<MenuSystem>.instance.GetInGameUIBase().CreateReadyUpMenus());

        yield return null;

        if (Singleton<MultiplayerController>.instance.isCooperativeMode)
        {
            for (int i = 0; i < Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount(); ++i)
            {
                LevelCustomizationGroup customizationGroup;
                if (i == 0)
                    customizationGroup = playerLevels[i].customizationGroup;
                else
                    customizationGroup = tempCoopCustomizers[i-1];

                Singleton<MenuSystem>.instance.GetInGameUIBase().activeReadyMenus[i].Initialize(customizationGroup, i);
            }
        }
        else
        {
            for (int i = 0; i < Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount(); ++i)
            {
                LevelCustomizationGroup customizationGroup = playerLevels[i].customizationGroup; 
                Singleton<MenuSystem>.instance.GetInGameUIBase().activeReadyMenus[i].Initialize(customizationGroup, i);
            }
        }

        yield return null;

        Singleton<MenuSystem>.instance.HideBackground();

        // Waits frame by frame until every ready-up menu reports ready; there is no timeout.
        while(!Singleton<MenuSystem>.instance.ArePlayersReady())
        {
            yield return null;
        }

        if (Singleton<MultiplayerController>.instance.isCooperativeMode)
        {
            List<DefaultPlayerCustomizationSetting> sets = new List<DefaultPlayerCustomizationSetting>();

            // Player 0's setting comes first, followed by the temporary groups in player order.
            sets.Add(playerLevels[0].customizationGroup.GetCurrentSetting());

            for(int i = 0; i < tempCoopCustomizers.Count; ++i)
            {
                sets.Add(tempCoopCustomizers[i].GetCurrentSetting());
            }

            // All co-op settings are applied to the single shared level copy.
            yield return StartCoroutine(playerLevels[0].SetCoopCustomizations(sets));
        }
        else
        {
            for (int i = 0; i < Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount(); ++i)
            {
                yield return StartCoroutine(playerLevels[i].SetCustomizations(playerLevels[i].customizationGroup.GetCurrentSetting()));
            }
        }

        for (int i = 0; i < (Singleton<MultiplayerController>.instance.isCooperativeMode ? 1 : Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount()); ++i)
        {
            // Customisation groups are hidden once their settings have been applied.
            playerLevels[i].customizationGroup.gameObject.SetActive(false);
        }

        if(Singleton<MultiplayerController>.instance.isCooperativeMode)
        {
            for (int i = 0; i < tempCoopCustomizers.Count; ++i)
            {
                // Temporary co-op groups are destroyed; only the level's own group remains.
                Destroy(tempCoopCustomizers[i].gameObject);
            }
        }

        Singleton<MenuSystem>.instance.GetInGameUIBase().ToggleReadyUIs(false);
        Singleton<MenuSystem>.instance.GetInGameUIBase().ToggleInGameUIs(true);
        Singleton<MenuSystem>.instance.driveInput = true;

        if (Singleton<MultiplayerController>.instance.isCooperativeMode)
        {
            //Reset Camera view port back to the unscaled version
            Rect view = playerCameras[0].camera.rect;
            view.x = 0f; view.y = 0f; view.width = 1f; view.height = 1f;
            playerCameras[0].camera.rect = view;

            //Destroy the extra cameras
            for (int i = 1; i < Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount(); ++i)
            {
                // Dictionary entries for the destroyed clones remain and read as null in later
                // teardown.
                Destroy(playerCameras[i].gameObject);
            }
        }

        // Overwrite makes the change take effect from inside this enter coroutine.
        gameStateMachine.ChangeState(GameState.StartRound, StateTransition.Overwrite);
    }

    /// <summary>
    /// Starts a round on every controller, turns on each player's circle UI, then moves straight to
    /// InRound.
    /// </summary>
    void StartRound_Enter()
    {
        foreach (KeyValuePair<int, RoundController> entry in playerRoundControllers)
        {
            entry.Value.StartRound();
            Singleton<MenuSystem>.instance.GetInGameUI(entry.Key).ToggleCircle(true);
        }

        gameStateMachine.ChangeState(GameState.InRound, StateTransition.Overwrite);
    }

    /// <summary>
    /// Waits up to 500 frames for every round controller to report InRound, stopping early once all
    /// of them do.
    /// </summary>
    IEnumerator InRound_Enter()
    {
        for (int i = 0; i < 500; ++i)
        {
            bool checkAgain = false;
            foreach (KeyValuePair<int, RoundController> entry in playerRoundControllers)
            {
                if (entry.Value.GetCurrentRoundState() != RoundState.InRound)
                {
                    checkAgain = true;
                    break;
                }
            }

            if (!checkAgain)
            {
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Moves to EndRound only when every controller reports EndRound; a single unfinished player
    /// keeps the round open.
    /// </summary>
    void InRound_Update()
    {
        bool next = true;
        foreach (KeyValuePair<int, RoundController> entry in playerRoundControllers)
        {
            if (entry.Value.GetCurrentRoundState() != RoundState.EndRound)
            {
                next = false;
                break;
            }
        }

        if (next)
        {
            gameStateMachine.ChangeState(GameState.EndRound);
        }
    }

    /// <summary>
    /// Scores the finished round, plays the score pop-in, then shows the scoreboard; the flow
    /// continues only when Continue fires ContinueFromScoreboard.
    /// </summary>
    IEnumerator EndRound_Enter()
    {
        // One frame of delay before scoring; if teardown has already cleared the controllers, it
        // stops here.
        yield return null;

        if (playerRoundControllers == null)
            yield break;

        //Calculate All Player's Scores
        int currentRound = 1;
        if (playerRoundControllers.ContainsKey(0))
        {
            // The round counter has already moved past the finished round, so roundNumber 3 writes
            // slot 2; without controller 0 the slot defaults to 1.
            currentRound = playerRoundControllers[0].roundNumber - 1;
        }

        Dictionary<int, int> playerTotals = new Dictionary<int, int>();

        for (int i = 0; i < (Singleton<MultiplayerController>.instance.isCooperativeMode ? 1 : Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount()); ++i)
        {
            if (!playerRoundControllers.ContainsKey(i))
                continue;

            //Calculate Player Score
            int score = playerRoundControllers[i].GetRoundScore(currentRound);

            List<int> scores = playerScores[i];
            // The slot is overwritten rather than added to, so the total is recomputed by summing
            // all ten slots.
            scores[currentRound] = score;
            Singleton<MenuSystem>.instance.GetScoreboard().SetScore(i, currentRound, score);

            Singleton<MenuSystem>.instance.GetInGameUI(i).ToggleCircle(false);

            int total = 0;
            foreach (int x in scores)
            {
                total += x;
            }

            Singleton<MenuSystem>.instance.GetScoreboard().UpdateTotal(i, total);
            playerTotals.Add(i, total);
        }

        //BEGIN "SCORE-GOD" POP IN
        yield return new WaitForSeconds(0.75f);

        //RATIONALE: Sometimes its good to have music and the "SCORE-GOD" pop in, but other times its too busy
        AudioController.instance.ToggleMusicSFXDuck(true);

        for (int i = 0; i < (Singleton<MultiplayerController>.instance.isCooperativeMode ? 1 : Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount()); ++i)
        {
            // Pop-ins run one after another, each waiting for the previous to finish, with 0.1 s
            // between them.
            yield return StartCoroutine(Singleton<MenuSystem>.instance.GetInGameUI(i).MoveScoreGodIn(playerScores[i][currentRound]));
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(1.75f);

        AudioController.instance.ToggleMusicSFXDuck(false);
        //END "SCORE-GOD" POP IN

        yield return new WaitForSeconds(1.25f);

        //BEGIN "SCORE-GOD" POP OUT
        for (int i = 0; i < (Singleton<MultiplayerController>.instance.isCooperativeMode ? 1 : Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount()); ++i)
        {
            // Pop-outs are started without waiting, so all players' animations run together.
            StartCoroutine(Singleton<MenuSystem>.instance.GetInGameUI(i).MoveScoreGodOut());
        }

        Singleton<MenuSystem>.instance.ShowScoreboard();

        yield return null;

        // Uses the totals gathered above to mark the trophy holder on the scoreboard.
        Singleton<MenuSystem>.instance.GetScoreboard().UpdateForTrophy(playerTotals);
    }

    /// <summary>
    /// Hiding the scoreboard first keeps it off screen while the round is cleaned up.
    /// </summary>
    private void ContinueFromScoreboard(ScoreboardMenu scoreboard)
    {
        Singleton<MenuSystem>.instance.HideScoreboard();

        StartCoroutine(FinishEndRoundSequence());
    }

    IEnumerator FinishEndRoundSequence()
    {
        yield return null;

        foreach (KeyValuePair<int, RoundController> entry in playerRoundControllers)
        {
            // Every controller's round is cleaned up before the next state begins.
            entry.Value.currentRound.CleanUpRound();
        }

        // Only controller 0's round number decides the end; at 10 or more the game ends, otherwise
        // another round starts.
        if (playerRoundControllers[0].roundNumber >= 10)
        {
            gameStateMachine.ChangeState(GameState.EndGame);
        }
        else
        {
            gameStateMachine.ChangeState(GameState.StartRound, StateTransition.Overwrite);
        }
    }

    /// <summary>
    /// Swings each camera to the level's monument, then shows the end-game menu with players ranked
    /// by total score, records the scores and saves.
    /// </summary>
    IEnumerator EndGame_Enter()
    {
        //Turn off joystick input so that user can't activate more players while on the leaderboard
        ControllerInputManager.JOYSTICKS_ADD_CONTROLLER = false;

        for (int i = 0; i < (Singleton<MultiplayerController>.instance.isCooperativeMode ? 1 : Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount()); ++i)
        {
            // Co-op uses only camera 0 and level 0, since the clones were destroyed in
            // StartGame_Enter.
            playerCameras[i].InitializeEndGameCamera(playerLevels[i].centerOfMonumentPosition, playerLevels[i].monumentCameraAngle, playerLevels[i].monumentCameraDistance, playerLevels[i].endGameMaxAngle, playerLevels[i].endGameTargetAngle);
            playerCameras[i].SetFogDistance(playerLevels[i].monumentFogDistance);
            playerCameras[i].SetClippingDistance(1f);
        }

        // Scaled-time wait for the monument camera before the menu appears.
        yield return new WaitForSeconds(4.5f);

        Singleton<MenuSystem>.instance.SwitchToMenu(FullScreenMenus.endgame);

        List<EndGameMenu.FinalScorePairing> finalScoresList = new List<EndGameMenu.FinalScorePairing>();

        // Star counts are read here, before AddHighestScoreForStar runs below.
        LevelInfo currentLevelInfo = Singleton<LevelModel>.instance.allLevelInfo[currentLevel];

        int levelStars = currentLevelInfo.earnedStars;

        int totalStars = Singleton<LevelModel>.instance.GetTotalEarnedStars();

        for (int i = 0; i < (Singleton<MultiplayerController>.instance.isCooperativeMode ? 1 : Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount()); ++i)
        {
            //Determine score
            int score = 0;
            foreach (int x in playerScores[i])
            {
                score += x;
            }

            EndGameMenu.FinalScorePairing pair;
            if (Singleton<MultiplayerController>.instance.isCooperativeMode)
            {
                // Builds the name backwards in registration order: A, B, C gives "& A", then "B &
                // A", then "C, B & A".
                string compoundName = string.Empty;

                int count = 0;
                foreach (MultiplayerController.MultiplayerPlayerInfo info in Singleton<MultiplayerController>.instance.registeredPlayers.Values)
                {
                    if (count == 0)
                    {
                        compoundName = "& " + info.playerName;
                    }
                    else if (count == 1)
                    {
                        compoundName = info.playerName + " " + compoundName;
                    }
                    else
                    {
                        compoundName = info.playerName + ", " + compoundName;
                    }

                    ++count;
                }

                pair = new EndGameMenu.FinalScorePairing(compoundName, score);
            }
            else
            {
                pair = new EndGameMenu.FinalScorePairing(Singleton<MultiplayerController>.instance.registeredPlayers[i].playerName, score);
            }

            // Inserts in descending order of score; a tie goes before the existing equal entry, so
            // [50, 30] plus a new 30 gives [50, 30 new, 30].
            bool inserted = false;
            for (int j = 0; j < finalScoresList.Count; ++j)
            {
                if (pair.score >= finalScoresList[j].score)
                {
                    finalScoresList.Insert(j, pair);
                    inserted = true;
                    break;
                }
            }

            if (!inserted)
                finalScoresList.Add(pair);

            // Co-op and individual results go to separate score lists of the level info.
            if (Singleton<MultiplayerController>.instance.isCooperativeMode)
            {
                currentLevelInfo.AddCoopScore(pair.name, pair.score);
            }
            else
            {
                currentLevelInfo.AddScore(pair.name, pair.score); 
            }
        }

        // After sorting, index 0 holds the best score; the loop always adds at least one entry, so
        // it exists.
        currentLevelInfo.AddHighestScoreForStar(finalScoresList[0].score);
        // Only the best score of this game is uploaded, flagged with whether it was co-op.
        Singleton<SteamModel>.instance.UploadScore(currentLevel, Singleton<MultiplayerController>.instance.isCooperativeMode, finalScoresList[0].score);

        EndGameMenu menu = (EndGameMenu)Singleton<MenuSystem>.instance.GetFullScreenMenu(FullScreenMenus.endgame);
        menu.Initialize(currentLevel, finalScoresList, levelStars, totalStars);

        // The save waits one second after the end-game menu has been set up.
        yield return new WaitForSeconds(1f);

        Singleton<SaveModel>.instance.Save(true);
    }
}
