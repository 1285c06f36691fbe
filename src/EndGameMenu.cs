/*
 * Shows the results of a finished level. Initialize builds one row per score and takes index 0 as
 * the winner and top score. When at most two scores were given, it shows the level's best local
 * score with a friends tab. It then grows the foreground stars that score reached, tints the
 * background stars by ownership and starts the unlock notices. Start parks the notice offscreen
 * and keeps Continue disabled until at least 3 s have passed and doingUnlocks is false. Friends
 * scores arrive later through SetFriendsScores, and ToggleFriendsTabs switches between the cached
 * local and friends values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndGameMenu : FullScreenMenu
{
    /// <summary>
    /// One player's name and raw score; the score is formatted for display with
    /// ScaryWizardTome.GetScoreFromInt.
    /// </summary>
    public struct FinalScorePairing
    {
        public string name;
        public int score;
        public FinalScorePairing(string iName, int iScore)
        {
            name = iName;
            score = iScore;
        }
    }

    public Button ContinueButton;
    public RectTransform scoreListParent;

    public GameObject listItemPrefab;

    //ScoreListText
    public Text ScoreListLabel;

    //Trophy sprites
    public Sprite goldTrophy;
    public Sprite silverTrophy;
    public Sprite bronzeTrophy;
    public Sprite woodTrophy;


    //Stars
    public Image starBG1;
    public Image starBG2;
    public Image starBG3;

    public GameObject starFG1;
    public GameObject starFG2;
    public GameObject starFG3;

    //Highscore text
    public Text highScoreText;

    //time per star 
    float starInTime = 0.35f;

    //colors for BG stars
    public Color starAlreadyOwnedColor;
    public Color starNotOwnedColor;
    
    //regular panel
    public GameObject topScoreContainer;
    public Text topScoreLabelLocal;
    public Text topScoreLabelFriends;

    public Text topScoreNameText;
    public Text topScoreScoreText;

    public Color bgGray;
    public Color textGray;
    public Color textBlack;
    public Color bgWhite;

    public Image friendsBG;
    public Image localBG;

    public Button continueButton;
    public Button toggleButton;

    /// <summary>
    /// Placeholders that stay until SetFriendsScores gets a non-empty list.
    /// </summary>
    string friendName = "...";
    string friendScore = "...";

    /// <summary>
    /// false means the panel shows local scores.
    /// </summary>
    bool showFriends = false;

    string localName;
    string localScore;

    //for calling back
    LevelNames myLevel;
    /// <summary>
    /// Level and mode this screen was set up for; SetFriendsScores drops callbacks for any other
    /// pair.
    /// </summary>
    bool myIsCoop;


    //For unlock animation
    public RectTransform unlockedContainerTransform;
    public Image unlockedImage;
    public Text unlockedText;

    /// <summary>
    /// Set by DoUnlockSequence and polled by WaitAndEnableContinueButton.
    /// </summary>
    bool doingUnlocks = false;

    Vector2 unlockedContainerIn = new Vector2(0, 75);
    /// <summary>
    /// The hidden spot is 400 units below unlockedContainerIn, and both notice animations move
    /// between these two points.
    /// </summary>
    float unlockedMovementMagnitude = 400;

    protected override void Start()
    {
        base.Start();

        unlockedContainerTransform.anchoredPosition = unlockedContainerIn + unlockedMovementMagnitude * Vector2.down;

        ContinueButton.interactable = false;

        StartCoroutine(WaitAndEnableContinueButton());

    }

    IEnumerator WaitAndEnableContinueButton()
    {
        yield return new WaitForSeconds(3.0f);

        // For example, a 3-star level with two unlocks keeps Continue off for roughly 1.05 + 2 ×
        // 2.1 = 5.25 s once the sequence starts.
        while (doingUnlocks)
        {
            yield return null;
        }

        ContinueButton.interactable = true;
        MenuSystem.instance.HighlightAnyButton(this);
    }



    public void Initialize(LevelNames currentLevel, List<FinalScorePairing> orderedScoreList, int previousLevelStars, int previousTotalStars)
    {
        myLevel = currentLevel;
        myIsCoop = MultiplayerController.instance.isCooperativeMode;

        if(orderedScoreList.Count == 1)
        {
            ScoreListLabel.text = "Score";
        }
        else
        {
            ScoreListLabel.text = "Scores";
        }

        //let the world know who won the last game
        if(orderedScoreList.Count > 1)
        {
            // Only games with more than one score record a winner.
            MultiplayerController.instance.SetLastWinner(orderedScoreList[0].name);
        }
        

        for (int i = 0; i < orderedScoreList.Count; i++)
        {
            //instantiate something
            GameObject listItemGO = Instantiate(listItemPrefab);

            // worldPositionStays false keeps the prefab's local layout, and SetAsLastSibling keeps
            // the rows in list order.
            listItemGO.transform.SetParent(scoreListParent, false);
            listItemGO.transform.SetAsLastSibling();

            EndGameScoreListItem li = listItemGO.GetComponent<EndGameScoreListItem>();

            li.nameText.text = orderedScoreList[i].name;
            li.scoreText.text = ScaryWizardTome.GetScoreFromInt(orderedScoreList[i].score);

            // With two or more scores, ranks 1–3 get gold, silver and bronze and the rest get
            // wood; a single row hides its trophy.
            if (orderedScoreList.Count > 1)
            {
                if (i == 0)
                {
                    li.trophyImage.sprite = goldTrophy;
                }
                else if (i == 1)
                {
                    li.trophyImage.sprite = silverTrophy;
                }
                else if (i == 2)
                {
                    li.trophyImage.sprite = bronzeTrophy;
                }
                else
                {
                    li.trophyImage.sprite = woodTrophy;
                }
            }
            else
            {
                li.trophyImage.gameObject.SetActive(false);
            }

        }

        // The list must be non-empty, because index 0 drives the stars and the highscore text.
        int highestScore = orderedScoreList[0].score;

        //deal with stars    
        LevelInfo currentLevelInfo = LevelModel.instance.allLevelInfo[currentLevel];



        //If no one will post to STEAM again, turn off the STEAM panel
        if (orderedScoreList.Count > 2)
        {
            // Three or more scores hide the top-score panel, and Continue loses its up link so it
            // can't target the hidden toggle.
            topScoreContainer.SetActive(false);

            // Navigation is a struct, so the edited copy must be assigned back for the change to
            // apply.
            UnityEngine.UI.Navigation nav = continueButton.navigation;
            nav.selectOnUp = null;
            continueButton.navigation = nav;
        }
        else
        {
            topScoreContainer.SetActive(true);
            topScoreContainer.transform.SetAsLastSibling();

            UnityEngine.UI.Navigation nav = continueButton.navigation;
            nav.selectOnUp = toggleButton;
            continueButton.navigation = nav;


            List<LevelHighScore> highscoreList;

            // Co-op and competitive modes keep separate highscore lists.
            if (MultiplayerController.instance.isCooperativeMode)
            {
                highscoreList = currentLevelInfo.coopHighScores;
            }
            else
            {
                highscoreList = currentLevelInfo.highScores;
            }
            

            if (highscoreList.Count > 0)
            {
                topScoreNameText.text = highscoreList[0].name;
                topScoreScoreText.text = ScaryWizardTome.GetScoreFromInt(highscoreList[0].score);

                // Cached so ToggleFriendsTabs can restore the local values; an empty list shows
                // "..." instead.
                localName = highscoreList[0].name;
                localScore = ScaryWizardTome.GetScoreFromInt(highscoreList[0].score);
            }
            else
            {
                topScoreNameText.text = "...";
                topScoreScoreText.text = "...";

                localName = "...";
                localScore = "...";
            }

            // Without Steam info the friends tab is hidden and ToggleFriendsTabs does nothing, so
            // the panel stays on local scores.
            if (!SteamModel.instance.initializedWithSteamInfo)
            {
                friendsBG.gameObject.SetActive(false);

                topScoreLabelLocal.text = "Top Scores";
            }


            //set callback
            SteamModel.instance.EstablishLeaderboardCallback(myLevel, myIsCoop, SetFriendsScores);



        }

        highScoreText.text = ScaryWizardTome.GetScoreFromInt(highestScore);

        
        starFG1.gameObject.SetActive(false);
        starFG2.gameObject.SetActive(false);
        starFG3.gameObject.SetActive(false);
        // The checks run from the highest bar down, so a three-star score starts all three stars,
        // at 0.1, 0.45 and 0.8 s.
        if (highestScore >= LevelInfo.THREE_STAR_SCORE)
        {
            StartCoroutine(ActivateStar(starFG1, 0.1f, SoundEnum.Star1));
            StartCoroutine(ActivateStar(starFG2, 0.1f + starInTime, SoundEnum.Star2));
            StartCoroutine(ActivateStar(starFG3, 0.1f + starInTime + starInTime, SoundEnum.Star3));
        }
        else if(highestScore >= LevelInfo.TWO_STAR_SCORE)
        {
            StartCoroutine(ActivateStar(starFG1, 0.1f, SoundEnum.Star1));
            StartCoroutine(ActivateStar(starFG2, 0.1f + starInTime, SoundEnum.Star2));
        }
        else if (highestScore >= LevelInfo.ONE_STAR_SCORE)
        {
            StartCoroutine(ActivateStar(starFG1, 0.1f, SoundEnum.Star1));
        }

        //colorize BG
        if(currentLevelInfo.earnedStars == 3)
        {
            //can't earn any!
            if (currentLevelInfo.newStars == 3)
            {
                // Across these branches, for newStars from 0 to earnedStars, the first earnedStars
                // − newStars slots get starAlreadyOwnedColor and every other slot gets
                // starNotOwnedColor. For example, 3 earned with 1 new gives owned, owned, not
                // owned. With 3 earned, any newStars other than 1–3 marks all three slots as
                // owned.
                starBG1.color = starNotOwnedColor;
                starBG2.color = starNotOwnedColor;
                starBG3.color = starNotOwnedColor;
            }
            else if(currentLevelInfo.newStars == 2)
            {
                starBG1.color = starAlreadyOwnedColor;
                starBG2.color = starNotOwnedColor;
                starBG3.color = starNotOwnedColor;
            }
            else if(currentLevelInfo.newStars == 1)
            {
                starBG1.color = starAlreadyOwnedColor;
                starBG2.color = starAlreadyOwnedColor;
                starBG3.color = starNotOwnedColor;
            }
            else
            {
                starBG1.color = starAlreadyOwnedColor;
                starBG2.color = starAlreadyOwnedColor;
                starBG3.color = starAlreadyOwnedColor;
            }
        }
        else if(currentLevelInfo.earnedStars == 2)
        {
            starBG3.color = starNotOwnedColor;

            if (currentLevelInfo.newStars == 2)
            {
                starBG1.color = starNotOwnedColor;
                starBG2.color = starNotOwnedColor;
            }
            else if (currentLevelInfo.newStars == 1)
            {
                starBG1.color = starAlreadyOwnedColor;
                starBG2.color = starNotOwnedColor;
            }
            else
            {
                starBG1.color = starAlreadyOwnedColor;
                starBG2.color = starAlreadyOwnedColor;
            }
        }
        else if(currentLevelInfo.earnedStars == 1)
        {
            starBG3.color = starNotOwnedColor;
            starBG2.color = starNotOwnedColor;

            if (currentLevelInfo.newStars == 1)
            {
                starBG1.color = starNotOwnedColor;
            }
            else
            {
                starBG1.color = starAlreadyOwnedColor;
            }
        }
        else
        {
            starBG3.color = starNotOwnedColor;
            starBG2.color = starNotOwnedColor;
            starBG1.color = starNotOwnedColor;
        }


        //check for achievements and activate them if need be
        int totalStarsNow = LevelModel.instance.GetTotalEarnedStars();
        int levelStarsNow = currentLevelInfo.earnedStars;

        List<LevelNames> unlockedLevels = LevelModel.instance.GetUnlockedLevels(previousTotalStars, totalStarsNow);
        // Unlocks come from the star totals before this game (passed in by the caller) and after
        // it; hats may also depend on the newly unlocked levels.
        List<HatID> unlockedHats = HatModel.instance.GetNewHats(unlockedLevels, currentLevelInfo.levelName, previousLevelStars, levelStarsNow);

        Debug.Log(" Old stars total " + previousTotalStars + " New stars total " + totalStarsNow);
        Debug.Log(" Old stars level " + previousLevelStars + " New stars level " + levelStarsNow);

        foreach (LevelNames level in unlockedLevels)
        {
            Debug.Log("Unlocked level: " + level);
        }

        foreach (HatID hat in unlockedHats)
        {
            Debug.Log("Unlocked hat: " + hat);
        }


        StartCoroutine(DoUnlockSequence(currentLevelInfo.earnedStars, unlockedLevels, unlockedHats));


    }


    IEnumerator DoUnlockSequence(int stars, List<LevelNames> unlockedLevels, List<HatID> unlockedHats)
    {
        doingUnlocks = true;
        if (stars > 0)
        {
            // Waits 0.35 s per earned star in real time before the first notice; for example, 2
            // stars give a 0.7 s wait.
            yield return new WaitForSecondsRealtime(stars * starInTime);
        }

        foreach (LevelNames level in unlockedLevels)
        {

            LevelInfo info = null;
            // Levels absent from allLevelInfo get no notice.
            LevelModel.instance.allLevelInfo.TryGetValue(level, out info);

            if (info != null)
            {
                unlockedText.text = "Unlocked " + info.writtenLevelName;
                unlockedImage.sprite = Resources.Load<Sprite>("Images/LevelSelectSprites/" + level.ToString());

                // Waiting on the nested coroutine plays the notices one after another instead of
                // overlapping them.
                yield return StartCoroutine(DoSingleUnlockAnimation());
            }
        }

        foreach (HatID hat in unlockedHats)
        {
            unlockedText.text = "Unlocked " + Hat.GetHatName(hat);
            Sprite hatImage = Resources.Load<Sprite>("Images/Hats/" + hat.ToString());
            if (hatImage != null)
            {
                unlockedImage.sprite = hatImage;
            }
            else
            {
                // A missing hat sprite falls back to the NullHat image.
                unlockedImage.sprite = Resources.Load<Sprite>("Images/Hats/NullHat");
            }

            yield return StartCoroutine(DoSingleUnlockAnimation());
        }

        // This runs even when nothing was unlocked, so the container ends inactive either way.
        unlockedContainerTransform.gameObject.SetActive(false);

        doingUnlocks = false;
    }


    IEnumerator DoSingleUnlockAnimation()
    {
        // Each notice takes 0.5 s to slide in, holds for 1.1 s and takes 0.5 s to slide out, all
        // on unscaled time, so it still runs with Time.timeScale at 0.
        float inTime = 0.5f;

        float timer = 0;

        unlockedContainerTransform.anchoredPosition = unlockedContainerIn + unlockedMovementMagnitude * Vector2.down;

        AudioController.instance.PlaySound(SoundEnum.Unlock, transform.position, AudioGroupEnum.UI, 0.75f);

        while (timer < inTime)
        {
            timer += Time.unscaledDeltaTime;

            yield return null;

            // percent falls from 1 toward 0, shrinking the offset below the resting spot through
            // Easing.Quadratic.Out; the line after the loop snaps the notice exactly into place.
            float percent = (1 - (timer / inTime));

            unlockedContainerTransform.anchoredPosition = unlockedContainerIn + Easing.Quadratic.Out(percent) * unlockedMovementMagnitude * Vector2.down;
        }

        unlockedContainerTransform.anchoredPosition = unlockedContainerIn;

        yield return new WaitForSecondsRealtime(1.1f);

        timer = 0;

        while (timer < inTime)
        {
            timer += Time.unscaledDeltaTime;

            yield return null;

            float percent = (timer / inTime);

            // A negative magnitude times Vector2.up points down, so the notice drops back to its
            // hidden spot.
            unlockedContainerTransform.anchoredPosition = unlockedContainerIn + Easing.Quadratic.In(percent) * -unlockedMovementMagnitude * Vector2.up;
        }

        unlockedContainerTransform.anchoredPosition = unlockedContainerIn + unlockedMovementMagnitude * Vector2.down;

        yield return null;
    }


    IEnumerator ActivateStar(GameObject star, float waitTime, SoundEnum starSound)
    {
        yield return new WaitForSeconds(waitTime);

        float timer = 0;

        star.SetActive(true);

        star.transform.localScale = Vector3.zero;

        // The star makes one full turn while scaling from 0 to 1 over starInTime; percent can pass
        // 1 on the last pass, so scale and rotation are reset after the sound.
        while (timer <= starInTime)
        {
            timer += MenuSystem.instance.uiDeltaTime;

            float percent = timer / starInTime;

            star.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, percent);
            star.transform.localRotation = Quaternion.AngleAxis(percent * 360.0f, Vector3.forward);

            yield return null;
        }

        AudioController.instance.PlaySound(starSound, transform.position, AudioGroupEnum.UI, 0.75f);

        star.transform.localScale = Vector3.one;
        star.transform.localRotation = Quaternion.identity;
    }

    public void ContinueButtonPressed()
    {
        MenuSystem.instance.SwitchToMenu(FullScreenMenus.exitGame);
    }

    public void SetFriendsScores(LevelNames whichLevel, bool cooperative, List<LevelHighScore> scores)
    {
        // A late answer for another level or mode can't overwrite this screen's values.
        if(whichLevel != myLevel || cooperative != myIsCoop)
        {
            return;
        }

        Debug.Log("received callback for  " + whichLevel + " is coop: " + cooperative + ", with " + scores.Count + " entries.");


        // An empty list keeps the previous values, which are "..." at first.
        if (scores.Count > 0)
        {
            friendName = scores[0].name;
            friendScore = ScaryWizardTome.GetScoreFromInt(scores[0].score);
        }

        
        

        //do the sets
        if (showFriends)
        {
            // The values are shown at once only while the friends tab is open; otherwise the next
            // toggle shows them.
            topScoreNameText.text = friendName;
            topScoreScoreText.text = friendScore;
        }

    }


    public void ToggleFriendsTabs()
    {
        if (!SteamModel.instance.initializedWithSteamInfo)
        {
            return;
        }

        // Each switch swaps which label and background are highlighted, and shows the cached name
        // and score of the chosen tab.
        showFriends = !showFriends;
        if (showFriends)
        {
            topScoreLabelLocal.color = textGray;
            topScoreLabelFriends.color = textBlack;

            topScoreNameText.text = friendName;
            topScoreScoreText.text = friendScore;

            friendsBG.color = bgWhite;
            localBG.color = bgGray;
        }
        else
        {
            topScoreLabelLocal.color = textBlack;
            topScoreLabelFriends.color = textGray;

            topScoreNameText.text = localName;
            topScoreScoreText.text = localScore;

            friendsBG.color = bgGray;
            localBG.color = bgWhite;
        }
    }


    
}
