using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A campfire: lit when built; while it burns, roasts fire-usable items (raw meat into cooked meat, a stick into a torch)
/// and drops the result beside it.
/// </summary>
public class BonfireLogic : BuildLogic
{
	private static readonly Dictionary<string, string> m_RoastResults = new Dictionary<string, string>
	{
		{ "Item:RawMeat", "Item:CookedMeat" },
		{ "Item:Stick", "Item:Torch" }
	};

	/// <summary>
	/// The flame (shown while burning).
	/// </summary>
	[SerializeField]
	private GameObject m_Fire;

	public bool isBurning;

	public override void Constructed()
	{
		base.Constructed();
		if (MultiplayerWindow.instance)
		{
			GetComponent<mBonfire>().LightFireRequest();
		}
		else
		{
			LightFire();
		}
	}

	public void LightFire()
	{
		isBurning = true;
		m_Fire.SetActive(true);
	}

	/// <summary>
	/// Roasts one item: true (and the roasted item dropped) when the fire burns and the item can be roasted.
	/// </summary>
	public bool Roast(string itemId)
	{
		if (!isBurning || !m_RoastResults.ContainsKey(itemId))
		{
			return false;
		}
		DropItem(m_RoastResults[itemId], Vector3.zero, 0f);
		return true;
	}
}
