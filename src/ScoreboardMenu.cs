/*
 * Builds and updates a per-player scoreboard. Initialize must run before the other methods. It
 * creates one prefab row per registered player, or a single "Team" row keyed 0 in cooperative
 * mode. Callers then fill in round scores with SetScore and totals with UpdateTotal.
 * UpdateForTrophy moves trophy icons to the current leaders with a short timed animation, and
 * continue presses are handed to ContinueButtonPressedDelegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScoreboardMenu : FullScreenMenu
{
    private const bool DISPLAY_TOTAL_SCORE = true;
    public GameObject scoreboardRowPrefab;

    public Action<ScoreboardMenu> ContinueButtonPressedDelegate;
    
    /// <summary>
    /// Rows keyed by player index. Initialize adds keys 0 to count-1 in order, and UpdateForTrophy
    /// relies on this when it reads rows by counting up from 0.
    /// </summary>
    private Dictionary<int,ScoreboardRow> scoreboardRows;

    public GameObject totalContainer;
    public MenuItemTextPair totalText;

    int mostPlayer = -1;
    float mostTotal = 0;

    protected override void Start()
    {
        base.Start();
    }

    public void Initialize(){
        scoreboardRows = new Dictionary<int, ScoreboardRow>();
        if (Singleton<MultiplayerController>.instance.isCooperativeMode){
            AddRow(0,"Team");
        }else{
            for (int i = 0 ; i < Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount() ; i++){
                AddRow(i, Singleton<MultiplayerController>.instance.registeredPlayers[i].playerName);
            }
        }
    }

    private void AddRow(int playerID, string playerName){
        GameObject newRow = GameObject.Instantiate(scoreboardRowPrefab);
        newRow.transform.SetParent(transform, false);
        // The new row is the last child here; moving it to childCount-2 keeps the previous last
        // child at the bottom. Example: [header, footer] becomes [header, row0, footer], and the
        // next call gives [header, row0, row1, footer].
        newRow.transform.SetSiblingIndex(transform.childCount - 2);
        ScoreboardRow row = newRow.GetComponent<ScoreboardRow>();
        row.Initialize(playerName); 
        scoreboardRows.Add(playerID, row);
        // Trophy starts hidden, so the first UpdateForTrophy finds no current holders.
        row.trophyImage.SetActive(false);
    }

    public void UpdateTotal(int player, int total){
        // Throws if player has no row, for example any player other than 0 in cooperative mode.
        scoreboardRows[player].totalText.text.text = ScaryWizardTome.GetScoreFromInt(total);
    }


    public void UpdateForTrophy(Dictionary<int,int> playerScores){
        // Trophies are used only in versus mode with more than one player; otherwise nothing
        // happens.
        if (!Singleton<MultiplayerController>.instance.isCooperativeMode && Singleton<MultiplayerController>.instance.GetRegisteredPlayerCount() > 1){
            List<int> currTrophyPlayers = new List<int>();
            for (int i = 0 ; i < scoreboardRows.Keys.Count ; i ++){
                if (scoreboardRows[i].trophyImage.activeInHierarchy || scoreboardRows[i].trophyImage.activeSelf){
                    currTrophyPlayers.Add(i);
                }
            }

            int highScore = -1;
            List<int> newHighScorePlayers = new List<int>();
            // Collects every player tied for the top score. playerScores is read by keys 0 to
            // Count-1, and highScore starts at -1, so any score of 0 or more beats it.
            for (int i = 0 ; i < playerScores.Keys.Count ; i ++){
                if (playerScores[i] > highScore){
                    newHighScorePlayers.Clear();
                    newHighScorePlayers.Add(i);
                    highScore = playerScores[i];
                }else if (playerScores[i] == highScore){
                    newHighScorePlayers.Add(i);
                }
            }

            // handle duplicates
            for (int i = newHighScorePlayers.Count - 1 ; i >= 0 ; i --){
                if (currTrophyPlayers.Contains(newHighScorePlayers[i])){
                    currTrophyPlayers.Remove(newHighScorePlayers[i]);
                    newHighScorePlayers.RemoveAt(i);
                }
            }

            StartCoroutine(DoTrophyAnimation(currTrophyPlayers, newHighScorePlayers));
        }

    }

    IEnumerator DoTrophyAnimation(List<int> removeFromPlayers, List<int> addToPlayers){
        // Removals show at 0.5 s, with a second 0.5 s wait only if something was removed.
        // Additions therefore appear at 1.0 s after removals, or at 0.5 s when there were none.
        yield return new WaitForSeconds(0.5f);
        if (removeFromPlayers.Count > 0){
            AudioController.instance.PlaySound(SoundEnum.MenuPop, Vector2.zero, AudioGroupEnum.UI, 0.3f, false);
            for (int i = 0 ; i < removeFromPlayers.Count ; i ++){
                scoreboardRows[removeFromPlayers[i]].trophyImage.SetActive(false);
            }
            yield return new WaitForSeconds(0.5f);
        }

        if (addToPlayers.Count > 0){
            AudioController.instance.PlaySound(SoundEnum.Star2, Vector2.zero, AudioGroupEnum.UI, 1f, false);
            for (int i = 0 ; i < addToPlayers.Count ; i ++){
                scoreboardRows[addToPlayers[i]].trophyImage.SetActive(true);
            }
        }
        
    }


    public void SetScore(int player, int round, int score){
        if (scoreboardRows.ContainsKey(player)){
            ScoreboardRow row = scoreboardRows[player];
            // A round beyond the row's score cards is silently ignored; a missing player row is
            // only logged.
            if (row.scoreCards.Count > round){
                row.scoreCards[round].text.text = ScaryWizardTome.GetScoreFromInt(score);
            }
        }else{
            Debug.Log("Scoreboard for player: " + player + " not set up!");
        }
    }


    public void ContinueButtonPressed(){
        // With no delegate assigned, the press does nothing.
        if( ContinueButtonPressedDelegate != null){
            ContinueButtonPressedDelegate.Invoke(this);
        }
    }
}
