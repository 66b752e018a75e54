using UnityEngine;

/// <summary>
/// The storage part of the shelter window: shows the slots of the shelter's inventory (GUICanvasSoul.GUICanvasShelterInventory),
/// as many as the window's InventorySlotCount, and follows its changes. Items move between these slots and the player's
/// inventory panel by dragging (InventoryItem).
/// </summary>
public class ShelterInventoryUI : InventoryPanel
{
	private ShelterWindow shelterWindow;

	public void Init()
	{
		if (!gameObject.activeSelf)
		{
			return; // hidden for the workshop, which has no storage
		}
		shelterWindow = GetComponentInParent<ShelterWindow>();
		shelterWindow.slotCountRefreshEvent += SetSlotCount;
		SetSlotCount(shelterWindow.InventorySlotCount);
	}

	private void SetSlotCount(int count)
	{
		Show(GUICanvasSoul.Instance.GUICanvasShelterInventory, count);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (shelterWindow != null)
		{
			shelterWindow.slotCountRefreshEvent -= SetSlotCount;
		}
	}
}
