/*
 * Holds the name, score and trophy widgets of one result row.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndGameScoreListItem : MonoBehaviour
{
    public Text scoreText;

    public Text nameText;

    public Image trophyImage;
}
