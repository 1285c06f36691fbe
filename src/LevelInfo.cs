/*
 * Holds one level's fixed data (enum name, display name, stars needed to unlock) and its progress:
 * earned stars and four high score tables for solo, mutator, co-op and co-op mutator play. Each
 * Add*Score method keeps its table sorted from highest to lowest and caps it at ten entries.
 * AddHighestScoreForStar raises the star rating from the three score thresholds and records how
 * many stars were just gained. LoadData replaces all progress at once from saved values.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelInfo
{
    /// <summary>
    /// Score thresholds for the star rating, checked from highest to lowest in
    /// AddHighestScoreForStar.
    /// </summary>
    public const int THREE_STAR_SCORE = 900;
    public const int TWO_STAR_SCORE = 700;
    public const int ONE_STAR_SCORE = 500;
    /// <summary>
    /// The highest number of entries any high score table keeps after an insert.
    /// </summary>
    private const int SCORE_LIST_LENGTH = 10;

    public LevelNames levelName { get; private set; }
    public string writtenLevelName { get; private set; }
    public int starsToUnlock { get; private set; }

    public int earnedStars { get; private set; }
    public List<LevelHighScore> highScores { get; private set; }

    public int newStars { get; private set; }

    /// <summary>
    /// The mutator and both co-op tables are only assigned by LoadData. The constructor creates
    /// just highScores, so the other three Add*Score methods need LoadData to have run first.
    /// </summary>
    public List<LevelHighScore> mutatorHighScores { get; private set; }

    public List<LevelHighScore> coopHighScores { get; private set; }
    public List<LevelHighScore> coopMutatorHighScores { get; private set; }


    public LevelInfo(LevelNames levelName, string writtenLevelName, int starsToUnlock)
    {
        this.levelName = levelName;
        this.writtenLevelName = writtenLevelName;
        this.starsToUnlock = starsToUnlock;

        earnedStars = 0;
        newStars = 0;

        highScores = new List<LevelHighScore>();
    }

    public void LoadData(int earnedStars, List<LevelHighScore> highScores, List<LevelHighScore> mutatorHighScores, List<LevelHighScore> coopHighScores, List<LevelHighScore> coopMutatorHighScores)
    {
        this.earnedStars = earnedStars;
        // The given lists are stored by reference, so the caller's lists and this level's tables
        // are the same objects afterwards.
        this.highScores = highScores;
        this.mutatorHighScores = mutatorHighScores;

        this.coopHighScores = coopHighScores;
        this.coopMutatorHighScores = coopMutatorHighScores;

        Debug.Log("loaded " + earnedStars + " stars and " + highScores.Count + " highscores");
    }


    /// <summary>
    /// Inserts before the first entry whose score is lower or equal, so a tie goes ahead of older
    /// equal scores. Adding 700 to [900, 700] gives [900, 700 (new), 700]. A score below every
    /// entry, or any score added to an empty table, goes at the end.
    /// </summary>
    public void AddScore(string name, int score)
    {
        bool insertedScore = false;
        for (int i = 0; i < highScores.Count; i++)
        {
            if (score >= highScores[i].score)
            {
                highScores.Insert(i, new LevelHighScore(name, score));
                insertedScore = true;
                break;
            }
        }

        if (!insertedScore)
        {
            highScores.Add(new LevelHighScore(name, score));
        }

        // Keeps only the first ten entries, so a new score lower than all ten in a full table is
        // added and then removed again.
        if (highScores.Count > SCORE_LIST_LENGTH)
        {
            highScores.RemoveRange(SCORE_LIST_LENGTH, highScores.Count - SCORE_LIST_LENGTH);
        }
    }

    /// <summary>
    /// Stars only ever rise. The highest tier is checked first, so one score can jump several
    /// stars: 1 earned plus a 950 score gives earnedStars 3 and newStars 2. newStars is 0 when the
    /// rating does not rise.
    /// </summary>
    public void AddHighestScoreForStar(int newHighestScore)
    {
        Debug.Log("Check star score: " + newHighestScore);
        newStars = 0;
        // Only one branch runs. A level already at 3 stars, or a score below 500, leaves newStars
        // at 0.
        if (earnedStars < 3 && newHighestScore >= THREE_STAR_SCORE)
        {
            Debug.Log("earned 3 stars");

            newStars = 3 - earnedStars;
            earnedStars = 3;
        }
        else if (earnedStars < 2 && newHighestScore >= TWO_STAR_SCORE)
        {
            Debug.Log("earned 2 stars");

            newStars = 2 - earnedStars;
            earnedStars = 2;
        }
        else if (earnedStars < 1 && newHighestScore >= ONE_STAR_SCORE)
        {
            Debug.Log("earned 1 stars");

            newStars = 1 - earnedStars;
            earnedStars = 1;
        }

    }

    /// <summary>
    /// Compares against the total stars over all levels in LevelModel, not this level's own stars.
    /// </summary>
    public bool LevelLocked()
    {
        return (LevelModel.instance.GetTotalEarnedStars() < starsToUnlock);
    }

    /// <summary>
    /// Same insertion and trimming as AddScore, applied to the mutator table.
    /// </summary>
    public void AddMutatorScore(string name, int score)
    {
        bool insertedScore = false;
        for (int i = 0; i < mutatorHighScores.Count; i++)
        {
            if (score >= mutatorHighScores[i].score)
            {
                mutatorHighScores.Insert(i, new LevelHighScore(name, score));
                insertedScore = true;
                break;
            }
        }

        if (!insertedScore)
        {
            mutatorHighScores.Add(new LevelHighScore(name, score));
        }

        if (mutatorHighScores.Count > SCORE_LIST_LENGTH)
        {
            mutatorHighScores.RemoveRange(SCORE_LIST_LENGTH, mutatorHighScores.Count - SCORE_LIST_LENGTH);
        }
    }

    public void AddCoopScore(string name, int score)
    {
        bool insertedScore = false;
        for (int i = 0; i < coopHighScores.Count; i++)
        {
            if (score >= coopHighScores[i].score)
            {
                coopHighScores.Insert(i, new LevelHighScore(name, score));
                insertedScore = true;
                break;
            }
        }

        if (!insertedScore)
        {
            coopHighScores.Add(new LevelHighScore(name, score));
        }

        if (coopHighScores.Count > SCORE_LIST_LENGTH)
        {
            coopHighScores.RemoveRange(SCORE_LIST_LENGTH, coopHighScores.Count - SCORE_LIST_LENGTH);
        }
    }

    public void AddCoopMutatorScore(string name, int score)
    {
        bool insertedScore = false;
        for (int i = 0; i < coopMutatorHighScores.Count; i++)
        {
            if (score >= coopMutatorHighScores[i].score)
            {
                coopMutatorHighScores.Insert(i, new LevelHighScore(name, score));
                insertedScore = true;
                break;
            }
        }

        if (!insertedScore)
        {
            coopMutatorHighScores.Add(new LevelHighScore(name, score));
        }

        if (coopMutatorHighScores.Count > SCORE_LIST_LENGTH)
        {
            coopMutatorHighScores.RemoveRange(SCORE_LIST_LENGTH, coopMutatorHighScores.Count - SCORE_LIST_LENGTH);
        }
    }
}
