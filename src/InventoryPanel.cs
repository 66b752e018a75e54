using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the first slots of an inventory as copies of slotPrefab (InventorySlot with an InventoryItem as child 0) under
/// slotsParent, and redraws a slot whenever the inventory reports a change to it through renderItemDelegate.
/// </summary>
public abstract class InventoryPanel : MonoBehaviour
{
	[SerializeField] protected GameObject slotPrefab;
	[SerializeField] protected Transform slotsParent;

	protected List<InventorySlot> slots = new List<InventorySlot>();
	protected MainInventory inventory;

	protected void Show(MainInventory newInventory, int count)
	{
		if (inventory != null)
		{
			inventory.renderItemDelegate -= Render;
		}
		inventory = newInventory;
		inventory.renderItemDelegate += Render;

		foreach (InventorySlot slot in slots)
		{
			Destroy(slot.gameObject);
		}
		slots.Clear();
		for (int i = 0; i < count; i++)
		{
			InventorySlot slot = Instantiate(slotPrefab, slotsParent).GetComponent<InventorySlot>();
			slot.Init(this, inventory, i);
			slots.Add(slot);
		}
	}

	private void Render(string itemId, int slotId, int count)
	{
		if (slotId < slots.Count)
		{
			slots[slotId].Refresh();
		}
	}

	/// <summary>
	/// A click on one of the panel's slots.
	/// </summary>
	public virtual void SlotClicked(InventorySlot slot)
	{
	}

	protected virtual void OnDestroy()
	{
		if (inventory != null)
		{
			inventory.renderItemDelegate -= Render;
		}
	}
}
