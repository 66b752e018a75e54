/*
 * Shows or hides the player preview model with the equipment window. Assigning EquipmentWindow
 * subscribes OverviewOn and OverviewOff to its opened and closed events, and OnDestroy
 * unsubscribes if a window was ever assigned.
 */
using UnityEngine;

public class PlayerOverviewController : MonoBehaviour 
{
	public GameObject playerOverviewObject;

	private	EquipmentWindow equipmentWindow;
	/// <summary>
	/// Write-only; each assignment adds a subscription to the given window without removing one
	/// from a previous window.
	/// </summary>
	public  EquipmentWindow EquipmentWindow
	{
		set
		{
			equipmentWindow = value;
			equipmentWindow.EquipmentWindowOpened += OverviewOn;
			equipmentWindow.EquipmentWindowClosed += OverviewOff;
		}
	}

	public void OverviewOn()
	{
		playerOverviewObject.SetActive(true);
	}

	public void OverviewOff()
	{
		playerOverviewObject.SetActive(false);
	}

	void OnDestroy()
	{
		if(equipmentWindow != null)
		{
			equipmentWindow.EquipmentWindowOpened -= OverviewOn;
			equipmentWindow.EquipmentWindowClosed -= OverviewOff;
		}
	}
}
