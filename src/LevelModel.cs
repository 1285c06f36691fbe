/*
 * Singleton that builds the six levels with their unlock star thresholds on Awake and answers
 * questions across all of them: total earned stars, levels sorted by unlock cost, and which levels
 * a star gain has just unlocked. It also saves and restores every level's stars and four score
 * tables through SaveDict keys built from the level enum name and a suffix. Awake must run before
 * any other call, since every method reads allLevelInfo.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelModel : Singleton<LevelModel>, ISavableUser
{
    public Dictionary<LevelNames, LevelInfo> allLevelInfo { get; private set; }

    void Awake()
    {
        Initialize();
    }

    void Initialize()
    {
        // Unlock thresholds rise in this order, from 0 stars for Stonehenge to 9 for the
        // Colosseum.
        allLevelInfo = new Dictionary<LevelNames, LevelInfo>();

        //Create Level Info
        allLevelInfo.Add(LevelNames.Stonehenge, new LevelInfo(LevelNames.Stonehenge, "Stonehenge", 0));
        allLevelInfo.Add(LevelNames.Aqueduct, new LevelInfo(LevelNames.Aqueduct, "Roman Aqueduct", 1));
        allLevelInfo.Add(LevelNames.Bayon, new LevelInfo(LevelNames.Bayon, "Bayon Temple", 2));
        allLevelInfo.Add(LevelNames.EasterIsland, new LevelInfo(LevelNames.EasterIsland, "Moai", 4));
        allLevelInfo.Add(LevelNames.GizaPyramid, new LevelInfo(LevelNames.GizaPyramid, "Great Pyramid", 6));
        allLevelInfo.Add(LevelNames.Colosseum, new LevelInfo(LevelNames.Colosseum, "Roman Colosseum", 9));
    }

    public int GetTotalEarnedStars()
    {
        int stars = 0;
        foreach (var levelInfo in allLevelInfo.Values)
        {
            stars += levelInfo.earnedStars;
        }
        return stars;
    }

    private List<LevelNames> orderedLevelList;
    public List<LevelNames> GetOrderedLevelList()
    {
        // The sorted list is built on the first call and then reused. That holds because the
        // thresholds are fixed in Initialize.
        if (orderedLevelList == null)
        {
            orderedLevelList = new List<LevelNames>();
            // Casts each index 0 to Length−1 to LevelNames, so this relies on the enum values
            // running from 0 without gaps and every one having an entry in allLevelInfo.
            for (int i = 0; i < System.Enum.GetValues(typeof(LevelNames)).Length; i++)
            {
                bool foundSpot = false;
                for (int j = 0; j < orderedLevelList.Count; j++)
                {
                    // Insertion sort by starsToUnlock. The test is strict less-than, so levels
                    // with equal thresholds keep their enum order.
                    if (allLevelInfo[(LevelNames)i].starsToUnlock < allLevelInfo[orderedLevelList[j]].starsToUnlock)
                    {
                        orderedLevelList.Insert(j, (LevelNames)i);
                        foundSpot = true;
                        break;
                    }
                }
                if (!foundSpot)
                {
                    orderedLevelList.Add((LevelNames)i);
                }
            }
        }
        return orderedLevelList;
    }

    #region ISavableUser
    public SaveDict GetSaveDictUser()
    {
        SaveDict saveDict = new SaveDict();
        foreach (var levelInfoEntry in allLevelInfo)
        {
            // Keys are the enum name plus a suffix. For example, Bayon's stars are saved under
            // "BayonStars" and its co-op table under "BayonCoopScores".
            saveDict.Add(levelInfoEntry.Key.ToString() + "Stars", levelInfoEntry.Value.earnedStars);
            saveDict.Add(levelInfoEntry.Key.ToString() + "Scores", levelInfoEntry.Value.highScores);
            saveDict.Add(levelInfoEntry.Key.ToString() + "MutatorScores", levelInfoEntry.Value.mutatorHighScores);
            saveDict.Add(levelInfoEntry.Key.ToString() + "CoopScores", levelInfoEntry.Value.coopHighScores);
            saveDict.Add(levelInfoEntry.Key.ToString() + "CoopMutatorScores", levelInfoEntry.Value.coopMutatorHighScores);
        }
        return saveDict;
    }

    public void LoadSaveDictUser(SaveDict saveDict)
    {
        Debug.Log("Load level info");
        foreach (LevelNames levelName in System.Enum.GetValues(typeof(LevelNames)))
        {
            Debug.Log("load info for " + levelName);
            // Enum values with no LevelInfo are skipped. A missing key loads as 0 stars or an
            // empty table, so a save with no level data resets every level.
            if (allLevelInfo.ContainsKey(levelName))
            {
                int stars = saveDict.GetValueOrDefault(levelName.ToString() + "Stars", 0);
                List<LevelHighScore> scores = saveDict.GetValueOrDefault(levelName.ToString() + "Scores", new List<LevelHighScore>());
                List<LevelHighScore> mutatorScores = saveDict.GetValueOrDefault(levelName.ToString() + "MutatorScores", new List<LevelHighScore>());

                List<LevelHighScore> coopScores = saveDict.GetValueOrDefault(levelName.ToString() + "CoopScores", new List<LevelHighScore>());
                List<LevelHighScore> coopMutatorScores = saveDict.GetValueOrDefault(levelName.ToString() + "CoopMutatorScores", new List<LevelHighScore>());

                allLevelInfo[levelName].LoadData(stars, scores, mutatorScores, coopScores, coopMutatorScores);
            }
        }
    }
    #endregion


    /// <summary>
    /// Returns the levels whose threshold lies above the old count and at or below the new count.
    /// Going from 3 to 6 stars returns Moai (4) and Great Pyramid (6). The list is empty when the
    /// count did not rise.
    /// </summary>
    public List<LevelNames> GetUnlockedLevels(int oldStarCount, int newStarCount)
    {
        List<LevelNames> unlockedLevels = new List<LevelNames>();

        if (newStarCount > oldStarCount)
        {
            foreach (LevelInfo levelInfo in allLevelInfo.Values)
            {
                if (levelInfo.starsToUnlock > oldStarCount && levelInfo.starsToUnlock <= newStarCount)
                {
                    unlockedLevels.Add(levelInfo.levelName);
                }
            }
        }

        return unlockedLevels;
    }

}
