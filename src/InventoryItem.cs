/*
 * Dragging lifts the item out of its slot to the root of the HUD canvas and moves it with the
 * pointer, keeping the grab offset. On release the item goes back under its slot first, then the
 * drop target is worked out from what the pointer is over. An inventory slot takes the whole stack
 * through MoveFrom. Any other slot receives only the top item, and whatever its SetItem hands back
 * returns to this slot, or else to the inventory.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// The item shown in an InventorySlot (its child 0): icon and count of the slot's stack, with a tooltip (PopUpController).
/// Dragged onto another slot it moves the stack there: onto an inventory slot (piling or swapping, also between the
/// shelter and the player inventory) or one item onto an equipment slot.
/// </summary>
public class InventoryItem : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public Image thisImage;
	public Text countText;
	public Sprite emptySprite;

	private string itemId = string.Empty;
	private bool empty = true;
	private bool dragging;
	/// <summary>
	/// Pointer-to-item distance saved on press, so a drag keeps the item where it was grabbed
	/// instead of snapping its centre to the pointer.
	/// </summary>
	private Vector2 offset;
	private InventorySlot slot;

	public string ItemId
	{
		get
		{
			return itemId;
		}
	}

	public int SlotID
	{
		get
		{
			return slot.SlotId;
		}
	}

	void Awake()
	{
		slot = GetComponentInParent<InventorySlot>();
	}

	public void SetData(string id, string texturePath, int count)
	{
		itemId = id;
		thisImage.sprite = Resources.Load<Sprite>(texturePath);
		// A single item shows no number: a count of 1 leaves the text empty, while 5 shows "5".
		countText.text = count > 1 ? count.ToString(CultureInfo.InvariantCulture) : string.Empty;
		empty = false;
		GetComponent<PopUpController>().enabled = true;
	}

	public void SetEmpty()
	{
		itemId = string.Empty;
		thisImage.sprite = emptySprite;
		countText.text = string.Empty;
		empty = true;
		GetComponent<PopUpController>().enabled = false;
	}

	#region EFFECTS

	public void OnPointerDown(PointerEventData eventData)
	{
		if(!empty)
		{
			offset = eventData.position - new Vector2(transform.position.x, transform.position.y);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		slot.OnPointerClick(eventData);
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if(empty)
		{
			return;
		}
		dragging = true;
		GUICanvasSoul.Instance.InDrag = true;
		// As the newest child of the canvas root it is drawn after, and so above, the other slots.
		transform.SetParent(GUICanvasSoul.Instance.transform);
		transform.position = eventData.position - offset;
		// Without this the dragged item would sit under the pointer and be the drop's pointerEnter
		// itself.
		GetComponent<CanvasGroup>().blocksRaycasts = false;
	}

	public void OnDrag(PointerEventData eventData)
	{
		if(dragging)
		{
			transform.position = eventData.position - offset;
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if(!dragging)
		{
			return;
		}
		dragging = false;
		GUICanvasSoul.Instance.InDrag = false;
		transform.position = slot.transform.position;
		transform.SetParent(slot.transform);
		// InventorySlot.Init finds its item as child 0, so the item has to be the first child
		// again.
		transform.SetAsFirstSibling();
		GetComponent<CanvasGroup>().blocksRaycasts = true;

		if(eventData.pointerEnter == null)
		{
			return;
		}

		BaseUI_Slot target = null;
		if(eventData.pointerEnter.tag == "UI_Slot")
		{
			target = eventData.pointerEnter.GetComponent<BaseUI_Slot>();
		}
		else if(eventData.pointerEnter.transform.parent != null && eventData.pointerEnter.transform.parent.tag == "UI_Slot")
		{
			target = eventData.pointerEnter.transform.parent.GetComponent<BaseUI_Slot>();
		}
		if(target == null || target == slot)
		{
			return;
		}

		InventorySlot inventoryTarget = target as InventorySlot;
		if(inventoryTarget != null)
		{
			inventoryTarget.MoveFrom(slot);
			return;
		}

		ItemSystem.ItemType type = Singleton<ItemSystem>.GetInstance().GetBalance(itemId).type;
		// A slot whose CurrentItemType is NONE takes any type.
		if(target.CurrentItemType != type && target.CurrentItemType != ItemSystem.ItemType.NONE)
		{
			return;
		}

		MainInventory inventory = slot.Inventory;
		Stack items = new Stack();
		items.Push(inventory.PopItem(slot.SlotId));
		items = target.SetItem(items);
		while(items.Count > 0)
		{
			ItemObject back = (ItemObject)items.Pop();
			// When an item cannot go back to its slot, AddItem puts it into the inventory instead.
			if(!inventory.MoveItem(back, slot.SlotId))
			{
				inventory.AddItem(back);
			}
		}
	}
	#endregion
}
