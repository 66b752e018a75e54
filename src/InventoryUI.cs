using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The HUD inventory panel (hotbar): shows the local player's inventory slots, binding to it once the HUD knows the player,
/// and selects the active slot (keys 1-8 through KeyboardNavigation, or a click on a slot), highlighting it.
/// </summary>
public class InventoryUI : InventoryPanel
{
	private InventorySlot selectedSlot;

	public List<InventorySlot> GetSlotList
	{
		get
		{
			return slots;
		}
	}

	void Update()
	{
		PlayerInventory playerInventory = GUICanvasSoul.Instance.GUICanvasPlayerInventory;
		if (playerInventory != null && (playerInventory != inventory || playerInventory.slotCount != slots.Count))
		{
			Show(playerInventory, playerInventory.slotCount);
			selectedSlot = null;
			if (playerInventory.ActiveSlot < slots.Count)
			{
				SlotSelected(true, slots[playerInventory.ActiveSlot]);
			}
		}
	}

	public void SlotSelected(bool selected, InventorySlot slot)
	{
		if (!selected)
		{
			slot.SetSelected(false);
			if (selectedSlot == slot)
			{
				selectedSlot = null;
			}
			return;
		}
		if (selectedSlot != null)
		{
			selectedSlot.SetSelected(false);
		}
		selectedSlot = slot;
		slot.SetSelected(true);
		((PlayerInventory)inventory).ActiveSlot = slot.SlotId;
	}

	public override void SlotClicked(InventorySlot slot)
	{
		SlotSelected(true, slot);
	}
}
