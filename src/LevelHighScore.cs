using System;

/// <summary>
/// One entry of a score table. isOnlineAndIsPlayer marks the player's own entry in a Steam list.
/// </summary>
[Serializable]
public class LevelHighScore
{
    public string name;
    public int score;
    public bool isOnlineAndIsPlayer;

    public LevelHighScore(string name, int score)
    {
        this.name = name;
        this.score = score;
    }
}
