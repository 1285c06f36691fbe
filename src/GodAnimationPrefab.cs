/*
 * Plays animator states named "god" + godName + "Enter" or "Exit" (godRaEnter by default) and
 * shows a formatted score.
 */
using UnityEngine;
using UnityEngine.UI;

public class GodAnimationPrefab : MonoBehaviour
{
    public Animator animator;

    public Text scoreText;

    public Text nameText;

    public string godName = "Ra";

    public void SetScore(int score)
    {
        scoreText.text = ScaryWizardTome.GetScoreFromInt(score);
    }

    public void MoveIn()
    {
        animator.Play("god" + godName + "Enter");
    }

    public void MoveOut()
    {
        animator.Play("god" + godName + "Exit");
    }

}
