/*
 * Maps each HatID to its display name and carries placement data for each hat prefab. When a hat
 * prefab is instantiated under a head, callers copy localPosition, localRotation (as Euler angles)
 * and localScale from its Hat component onto its transform. They also use enableHair to decide
 * whether the character's hair stays visible.
 */
using System;
using UnityEngine;

[Serializable]
public class Hat : MonoBehaviour
{
	/// <summary>
	/// Compares against each known HatID in turn. NullHat reads "None", and any value not listed
	/// here falls through to the generic "Hat".
	/// </summary>
	public static string GetHatName(HatID hat)
	{
		if(hat == HatID.NullHat)
		{
			return "None";
		}
		else if(hat == HatID.crown)
		{
			return "Winner's Crown";
		}
		else if(hat == HatID.laurel)
		{
			return "Laurel";
		}
		else if(hat == HatID.nefertiti)
		{
			return "Nefertiti's Crown";
		}
		else if(hat == HatID.pharaoh)
		{
			return "Pharaoh's Headdress";
		}
		else if(hat == HatID.headband)
		{
			return "Gem Headband";
		}
		else if(hat == HatID.mask)
		{
			return "Khmok";
		}
		else if(hat == HatID.military)
		{
			return "Commander's Helmet";
		}
		else if(hat == HatID.minotaur)
		{
			return "Minotaur Helm";
		}
		else if(hat == HatID.rapanui)
		{
			return "Headdress";
		}
		else if(hat == HatID.rapanui_mask)
		{
			return "Tiki Mask";
		}
		else if(hat == HatID.royalHat)
		{
			return "Khmer Crown";
		}
		else if(hat == HatID.skull)
		{
			return "Deer Skull";
		}
		else if(hat == HatID.wings)
		{
			return "Mercury's Wings";
		}
		else if(hat == HatID.laurelGolden)
		{
			return "Golden Laurel";
		}
		else if(hat == HatID.nefertitiGolden)
		{
			return "Nefertiti's Golden Crown";
		}
		else if(hat == HatID.pharaohGolden)
		{
			return "Zombie's Headdress";
		}
		else if(hat == HatID.headbandGolden)
		{
			return "Golden Gem Headband";
		}
		else if(hat == HatID.maskGolden)
		{
			return "Golden Khmok";
		}
		else if(hat == HatID.militaryGolden)
		{
			return "Legionnaire's Helmet";
		}
		else if(hat == HatID.minotaurGolden)
		{
			return "Golden Minotaur Helm";
		}
		else if(hat == HatID.rapanuiGolden)
		{
			return "Golden Headdress";
		}
		else if(hat == HatID.rapanui_maskGolden)
		{
			return "Golden Tiki Mask";
		}
		else if(hat == HatID.royalHatGolden)
		{
			return "Golden Khmer Crown";
		}
		else if(hat == HatID.skullGolden)
		{
			return "Golden Deer Skull";
		}
		else if(hat == HatID.wingsGolden)
		{
			return "Mercury's Golden Wings";
		}
		else
		{
			return "Hat";
		}
	}

	/// <summary>
	/// SwapHat sets the character's hair active to this value, so false hides the hair while this
	/// hat is worn.
	/// </summary>
	public bool enableHair;
	[SerializeField]
	public Vector3 localPosition = Vector3.zero;
	/// <summary>
	/// Euler angles in degrees, converted with Quaternion.Euler when applied.
	/// </summary>
	[SerializeField]
	public Vector3 localRotation = Vector3.zero;
	[SerializeField]
	public Vector3 localScale = Vector3.one;
}
