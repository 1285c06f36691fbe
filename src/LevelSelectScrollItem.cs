/*
 * Fills one level card from LevelModel data and sends its button press back to the owning menu.
 * Initialize stores the level and menu, then shows one of three states: unlocked with 0–3 filled
 * stars, locked with a current/required stars readout, or "Coming Soon" when the level has no
 * LevelInfo.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectScrollItem : MonoBehaviour {
	
	public Button selectButton;
	public Text selectButtonText;
	
	public Image levelImage;
	public Text levelName;
	
	//lockeStarGroup
	public GameObject lockedStarGroup;
	public Text lockedStarRequirementText;
	
	//unlockedStarGroup
	public GameObject unlockedStarGroup;
	public GameObject starFG1, starFG2, starFG3;
	
	/// <summary>
	/// Set only by Initialize; SelectButtonPressed needs myMenu to be set first.
	/// </summary>
	public LevelNames myLevel {get; protected set;}
	public LevelSelectMenu myMenu {get; protected set;}
	
	public void Initialize(LevelNames levelName, LevelSelectMenu levelSelectMenu) {
		myLevel = levelName;
		myMenu = levelSelectMenu;
		
		LevelInfo info = null;
		Singleton<LevelModel>.instance.allLevelInfo.TryGetValue(levelName, out info);
		
		
		if (info != null) {
			this.levelName.text = info.writtenLevelName;
			// The sprite path is built from the level enum's name under Resources.
			levelImage.sprite = Resources.Load<Sprite>("Images/LevelSelectSprites/" + levelName.ToString());
			
			selectButtonText.text = "Select";
			
			if (info.LevelLocked() == false) {
				lockedStarGroup.SetActive(false);
				unlockedStarGroup.SetActive(true);
				
				// An earnedStars value outside 0..3 matches no branch and leaves the star objects
				// as they were.
				if (info.earnedStars == 0) {
					starFG1.SetActive(false);
					starFG2.SetActive(false);
					starFG3.SetActive(false);
				}
				else if (info.earnedStars == 1) {
					starFG1.SetActive(true);
					starFG2.SetActive(false);
					starFG3.SetActive(false);
				}
				else if (info.earnedStars == 2) {
					starFG1.SetActive(true);
					starFG2.SetActive(true);
					starFG3.SetActive(false);
				}
				else if (info.earnedStars == 3) {
					starFG1.SetActive(true);
					starFG2.SetActive(true);
					starFG3.SetActive(true);
				}
			}
			else {
				lockedStarGroup.SetActive(true);
				unlockedStarGroup.SetActive(false);
				
				selectButtonText.text = "Locked";
				
				// Shows total stars earned across levels against this level's requirement, e.g.
				// "7/12".
				lockedStarRequirementText.text = Singleton<LevelModel>.instance.GetTotalEarnedStars() + "/" + info.starsToUnlock;
			}
		}
		else {
			this.levelName.text = "Coming Soon";
			levelImage.sprite = Resources.Load<Sprite>("Images/LevelSelectSprites/ComingSoon");
			
			lockedStarGroup.SetActive(false);
			unlockedStarGroup.SetActive(true);
			
			starFG1.SetActive(false);
			starFG2.SetActive(false);
			starFG3.SetActive(false);
		}
	}
	
	public void SelectButtonPressed() {
		myMenu.SelectLevel(this);
	}
	
}
