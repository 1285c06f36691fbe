/// <summary>
/// Ties a hat to the level that awards it and the stars needed there. A hat unlocks once that level
/// is not locked and its earned stars reach the threshold; NullHat is always unlocked.
/// </summary>
public class HatInfo
{
	public HatInfo(HatID hatID, LevelNames ownerLevel, int starsToUnlock) 
	{
		this.hatID = hatID;
		this.ownerLevel = ownerLevel;
		this.starsToUnlock = starsToUnlock;
	}

	public bool IsUnlocked()
	{
		if(hatID == HatID.NullHat)
		{
			return true;
		}
		LevelInfo levelInfo = LevelModel.instance.allLevelInfo[this.ownerLevel];
		if(levelInfo.LevelLocked())
		{
			return false;
		}
		else
		{
			return (levelInfo.earnedStars >= this.starsToUnlock);
		}
	}

	public HatID hatID
	{
		get;
		private set;
	}

	public LevelNames ownerLevel
	{
		get;
		private set;
	}

	public int starsToUnlock
	{
		get;
		private set;
	}
}
