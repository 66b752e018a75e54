using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One slot of an inventory panel (tag "UI_Slot"): shows slot SlotId of its inventory through its child InventoryItem,
/// is highlighted while selected, and takes items dropped on it (piling the same item, otherwise swapping).
/// </summary>
public class InventorySlot : BaseUI_Slot, IPointerClickHandler
{
	public Image thisImage;
	/// <summary>0: normal, 1: selected.</summary>
	public Sprite[] BGSprite;

	private InventoryPanel panel;
	private MainInventory inventory;
	private int slotId;
	private InventoryItem item;

	public MainInventory Inventory
	{
		get
		{
			return inventory;
		}
	}

	public int SlotId
	{
		get
		{
			return slotId;
		}
	}

	public void Init(InventoryPanel panel, MainInventory inventory, int slotId)
	{
		this.panel = panel;
		this.inventory = inventory;
		this.slotId = slotId;
		item = transform.GetChild(0).GetComponent<InventoryItem>();
		SetSelected(false);
		Refresh();
	}

	public void Refresh()
	{
		ItemObject top = inventory.GetPeekItem(slotId);
		if (top == null)
		{
			item.SetEmpty();
		}
		else
		{
			item.SetData(top.Id, top.TexturePath, inventory.items[slotId].Count);
		}
	}

	public void SetSelected(bool selected)
	{
		thisImage.sprite = BGSprite[selected ? 1 : 0];
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		panel.SlotClicked(this);
	}

	/// <summary>
	/// Items from an equipment slot: piled on the same item, swapped with an item of the same type, refused otherwise.
	/// </summary>
	public override Stack SetItem(Stack items)
	{
		ItemObject incoming = (ItemObject)items.Peek();
		ItemObject top = inventory.GetPeekItem(slotId);
		if (top == null || top.Id == incoming.Id)
		{
			Fill(items);
			return items;
		}
		if (top.Type != incoming.Type)
		{
			return items;
		}
		Stack displaced = PopAll();
		Fill(items);
		return displaced;
	}

	/// <summary>
	/// Moves the items of another inventory slot here: piles them on the same item, otherwise swaps the two slots.
	/// </summary>
	public void MoveFrom(InventorySlot source)
	{
		ItemObject top = inventory.GetPeekItem(slotId);
		if (top == null || top.Id == source.inventory.GetPeekItem(source.slotId).Id)
		{
			Stack items = source.PopAll();
			Fill(items);
			source.Fill(items);
		}
		else
		{
			Stack mine = PopAll();
			Fill(source.PopAll());
			source.Fill(mine);
		}
	}

	private Stack PopAll()
	{
		Stack items = new Stack();
		while (inventory.GetPeekItem(slotId) != null)
		{
			items.Push(inventory.PopItem(slotId));
		}
		return items;
	}

	/// <summary>
	/// Moves items from the stack into this slot while they fit; the rest stay in the stack.
	/// </summary>
	private void Fill(Stack items)
	{
		while (items.Count > 0 && inventory.CanPaste((ItemObject)items.Peek(), slotId))
		{
			inventory.MoveItem((ItemObject)items.Pop(), slotId);
		}
		PlayerInventory playerInventory = inventory as PlayerInventory;
		if (playerInventory != null)
		{
			playerInventory.ActiveSlot = playerInventory.ActiveSlot;
		}
	}
}
