using UnityEngine;

/// <summary>
/// Holds the HUD icons that open the equipment, craft and build windows.
/// </summary>
public class WindowIconsController : MonoBehaviour
{
	[SerializeField]
	private EquipmentIcon equipmentIcon;
	[SerializeField]
	private CraftIcon craftIcon;
	[SerializeField]
	private BuildIcon buildIcon;

	public EquipmentIcon GetEquipmentIcon
	{
		get { return equipmentIcon; }
	}

	public CraftIcon GetCraftIcon
	{
		get { return craftIcon; }
	}

	public BuildIcon GetBuildIcon
	{
		get { return buildIcon; }
	}
}
