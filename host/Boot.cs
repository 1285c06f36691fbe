// The start: plays the engine's part. Creates the objects that the game's first scene would hold,
// sets the fields that the scene would set, and loads them as the "Boot" scene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Boot
{
    public static void Start(string persistentDataPath)
    {
        // This is set before the Boot scene is registered or loaded, so every object that
        // CreateBootObjects makes can already read the save folder.
        Application.persistentDataPath = persistentDataPath;
        // CreateBootObjects is registered as the builder of the "Boot" scene, and then the load is
        // started; Program runs frames after Start before it reads the screen.
        SceneManager.RegisterScene("Boot", CreateBootObjects);
        SceneManager.LoadSceneAsync("Boot");
    }

    /// <summary>
    /// Each call makes a new GameObject with this name and one added T, and returns the component.
    /// </summary>
    static T Create<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    static void CreateBootObjects()
    {
        Create<LocalizationModel>("LocalizationModel");
        Create<LevelModel>("LevelModel");
        Create<HatModel>("HatModel");
        Create<MultiplayerController>("MultiplayerController");
        Create<ControllerInputManager>("ControllerInputManager");
        Create<SteamModel>("SteamModel");

        AudioController audio = Create<AudioController>("AudioController");
        audio.masterMixer = new AudioMixer();
        audio.audioGroupPairs = new List<AudioGroupEnumPair>();
        // One pair is added per enum value in declaration order. List index i holds the group for
        // value i only while the enum's values run 0, 1, 2 without gaps, and the Music lookup
        // below depends on that.
        foreach (AudioGroupEnum group in System.Enum.GetValues(typeof(AudioGroupEnum)))
        {
            audio.audioGroupPairs.Add(new AudioGroupEnumPair { groupEnum = group, mixerGroup = new AudioMixerGroup() });
        }
        audio.musicPlayer = Create<MusicPlayer>("MusicPlayer");
        // MusicPlayer becomes a child of AudioController, and its AudioSource plays through the
        // Music mixer group.
        audio.musicPlayer.transform.SetParent(audio.transform);
        audio.musicPlayer.musicSource = audio.musicPlayer.gameObject.AddComponent<AudioSource>();
        audio.musicPlayer.musicSource.outputAudioMixerGroup = audio.audioGroupPairs[(int)AudioGroupEnum.Music].mixerGroup;
        audio.musicPlayer.menuTrack = Resources.Load<AudioClip>("Audio/Music/Menu");

        Create<OptionsModel>("OptionsModel");
        Create<SaveModel>("SaveModel");
        Create<GameController>("GameController");

        GameObject canvas = new GameObject("Canvas");
        RectTransform canvasRect = canvas.AddComponent<RectTransform>();
        // A 1920 by 1080 rect centred at (960, 540) spans x from 0 to 1920. FrontMenu counts a
        // child as on screen when its local x lies within half this width, which is 960.
        canvasRect.sizeDelta = new Vector2(1920, 1080);
        canvasRect.position = new Vector3(960, 540, 0);
        canvas.AddComponent<Canvas>();
        GraphicRaycaster raycaster = canvas.AddComponent<GraphicRaycaster>();

        EventSystem eventSystem = Create<EventSystem>("EventSystem");
        InputModule inputModule = eventSystem.gameObject.AddComponent<InputModule>();

        // MenuSystem is created last, so the canvas, event system, input module and raycaster it
        // is given all exist already.
        MenuSystem menuSystem = Create<MenuSystem>("MenuSystem");
        menuSystem.mainCanvas = canvas.GetComponent<Canvas>();
        menuSystem.activeEventSystem = eventSystem;
        menuSystem.menuSystemInputModule = inputModule;
        menuSystem.graphicRaycaster = raycaster;
        menuSystem.buttonHighlightSound = SoundEnum.MenuSelectionClickSmall;
    }
}
