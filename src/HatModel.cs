/*
 * Builds a registry of every unlockable hat, keyed by HatID, when the singleton wakes, and answers
 * two queries over it: which hats a level owns, and which hats a star gain newly unlocks. Every
 * level offers hats at thresholds 0 to 3. Stonehenge also holds NullHat and crown at 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class HatModel : Singleton<HatModel>
{
	void Awake()
	{
		Initialize();
	}

	void Initialize()
	{
		// Dictionary.Add throws on a repeated key, so each HatID may appear only once here.
		this.allHatInfo = new Dictionary<HatID, HatInfo>();
		// NullHat's level and threshold are never consulted by HatInfo.IsUnlocked, which returns
		// true for it first.
		this.allHatInfo.Add(HatID.NullHat, new HatInfo(HatID.NullHat, LevelNames.Stonehenge, 0));
        this.allHatInfo.Add(HatID.crown, new HatInfo(HatID.crown, LevelNames.Stonehenge, 0));
		this.allHatInfo.Add(HatID.headband, new HatInfo(HatID.headband, LevelNames.Stonehenge, 0));
		this.allHatInfo.Add(HatID.skull, new HatInfo(HatID.skull, LevelNames.Stonehenge, 1));
		this.allHatInfo.Add(HatID.headbandGolden, new HatInfo(HatID.headbandGolden, LevelNames.Stonehenge, 2));
		this.allHatInfo.Add(HatID.skullGolden, new HatInfo(HatID.skullGolden, LevelNames.Stonehenge, 3));

		this.allHatInfo.Add(HatID.laurel, new HatInfo(HatID.laurel, LevelNames.Aqueduct, 0));
		this.allHatInfo.Add(HatID.militaryGolden, new HatInfo(HatID.militaryGolden, LevelNames.Aqueduct, 1));
		this.allHatInfo.Add(HatID.laurelGolden, new HatInfo(HatID.laurelGolden, LevelNames.Aqueduct, 2));
		this.allHatInfo.Add(HatID.military, new HatInfo(HatID.military, LevelNames.Aqueduct, 3));

		this.allHatInfo.Add(HatID.royalHat, new HatInfo(HatID.royalHat, LevelNames.Bayon, 0));
		this.allHatInfo.Add(HatID.mask, new HatInfo(HatID.mask, LevelNames.Bayon, 1));
		this.allHatInfo.Add(HatID.royalHatGolden, new HatInfo(HatID.royalHatGolden, LevelNames.Bayon, 2));
		this.allHatInfo.Add(HatID.maskGolden, new HatInfo(HatID.maskGolden, LevelNames.Bayon, 3));

		this.allHatInfo.Add(HatID.pharaoh, new HatInfo(HatID.pharaoh, LevelNames.GizaPyramid, 0));
		this.allHatInfo.Add(HatID.nefertiti, new HatInfo(HatID.nefertiti, LevelNames.GizaPyramid, 1));
		this.allHatInfo.Add(HatID.nefertitiGolden, new HatInfo(HatID.nefertitiGolden, LevelNames.GizaPyramid, 2));
		this.allHatInfo.Add(HatID.pharaohGolden, new HatInfo(HatID.pharaohGolden, LevelNames.GizaPyramid, 3));

		this.allHatInfo.Add(HatID.minotaur, new HatInfo(HatID.minotaur, LevelNames.Colosseum, 0));
		this.allHatInfo.Add(HatID.wings, new HatInfo(HatID.wings, LevelNames.Colosseum, 1));
		this.allHatInfo.Add(HatID.wingsGolden, new HatInfo(HatID.wingsGolden, LevelNames.Colosseum, 2));
		this.allHatInfo.Add(HatID.minotaurGolden, new HatInfo(HatID.minotaurGolden, LevelNames.Colosseum, 3));

		this.allHatInfo.Add(HatID.rapanui, new HatInfo(HatID.rapanui, LevelNames.EasterIsland, 0));
		this.allHatInfo.Add(HatID.rapanui_mask, new HatInfo(HatID.rapanui_mask, LevelNames.EasterIsland, 1));
		this.allHatInfo.Add(HatID.rapanuiGolden, new HatInfo(HatID.rapanuiGolden, LevelNames.EasterIsland, 2));
		this.allHatInfo.Add(HatID.rapanui_maskGolden, new HatInfo(HatID.rapanui_maskGolden, LevelNames.EasterIsland, 3));
	} 

	/// <summary>
	/// Scans every entry. The list order follows dictionary enumeration, which is not guaranteed to
	/// be insertion order.
	/// </summary>
	public List<HatInfo> GetLevelHats(LevelNames level)
	{
		List<HatInfo> result = new List<HatInfo>();
		foreach(HatInfo h in this.allHatInfo.Values)
		{
			if(h.ownerLevel == level)
			{
				result.Add(h);
			}
		}
		return result;
	}

	/// <summary>
	/// Example: Aqueduct going from 1 to 3 stars returns laurelGolden (2) and military (3);
	/// militaryGolden (1) was already earned at 1 star.
	/// </summary>
	public List<HatID> GetNewHats(List<LevelNames> newLevels, LevelNames thisLevel, int oldStars, int newStars)
	{
		List<HatID> result = new List<HatID>();
		// With no star gain the list is empty, even when newLevels is not.
		if(oldStars < newStars)
		{
			foreach(HatInfo h in this.allHatInfo.Values)
			{
				if(h.ownerLevel == thisLevel)
				{
					// Half-open range (oldStars, newStars]: a hat needing exactly oldStars was
					// already earned.
					if(h.starsToUnlock > oldStars && h.starsToUnlock <= newStars)
					{
						result.Add(h.hatID);
					}
				}
				else
				{
					// Other levels add only their zero-star hats, and only when listed in
					// newLevels. NullHat can appear this way when Stonehenge is listed and is not
					// thisLevel.
					if(h.starsToUnlock == 0 && newLevels.Contains(h.ownerLevel))
					{
						result.Add(h.hatID);
					}
				}
			}
		}
		return result;
	}

	public Dictionary<HatID, HatInfo> allHatInfo
	{
		get;
		private set;
	}
}
