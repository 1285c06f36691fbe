/*
 * Plays sound clips through Unity's audio mixer and sets mixer parameters for volume and music
 * ducking. Awake builds the group-to-mixer lookup that every PlaySound overload checks. Start
 * creates the clip cache and the fallback AudioSource, so sounds can only play after both have
 * run. Every PlaySound overload ends in the one taking a clip and a GameObject, which adds a fresh
 * AudioSource and starts a coroutine that removes it once playback stops. Positioned variants
 * restate a world position relative to the nearest GameCamera and replay it around this
 * controller, and Update keeps moving sources following their targets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioController : MonoBehaviour {
    /// <summary>
    /// MAX_DB and MIN_DB bound the decibel range that the volume setters and duck fades write to
    /// the mixer. DEFAULT_VOLUME_PERCENT is the volume fraction that maps to 0 dB.
    /// </summary>
    private const float MAX_DB = 10.0f;
    private const float MIN_DB = -80.0f;
    private const float DEFAULT_VOLUME_PERCENT = 0.7f;
    /// <summary>
    /// Seconds between checks in CleanUpTemporarySoundPlayer while a source is still playing.
    /// </summary>
    private const float CLEAN_UP_DELAY = 0.5f;

    /// <summary>
    /// Set in Awake; the last AudioController to wake overwrites it.
    /// </summary>
    public static AudioController instance;

    public MusicPlayer musicPlayer;

    public AudioMixer masterMixer;
    /// <summary>
    /// Pairs filled in the inspector, read once in Awake and then cleared.
    /// </summary>
    public List<AudioGroupEnumPair> audioGroupPairs;
    /// <summary>
    /// Only groups present here can play; a PlaySound call for any other group returns emptyAS.
    /// </summary>
    private Dictionary<AudioGroupEnum, AudioMixerGroup> parsedAudioGroupPairs;

    private Dictionary<SoundEnum, AudioClip> preloadedSound;
    /// <summary>
    /// Returned instead of null when a sound can't play, so callers can compare against it, as
    /// PlayMovingPositioned does.
    /// </summary>
    private AudioSource emptyAS;

    /// <summary>
    /// Sources whose position must follow a moving object; each entry is refreshed or pruned every
    /// frame in UpdateTrackedPositionedAudioSource.
    /// </summary>
    private List<MovingAudioSourceGroup> movingAudioSources = new List<MovingAudioSourceGroup>();
    public struct MovingAudioSourceGroup {
        public Transform objectTransform;
        public Transform cameraTransform;
        public AudioSource movingAudioSource;

        public MovingAudioSourceGroup(Transform objectTransform, Transform cameraTransform, AudioSource movingAudioSource) {
            this.objectTransform = objectTransform;
            this.cameraTransform = cameraTransform;
            this.movingAudioSource = movingAudioSource;
        }
    }

    private void Awake() {
        instance = this;

        parsedAudioGroupPairs = new Dictionary<AudioGroupEnum, AudioMixerGroup>();
        foreach (AudioGroupEnumPair iPair in audioGroupPairs) {
            // If a group appears twice, the first pair wins and later ones are ignored.
            if (!parsedAudioGroupPairs.ContainsKey(iPair.groupEnum)) {
                parsedAudioGroupPairs.Add(iPair.groupEnum, iPair.mixerGroup);
            }
        }
        // After this the inspector list is empty, so the dictionary is the only record of the
        // mapping.
        audioGroupPairs.Clear();
    }

    // Use this for initialization
    void Start() {
        // Sound requests must come after this runs, because before Start the cache and emptyAS are
        // still null.
        emptyAS = gameObject.AddComponent<AudioSource>();
        preloadedSound = new Dictionary<SoundEnum, AudioClip>();
    }

    void Update() {
        UpdateTrackedPositionedAudioSource();
    }

    public void AdjustVolumeForMultiplayer() {
        int playerCount = Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount();

        // Each extra player lowers SFX volume by 1 dB, so 3 players give -2 dB. Cooperative mode
        // always gets 0 dB. In competitive mode, counts outside 1 to 4 leave SFXMasterVolume at
        // its previous value.
        if (playerCount == 1 || Singleton<MultiplayerController>.instance.isCooperativeMode)
            masterMixer.SetFloat("SFXMasterVolume", 0.0f);
        else if (playerCount == 2)
            masterMixer.SetFloat("SFXMasterVolume", -1.0f);
        else if (playerCount == 3)
            masterMixer.SetFloat("SFXMasterVolume", -2.0f);
        else if (playerCount == 4)
            masterMixer.SetFloat("SFXMasterVolume", -3.0f);

    }

    /// <summary>
    /// Handle of the running duck fade, kept so ToggleMusicSFXDuck can stop it before starting the
    /// opposite one.
    /// </summary>
    private Coroutine duckFade;

    // Used to duck music. A new request stops the fade still running, so the latest one wins.
    public void ToggleMusicSFXDuck(bool engageDuck) {
        if (duckFade != null)
            StopCoroutine(duckFade);

        if (engageDuck)
            duckFade = StartCoroutine(FadeDuckIn());
        else
            duckFade = StartCoroutine(FadeDuckOut());
    }

    /// <summary>
    /// Ramps DuckThreshold from 0 to -30 and DuckSend from MIN_DB to 0 over 0.1 s.
    /// </summary>
    IEnumerator FadeDuckIn() {
        float timer = 0;
        float time = 0.1f;

        while (timer < time) {
            timer += Time.deltaTime;

            // The yield comes before the writes, so the first values are set a frame later with
            // timer already advanced. Mathf.Lerp clamps the fraction, so an overshooting last
            // frame still lands on the end values.
            yield return null;
            masterMixer.SetFloat("DuckThreshold", Mathf.Lerp(0, -30, timer / (time)));
            masterMixer.SetFloat("DuckSend", Mathf.Lerp(MIN_DB, 0, timer / (time)));
        }
        masterMixer.SetFloat("DuckThreshold", -30);
        masterMixer.SetFloat("DuckSend", 0);
    }

    /// <summary>
    /// Reverses FadeDuckIn over a slower 0.5 s, ending with DuckSend back at MIN_DB.
    /// </summary>
    IEnumerator FadeDuckOut() {
        float timer = 0;
        float time = 0.5f;

        while (timer < time) {
            timer += Time.deltaTime;

            yield return null;
            masterMixer.SetFloat("DuckThreshold", Mathf.Lerp(-30, 0, timer / (time)));
            masterMixer.SetFloat("DuckSend", Mathf.Lerp(0, MIN_DB, timer / (time)));
        }
        masterMixer.SetFloat("DuckThreshold", 0);
        masterMixer.SetFloat("DuckSend", MIN_DB);
    }

    /// <summary>
    /// Maps a volume fraction to decibels in two pieces. Above DEFAULT_VOLUME_PERCENT it rises
    /// linearly to MAX_DB: 0.85 gives (0.85 - 0.7) / 0.3 = 0.5, so 5 dB, and 1.0 gives 10 dB. At or
    /// below 0.7 the fraction of 0.7 is eased with Easing.Circular.Out and lerped from MIN_DB up to
    /// 0 dB. Mathf.Lerp clamps, so values above 1 still give 10 dB.
    /// </summary>
    public void SetMasterVolume(float iVolume) {
        float dbLevel = 0.0f;
        if (iVolume > DEFAULT_VOLUME_PERCENT) {
            dbLevel = Mathf.Lerp(0, MAX_DB, (iVolume - DEFAULT_VOLUME_PERCENT) / (1.0f - DEFAULT_VOLUME_PERCENT));
        } else {
            dbLevel = Mathf.Lerp(MIN_DB, 0.0f, Easing.Circular.Out(iVolume / DEFAULT_VOLUME_PERCENT));
        }
        masterMixer.SetFloat("MasterVolume", dbLevel);

    }

    /// <summary>
    /// Same curve as SetMasterVolume, but writes to the parameter named by the group enum's name
    /// plus "Volume", so the mixer must expose a parameter with exactly that name.
    /// </summary>
    public void SetMixerGroupVolume(float iVolume, AudioGroupEnum groupEnum) {
        float dbLevel = 0.0f;
        if (iVolume > DEFAULT_VOLUME_PERCENT) {
            dbLevel = Mathf.Lerp(0, MAX_DB, (iVolume - DEFAULT_VOLUME_PERCENT) / (1.0f - DEFAULT_VOLUME_PERCENT));
        } else {
            dbLevel = Mathf.Lerp(MIN_DB, 0.0f, Easing.Circular.Out(iVolume / DEFAULT_VOLUME_PERCENT));
        }
        masterMixer.SetFloat(groupEnum.ToString() + "Volume", dbLevel);

    }

    /// <summary>
    /// Loads Audio/ plus the enum name from Resources on first use and caches the result. A missing
    /// or non-clip asset is cached as null, so it is not looked up again until
    /// FlushLoadedSoundEnum. The null clip then makes PlaySound return emptyAS.
    /// </summary>
    private AudioClip LoadSoundFromEnum(SoundEnum iAudioEnum) {
        AudioClip audioClip = null;

        if (preloadedSound.ContainsKey(iAudioEnum)) {
            audioClip = preloadedSound[iAudioEnum];
        } else {
            audioClip = Resources.Load("Audio/" + iAudioEnum.ToString()) as AudioClip;
            preloadedSound.Add(iAudioEnum, audioClip);
        }

        return audioClip;
    }

    /// <summary>
    /// Empties the cache so later requests reload from Resources.
    /// </summary>
    public void FlushLoadedSoundEnum() {
        preloadedSound.Clear();
    }

    #region Sound API

    /// <summary>
    /// Candidates for positioned sounds. Filled by AssignCameras or, when null or empty, by a scene
    /// search.
    /// </summary>
    private List<GameCamera> activeGameCameras;

    public void AssignCameras(List<GameCamera> cameras) {
        activeGameCameras = cameras;
    }

    private void FindAndAssignCameras() {
        activeGameCameras = new List<GameCamera>();
        GameCamera[] cameras = FindObjectsOfType(typeof(GameCamera)) as GameCamera[];
        foreach (GameCamera camera in cameras) {
            activeGameCameras.Add(camera);
        }
    }

    /// <summary>
    /// Returns the closest camera by squared distance, skipping destroyed ones. The starting bound
    /// of 100000 is compared against squared distances, so a camera farther than about 316 units is
    /// never picked. With no camera in range it returns null and the positioned play calls do
    /// nothing. The list is only rebuilt when it is null or empty.
    /// </summary>
    private Transform GetNearestGameCamera(Vector3 position) {
        if (activeGameCameras == null || activeGameCameras.Count == 0)
            FindAndAssignCameras();

        float nearestDistance = 100000.0f;
        Transform nearestCamera = null;

        foreach (GameCamera camera in activeGameCameras) {
            if (camera == null)
                continue;

            float distance = (camera.transform.position - position).sqrMagnitude;

            if (distance < nearestDistance) {
                nearestDistance = distance;
                nearestCamera = camera.transform;
            }
        }

        return nearestCamera;
    }

    /* Play the positioned one shot and get spatial control
     * 
     * */
    public void PlayPositionedOneShot(SoundEnum[] soundEnum, Vector3 soundPosition, Transform cameraTransform = null, float volume = 1.0f) {
        // Picks one entry at random; integer Random.Range excludes the upper bound, so every index
        // is reachable.
        if (soundEnum == null || soundEnum.Length <= 0)
            return;

        PlayPositionedOneShot(soundEnum[Random.Range(0, soundEnum.Length)], soundPosition, cameraTransform, volume);
    }

    /// <summary>
    /// Converts the world position into the camera's local space and replays it at the same offset
    /// from this controller's position. Only the offset is added; the controller's rotation is not
    /// applied.
    /// </summary>
    public void PlayPositionedOneShot(SoundEnum soundEnum, Vector3 soundPosition, Transform cameraTransform = null, float volume = 1.0f) {
        Transform tmpCameraTransform = cameraTransform;

        if (cameraTransform == null) {
            tmpCameraTransform = GetNearestGameCamera(soundPosition);

            if (tmpCameraTransform == null)
                return;
        }

        Vector3 localSoundPosition = tmpCameraTransform.InverseTransformPoint(soundPosition);

        // Goes through the Vector3 overload, which spawns a temporary object tagged TempAudio that
        // the cleanup coroutine destroys.
        PlaySound(soundEnum, transform.position + localSoundPosition, AudioGroupEnum.SoundEffects, volume, true);
    }

    public AudioSource PlayMovingPositioned(SoundEnum[] soundEnum, Transform soundPosition, Transform cameraTransform = null, float volume = 1.0f) {
        if (soundEnum == null || soundEnum.Length <= 0)
            return null;

        return PlayMovingPositioned(soundEnum[Random.Range(0, soundEnum.Length)], soundPosition, cameraTransform, volume);
    }

    /// <summary>
    /// Like PlayPositionedOneShot, but also registers the source with its target and camera so
    /// Update keeps moving it. Nothing is registered when PlaySound returned emptyAS.
    /// </summary>
    public AudioSource PlayMovingPositioned(SoundEnum soundEnum, Transform soundPosition, Transform cameraTransform = null, float volume = 1.0f) {
        Transform tmpCameraTransform = cameraTransform;

        if (cameraTransform == null) {
            tmpCameraTransform = GetNearestGameCamera(soundPosition.position);

            if (tmpCameraTransform == null)
                return null;
        }

        Vector3 localSoundPosition = tmpCameraTransform.InverseTransformPoint(soundPosition.position);

        AudioSource playerSource = PlaySound(soundEnum, transform.position + localSoundPosition, AudioGroupEnum.SoundEffects, volume, true);
        if (playerSource != emptyAS) {
            MovingAudioSourceGroup newMovingAudioSourceGroup = new MovingAudioSourceGroup(soundPosition, tmpCameraTransform, playerSource);
            movingAudioSources.Add(newMovingAudioSourceGroup);
        }

        return playerSource;
    }

    // Updates the position of the tracked positioned sound sources
    private void UpdateTrackedPositionedAudioSource() {
        // Walks backwards so RemoveAt does not shift entries not yet visited. Entries whose
        // source, target or camera was destroyed are dropped. Entries whose sound finished also
        // lose their temporary object here, which can happen before CleanUpTemporarySoundPlayer's
        // next poll.
        for (int i = (movingAudioSources.Count - 1); i >= 0; i--) {
            if (movingAudioSources[i].movingAudioSource == null || movingAudioSources[i].objectTransform == null || movingAudioSources[i].cameraTransform == null) {
                movingAudioSources.RemoveAt(i);
                continue;
            } else if (!movingAudioSources[i].movingAudioSource.isPlaying) {
                Destroy(movingAudioSources[i].movingAudioSource.gameObject);
                movingAudioSources.RemoveAt(i);
                continue;
            }

            // Same camera-relative offset as PlayMovingPositioned, recomputed each frame from the
            // target's current position.
            Vector3 localSoundPosition = movingAudioSources[i].cameraTransform.InverseTransformPoint(movingAudioSources[i].objectTransform.position);
            movingAudioSources[i].movingAudioSource.transform.position = transform.position + localSoundPosition;
        }
    }

    /* Play a sound within the 3D space, tied to a game object
     * 
     * */
    public AudioSource PlaySound(SoundEnum[] soundEnum, GameObject gameObject, AudioGroupEnum audioGroup = AudioGroupEnum.SoundEffects, float volume = 1.0f, bool is3D = true) {
        // The overloads reject empty input, zero or negative volume, and groups missing from
        // parsedAudioGroupPairs by returning emptyAS rather than null.
        if (soundEnum == null || soundEnum.Length <= 0 || volume <= 0.0f || gameObject == null || !parsedAudioGroupPairs.ContainsKey(audioGroup))
            return emptyAS;

        return PlaySound(LoadSoundFromEnum(soundEnum[Random.Range(0, soundEnum.Length)]), gameObject, audioGroup, volume, is3D);
    }

    /* Play a sound within the 3D space given a position
     * 
     * */
    public AudioSource PlaySound(SoundEnum[] soundEnum, Vector3 position, AudioGroupEnum audioGroup = AudioGroupEnum.SoundEffects, float volume = 1.0f, bool is3D = true) {
        if (soundEnum == null || soundEnum.Length <= 0 || volume <= 0.0f || !parsedAudioGroupPairs.ContainsKey(audioGroup))
            return emptyAS;

        return PlaySound(LoadSoundFromEnum(soundEnum[Random.Range(0, soundEnum.Length)]), position, audioGroup, volume, is3D);
    }

    /* Play a sound within the 3D space given a position
     * 
     * */
    public AudioSource PlaySound(SoundEnum soundEnum, Vector3 position, AudioGroupEnum audioGroup = AudioGroupEnum.SoundEffects, float volume = 1.0f, bool is3D = true) {
        if (soundEnum == SoundEnum.None || volume <= 0.0f || !parsedAudioGroupPairs.ContainsKey(audioGroup))
            return emptyAS;

        return PlaySound(LoadSoundFromEnum(soundEnum), position, audioGroup, volume, is3D);
    }

    /* Play a sound within the 3D space, tied to a game object
     * 
     * */
    public AudioSource PlaySound(SoundEnum soundEnum, GameObject gameObject, AudioGroupEnum audioGroup = AudioGroupEnum.SoundEffects, float volume = 1.0f, bool is3D = true) {
        if (soundEnum == SoundEnum.None || volume <= 0.0f || gameObject == null || !parsedAudioGroupPairs.ContainsKey(audioGroup))
            return emptyAS;

        return PlaySound(LoadSoundFromEnum(soundEnum), gameObject, audioGroup, volume, is3D);
    }

    /* Play a sound within the 3D space, tied to a game object
     * 
     * */
    public AudioSource PlaySound(AudioClip[] audioClip, GameObject gameObject, AudioGroupEnum audioGroup = AudioGroupEnum.SoundEffects, float volume = 1.0f, bool is3D = true) {
        if (audioClip == null || audioClip.Length <= 0 || volume <= 0.0f || gameObject == null || !parsedAudioGroupPairs.ContainsKey(audioGroup))
            return emptyAS;

        return PlaySound(audioClip[Random.Range(0, audioClip.Length)], gameObject, audioGroup, volume, is3D);
    }

    /* Play an audio clip given vector, create a temp game object to house the audioclip
     * 
     * */
    public AudioSource PlaySound(AudioClip[] audioClip, Vector3 position, AudioGroupEnum audioGroup = AudioGroupEnum.SoundEffects, float volume = 1.0f, bool is3D = true) {
        if (audioClip == null || audioClip.Length <= 0 || volume <= 0.0f || gameObject == null || !parsedAudioGroupPairs.ContainsKey(audioGroup))
            return emptyAS;

        return PlaySound(audioClip[Random.Range(0, audioClip.Length)], position, audioGroup, volume, is3D);
    }

    /* Play an audio clip given a position
     * 
     * */
    public AudioSource PlaySound(AudioClip audioClip, Vector3 position, AudioGroupEnum audioGroup = AudioGroupEnum.SoundEffects, float volume = 1.0f, bool is3D = true) {
        if (audioClip == null || volume <= 0.0f || gameObject == null || !parsedAudioGroupPairs.ContainsKey(audioGroup))
            return emptyAS;

        // The clip name only labels the object. The TempAudio tag is what lets the cleanup
        // coroutine destroy the whole object rather than just the AudioSource.
        GameObject tempSoundGameObject = new GameObject("Temp Audio Player (" + audioClip.name + ")");
        tempSoundGameObject.tag = "TempAudio";
        tempSoundGameObject.transform.position = position;

        return PlaySound(audioClip, tempSoundGameObject, audioGroup, volume, is3D);
    }

    public AudioSource PlaySound(AudioClip audioClip, GameObject gameObject, AudioGroupEnum audioGroup = AudioGroupEnum.SoundEffects, float volume = 1.0f, bool is3D = true) {
        if (audioClip == null || volume <= 0.0f || gameObject == null || !parsedAudioGroupPairs.ContainsKey(audioGroup))
            return emptyAS;

        // A new AudioSource is added per call, so overlapping sounds on one object each get their
        // own component.
        AudioSource soundPlayer = gameObject.AddComponent<AudioSource>();
        soundPlayer.clip = audioClip;
        soundPlayer.volume = volume;
        soundPlayer.loop = false;
        soundPlayer.outputAudioMixerGroup = parsedAudioGroupPairs[audioGroup];
        soundPlayer.rolloffMode = AudioRolloffMode.Linear;

        // When is3D is false, spatialBlend keeps the new component's default.
        if (is3D)
            soundPlayer.spatialBlend = 1.0f;

        soundPlayer.Play();

        // Removal is left to the coroutine, so a caller holding the returned source should expect
        // it to vanish after playback.
        StartCoroutine(CleanUpTemporarySoundPlayer(soundPlayer));

        return soundPlayer;
    }

    /// <summary>
    /// Waits one frame, then polls every CLEAN_UP_DELAY seconds until the source stops. Objects
    /// tagged TempAudio are destroyed whole; on any other object only the AudioSource is removed,
    /// so the caller's object survives. If the source is destroyed elsewhere first, Unity's null
    /// check ends the loop.
    /// </summary>
    private IEnumerator CleanUpTemporarySoundPlayer(AudioSource iAudioSource) {
        yield return null;

        while (iAudioSource != null) {
            if (!iAudioSource.isPlaying) {
                if (iAudioSource.gameObject.tag == "TempAudio")
                    Destroy(iAudioSource.gameObject);
                else
                    Destroy(iAudioSource);

                break;
            }

            yield return new WaitForSeconds(CLEAN_UP_DELAY);
        }
    }

    #endregion
}
