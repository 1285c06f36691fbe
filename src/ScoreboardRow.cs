/*
 * Holds one scoreboard row's UI parts: name, per-round score cards, trophy icon and total.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScoreboardRow : MonoBehaviour
{
    public MenuItemTextPair playerName;
    public List<MenuItemTextPair> scoreCards;
    public GameObject trophyImage;
    public GameObject totalContainer;
    public MenuItemTextPair totalText;

    /// <summary>
    /// Clears every score card to empty and sets the total to "0.0"; the trophy and total container
    /// are left as they are.
    /// </summary>
    public void Initialize(string playerName){
        this.playerName.text.text = playerName;
        foreach(MenuItemTextPair item in scoreCards){
            item.text.text = String.Empty;
        }
        totalText.text.text = "0.0";
    }

}
