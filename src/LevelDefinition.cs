using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a root object of a level's Content scene: the level's rounds in play order, its
/// customisation group, music, score gods and monument camera values.
/// </summary>
public class LevelDefinition : MonoBehaviour
{
    public GameObject boundingCube;

    public LevelCustomizationGroup customizationGroup;
    public List<Transform> customizationGroupAdditionalPositions;

    public List<AudioClip> levelTracks;
    public List<GameObject> godAnimationPrefabs;

    public Transform centerOfMonumentPosition;
    public float monumentCameraAngle;
    public float monumentCameraDistance;
    public float endGameMaxAngle;
    public float endGameTargetAngle;
    public float monumentFogDistance;

    // The level's rounds in play order.
    public List<RoundInstance> rounds;

    // Shared impact effect for the pushed objects of every round (Pushed.DoCollisionEffect).
    public PSPool impactPSPool;

    /// <summary>
    /// Rounds left without a level or a round number in the scene get this level and their
    /// one-based place in the list.
    /// </summary>
    void Awake()
    {
        if (impactPSPool == null)
            impactPSPool = GetComponent<PSPool>();
        if (rounds == null)
            rounds = new List<RoundInstance>();

        for (int i = 0; i < rounds.Count; i++)
        {
            if (rounds[i] == null)
                continue;
            if (rounds[i].levelDefinition == null)
                rounds[i].levelDefinition = this;
            if (rounds[i].roundNumber == 0)
                rounds[i].roundNumber = i + 1;
        }
    }

    public int GetRoundCount()
    {
        return rounds.Count;
    }

    public RoundInstance GetRoundInstance(int index)
    {
        return rounds[index];
    }

    /// <summary>
    /// One player owns every character of this level (versus). One round is dressed per frame.
    /// </summary>
    public IEnumerator SetCustomizations(DefaultPlayerCustomizationSetting setting)
    {
        foreach (RoundInstance round in rounds)
        {
            if (round == null)
                continue;

            foreach (Pusher pusher in GetRoundPushers(round))
            {
                ApplySetting(pusher, setting);
            }
            yield return null;
        }
    }

    /// <summary>
    /// settings are in player order. Each character takes the setting of the registered player its
    /// controls were assigned to (the co-op rules have already assigned and duplicated them); one
    /// that belongs to no player takes the first player's.
    /// </summary>
    public IEnumerator SetCoopCustomizations(List<DefaultPlayerCustomizationSetting> settings)
    {
        if (settings == null || settings.Count == 0)
            yield break;

        foreach (RoundInstance round in rounds)
        {
            if (round == null)
                continue;

            foreach (Pusher pusher in GetRoundPushers(round))
            {
                int player = 0;
                for (int i = 0; i < MultiplayerController.instance.GetRegisteredPlayerCount() && i < settings.Count; i++)
                {
                    if (MultiplayerController.instance.registeredPlayers[i].playerControllerID == pusher.playerControls)
                    {
                        player = i;
                        break;
                    }
                }
                ApplySetting(pusher, settings[player]);
            }
            yield return null;
        }
    }

    /// <summary>
    /// The same swaps as LevelCustomizationGroup.ApplyCustomizationSet. The setting is also kept in
    /// the humanoid's own look fields, and its round is set first because SwapHat reads it to hide
    /// one side's hat.
    /// </summary>
    void ApplySetting(Pusher pusher, DefaultPlayerCustomizationSetting setting)
    {
        HumanoidPusher humanoid = pusher as HumanoidPusher;
        if (humanoid != null)
        {
            humanoid.mySkinTone = setting.skinTone;
            humanoid.myTeamColor = setting.teamColor;
        }
        pusher.SwapSkin(setting.skinTone);
        pusher.SwapTeamColour(setting.teamColor);
        pusher.SwapHat(setting.hatID);
    }

    /// <summary>
    /// A round's characters: its pushers, its input components that are pushers (co-op duplicates
    /// are added to both) and any pusher below the round's object. Destroyed ones are skipped, and
    /// pushers without a round get this one.
    /// </summary>
    List<Pusher> GetRoundPushers(RoundInstance round)
    {
        List<Pusher> pushers = new List<Pusher>();
        List<Pusher> candidates = new List<Pusher>(round.GetComponentsInChildren<Pusher>(true));
        if (round.activePusherObjects != null)
            candidates.AddRange(round.activePusherObjects);
        if (round.inputComponents != null)
        {
            foreach (MonoBehaviour input in round.inputComponents)
            {
                if (input is Pusher)
                    candidates.Add((Pusher)input);
            }
        }

        foreach (Pusher pusher in candidates)
        {
            if (pusher == null || pusher is CustomizationHumanoidPusher || pushers.Contains(pusher))
                continue;
            if (pusher.myRoundInstance == null)
                pusher.myRoundInstance = round;
            pushers.Add(pusher);
        }
        return pushers;
    }

    public void PlayImpactPS(Vector3 position)
    {
        if (impactPSPool != null)
            impactPSPool.PlayImpactPS(position);
    }
}
