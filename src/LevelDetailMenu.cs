/*
 * Fills a full-screen detail panel for one level from the level model: its name, preview sprite,
 * up to five local high scores, earned stars and the three hats those stars unlock. Initialize
 * must run first, because it stores the level and co-op flag that SelectLevel and SetFriendsScores
 * read. When the Steam model is initialized, friends' scores arrive later through the
 * SetFriendsScores callback. Otherwise the friends tab is hidden and ToggleScoresList no longer
 * switches between the local and friends groups.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelDetailMenu : FullScreenMenu {
#region UI Elements
// The image of the current level
public Image levelImage;

// the name of the current level
public Text levelName;

// The 3 different star groups
public GameObject unlockedStarGroup;
/// <summary>
/// Foreground star objects; Initialize turns on the first N of them for N earned stars.
/// </summary>
public GameObject starFG1;
public GameObject starFG2;
public GameObject starFG3;

// the 3 different hat images
public Image hat1;
public Image hat2;
public Image hat3;

// The locks that lay over the hats
public GameObject lock1;
public GameObject lock2;
public GameObject lock3;

// UI for my highscores
public GameObject localGroup;
public Text localScoreListTitle;
public Text localScoreLsitFriendsTitle;
/// <summary>
/// Five-row local table; Initialize indexes entries 0 to 4, so each of these lists needs at least
/// five elements.
/// </summary>
public List<Text> scoreNames;
public List<Text> scores;

// UI for my steam highscores
public GameObject friendsGroup;
public Text friendsScoreListTitle;
public Text friendsScoreLsitFriendsTitle;
/// <summary>
/// Five-row friends table, filled by SetFriendsScores with the same indexing, so these lists also
/// need at least five elements.
/// </summary>
public List<Text> friendsScoreNames;
public List<Text> friendScores;
/// <summary>
/// Row backgrounds, tinted pink for an entry flagged isOnlineAndIsPlayer and white otherwise.
/// </summary>
public List<Image> friendScoresBG;

public Color pink;
public Color white;
#endregion

/// <summary>
/// Set by Initialize and compared against each incoming leaderboard callback.
/// </summary>
public LevelNames myLevel { get; protected set; }
/// <summary>
/// Set only when Steam info is unavailable; while true, ToggleScoresList does nothing.
/// </summary>
bool friendsDisabled;
/// <summary>
/// Co-op flag captured at Initialize, so a later mode change does not alter which callback results
/// this menu accepts.
/// </summary>
public bool myIsCoop { get; protected set; }

public void Initialize(LevelNames level) {
	myLevel = level;
	myIsCoop = Singleton<MultiplayerController>.instance.isCooperativeMode;

	// Get the actual level info
	LevelInfo myLevelInfo = null;
	// TryGetValue leaves myLevelInfo null for an unknown level, which is caught below after the
	// titles are set.
	Singleton<LevelModel>.instance.allLevelInfo.TryGetValue(myLevel, out myLevelInfo);

	// Set the title text
	localScoreListTitle.text        = Singleton<MultiplayerController>.instance.isCooperativeMode ? "Local Top Co-op Scores" : "Local Top Scores";
	friendsScoreListTitle.text      = Singleton<MultiplayerController>.instance.isCooperativeMode ? "Local Top Co-op Scores" : "Local Top Scores";
	localScoreLsitFriendsTitle.text = Singleton<MultiplayerController>.instance.isCooperativeMode ? "Friends' Top Co-op Scores" : "Friends' Top Scores";
	friendsScoreLsitFriendsTitle.text = Singleton<MultiplayerController>.instance.isCooperativeMode ? "Friends' Top Co-op Scores" : "Friends' Top Scores";

	// The titles above are written even when the info is missing; everything after this point
	// needs the info.
	if(myLevelInfo == null)
	{
		Debug.LogError("Information for this menu doesn't exist!");
		return;
	}

	// - - - THE LEVEL SECTION - - -

	// Set the UI Text and sprite
	levelName.text = myLevelInfo.writtenLevelName;
	// The preview sprite is found by the enum name under Resources, e.g. a level value named Foo
	// loads Images/LevelSelectSprites/Foo.
	levelImage.sprite = Resources.Load<Sprite>("Images/LevelSelectSprites/" + level.ToString());

	// - - - HIGH SCORES SECION - - -

	// Initialize our scores
	List<LevelHighScore> highScoreListToDraw = Singleton<MultiplayerController>.instance.isCooperativeMode ? myLevelInfo.coopHighScores : myLevelInfo.highScores;

	// Always fills five rows: with three stored scores, rows 0-2 show name and formatted score and
	// rows 3-4 show placeholders. Friends' rows are reset to placeholders until the leaderboard
	// callback fills them.
	for(int i = 0; i < 5; ++i)
	{
		if(i < highScoreListToDraw.Count)
		{
			scoreNames[i].text = highScoreListToDraw[i].name;
			scores[i].text = ScaryWizardTome.GetScoreFromInt(highScoreListToDraw[i].score);
		}
		else
		{
			scoreNames[i].text = "...";
			scores[i].text = "...";
		}
		friendsScoreNames[i].text = "...";
		friendScores[i].text = "...";
	}

	// - - - THE STAR GROUP - - - 
	if(myLevelInfo.earnedStars == 0)
	{
		// Shows one star object per earned star; a count outside 0 to 3 matches no branch and
		// leaves all three as they were.
		starFG1.SetActive(false);
		starFG2.SetActive(false);
		starFG3.SetActive(false);
	}
	else if(myLevelInfo.earnedStars == 1)
	{
		starFG1.SetActive(true);
		starFG2.SetActive(false);
		starFG3.SetActive(false);
	}
	else if(myLevelInfo.earnedStars == 2)
	{
		starFG1.SetActive(true);
		starFG2.SetActive(true);
		starFG3.SetActive(false);
	}
	else if(myLevelInfo.earnedStars == 3)
	{
		starFG1.SetActive(true);
		starFG2.SetActive(true);
		starFG3.SetActive(true);
	}

	// - - - THE HATS - - -
	List<HatInfo> hats = Singleton<HatModel>.instance.GetLevelHats(level);

	// Each hat goes into the slot matching its starsToUnlock; values outside 1 to 3 are ignored,
	// and a later hat with the same threshold overwrites an earlier one. With 2 earned stars,
	// slots 1 and 2 show unlocked at full color while slot 3 keeps its lock at half alpha.
	foreach(HatInfo h in hats)
	{
		if(h.starsToUnlock == 1)
		{
			// A missing sprite for the hat ID falls back to the NullHat image.
			Sprite s = Resources.Load<Sprite>("Images/Hats/" + h.hatID.ToString());
			if(s != null)
			{
				hat1.sprite = s;
			}
			else
			{
				hat1.sprite = Resources.Load<Sprite>("Images/Hats/NullHat");
			}

			if(myLevelInfo.earnedStars >= 1)
			{
				lock1.SetActive(false);
				hat1.color = Color.white;
			}
			else
			{
				lock1.SetActive(true);
				hat1.color = new Color(1, 1, 1, 0.5f);
			}
		}
		else if(h.starsToUnlock == 2)
		{
			Sprite s = Resources.Load<Sprite>("Images/Hats/" + h.hatID.ToString());
			if(s != null)
			{
				hat2.sprite = s;
			}
			else
			{
				hat2.sprite = Resources.Load<Sprite>("Images/Hats/NullHat");
			}

			if(myLevelInfo.earnedStars >= 2)
			{
				lock2.SetActive(false);
				hat2.color = Color.white;
			}
			else
			{
				lock2.SetActive(true);
				hat2.color = new Color(1, 1, 1, 0.5f);
			}
		}
		else if(h.starsToUnlock == 3)
		{
			Sprite s = Resources.Load<Sprite>("Images/Hats/" + h.hatID.ToString());
			if(s != null)
			{
				hat3.sprite = s;
			}
			else
			{
				hat3.sprite = Resources.Load<Sprite>("Images/Hats/NullHat");
			}

			if(myLevelInfo.earnedStars >= 3)
			{
				lock3.SetActive(false);
				hat3.color = Color.white;
			}
			else
			{
				lock3.SetActive(true);
				hat3.color = new Color(1, 1, 1, 0.5f);
			}
		}
	}

	// If steam isn't on, let's get out of here
	if(Singleton<SteamModel>.instance.initializedWithSteamInfo == true)
	{
		// Registers SetFriendsScores as the leaderboard callback for this level and mode.
		GetReadyForFriendsInfo();
	}
	else
	{
		DisableFriendsTab ();
	}
}

/// <summary>
/// Hides the parent of the friends-title text and drops "Local" from the local list title, since no
/// friends list is left to tell it apart from.
/// </summary>
private void DisableFriendsTab() {
	friendsDisabled = true;
	localScoreLsitFriendsTitle.transform.parent.gameObject.SetActive(false);
	localScoreListTitle.text = Singleton<MultiplayerController>.instance.isCooperativeMode ? "Top Co-op Scores" : "Top Scores";
}

private void GetReadyForFriendsInfo() {
	Singleton<SteamModel>.instance.EstablishLeaderboardCallback(myLevel, myIsCoop, SetFriendsScores);
}

public void SetFriendsScores(LevelNames whichLevel, bool cooperative, List<LevelHighScore> scores) {
	// Results for another level or mode are dropped, so a late callback from an earlier Initialize
	// cannot overwrite the current view.
	if(whichLevel != myLevel || cooperative != myIsCoop) {
		return;
	}

	Debug.Log("received callback for  " + whichLevel.ToString() + " is coop: " + cooperative + ", with " + scores.Count + " entries.");

	// Same five-row layout as the local table; empty rows also reset their background to white, so
	// a tint from an earlier fill does not remain.
	for(int i = 0; i < 5; ++i)
	{
		if(i < scores.Count)
		{
			friendsScoreNames[i].text = scores[i].name;
			friendScores[i].text      = ScaryWizardTome.GetScoreFromInt(scores[i].score);
			if(scores[i].isOnlineAndIsPlayer)
			{
				friendScoresBG[i].color = pink;
			}
			else
			{
				friendScoresBG[i].color = white;
			}
		}
		else
		{
			friendsScoreNames[i].text       = "...";
			friendScores[i].text            = "...";
			friendScoresBG[i].color         = white;
		}
	}
}

public void ToggleScoresList() {
	if(friendsDisabled == true) {
		return;
	}

	// activeInHierarchy is false whenever localGroup or any of its parents is inactive, so in that
	// case this branch shows the local group.
	if(localGroup.activeInHierarchy == true)
	{
		localGroup.SetActive(false);
		friendsGroup.SetActive(true);
	}
	else
	{
		localGroup.SetActive(true);
		friendsGroup.SetActive(false);
	}
}

public void SelectLevel()
{
	// Get the actual level info
	LevelInfo myLevelInfo = null;
	// Re-reads the level info rather than keeping it from Initialize; missing info or a locked
	// level stops here before EnterLevel.
	Singleton<LevelModel>.instance.allLevelInfo.TryGetValue(myLevel, out myLevelInfo);
	
	// Let's check if this level is locked, we can't start it.
	if(myLevelInfo == null || myLevelInfo.LevelLocked() ==  true)
	{
		Debug.Log("Can't start level : " + myLevel);
		return;
	}

	Debug.Log("Start level : " + myLevel);

	Singleton<GameController>.instance.EnterLevel(myLevel);
}
}
