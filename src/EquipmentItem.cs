/*
 * Draggable picture of the worn item in one equipment slot. Start maps its item type to slotID 0
 * to 3, the index into the window's equipmentSlots. SetData and SetEmpty switch between the item's
 * sprite and a placeholder. While dragged, the item is moved to its grandparent and stops blocking
 * raycasts, so the slot under the pointer can be found. On release it snaps back home; if dropped
 * on a suitable UI_Slot, the worn item is offered to that slot as a one-item stack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EquipmentItem : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	[SerializeField] private ItemSystem.ItemType currentItemType;

	public Sprite[] emptySprites;
	public Image thisImage;

	private string itemID = string.Empty;
	private EquipmentWindow equipmentWindow;
	private Vector2 offset;
	private Transform thisTransform;
	private CanvasGroup canvasGroup;
	private int slotID;
	private PlayerEquipment playerEquipment;
	public bool empty = true;
	
	public ItemSystem.ItemType CurrentItemType
	{
		get
		{
			return currentItemType;
		}
		set
		{
			currentItemType = value;
		}
	}
	
	public string ItemID
	{
		get
		{
			return itemID;
		}
	}

	public int SlotID
	{
		get
		{
			return slotID;
		}
	}

	void Start () 
	{
		thisTransform = transform;
		canvasGroup = GetComponent<CanvasGroup> ();
		equipmentWindow = GetComponentInParent<EquipmentWindow> ();

		// Any type besides these four leaves slotID at its default 0.
		switch(currentItemType)
		{
			case ItemSystem.ItemType.Head:
				slotID = 0;
			break;
			case ItemSystem.ItemType.Body:
				slotID = 1;
			break;
			case ItemSystem.ItemType.Weapon:
				slotID = 2;
			break;
			case ItemSystem.ItemType.Boots:
				slotID = 3;
			break;
		}

		playerEquipment = GUICanvasSoul.Instance.GUICanvasPlayerLogic.GetEquipment as PlayerEquipment;
	}

	public void SetData(string id, string texturePath)
	{
		itemID = id;
		thisImage.sprite = Resources.Load<Sprite>(texturePath);
		empty = false;
	}

	public void SetEmpty()
	{
		empty = true;
		GetComponent<PopUpController>().enabled = false;

		switch(currentItemType)
		{
		case ItemSystem.ItemType.Head:
			thisImage.sprite = emptySprites[0];
			break;
		case ItemSystem.ItemType.Body:
			thisImage.sprite = emptySprites[1];
			break;
		case ItemSystem.ItemType.Weapon:
			thisImage.sprite = emptySprites[2];
			break;
		case ItemSystem.ItemType.Boots:
			thisImage.sprite = emptySprites[3];
			break;
		}
	}

	#region EFFECTS

	public void OnPointerDown(PointerEventData eventData)
	{
		if(!empty)
		{
			// Keeping the grab offset stops the picture from jumping its centre to the pointer.
			offset = eventData.position - new Vector2(thisTransform.position.x, thisTransform.position.y);
		}
	}
	public void OnBeginDrag(PointerEventData eventData)
	{
		if(!empty)
		{
			// Leaving the slot lets the picture draw over the other slots while dragged.
			thisTransform.SetParent(thisTransform.parent.parent);
			thisTransform.position = eventData.position - offset;
			canvasGroup.blocksRaycasts = false;
		}
	}
	public void OnDrag(PointerEventData eventData)
	{
		if(!empty)
		{
			thisTransform.position = eventData.position - offset;
		}
	}
	public void OnEndDrag(PointerEventData eventData)
	{
		if(empty)
		{
			return;
		}
		// The picture always returns home; what it shows changes only through SetEmpty below or
		// the window's refresh.
		thisTransform.position = equipmentWindow.equipmentSlots[slotID].transform.position;
		thisTransform.SetParent(equipmentWindow.equipmentSlots[slotID].transform);
		
		canvasGroup.blocksRaycasts = true;

		if(eventData.pointerEnter == null)
		{
			Debug.Log("Equipment to ?");
			return;
		}

		BaseUI_Slot slot = null;
		
		// The pointer may rest on a slot's child image, so the parent's tag is checked too.
		if(eventData.pointerEnter.gameObject.tag == "UI_Slot")
		{
			slot = eventData.pointerEnter.gameObject.GetComponent<BaseUI_Slot>();
		}
		else if(eventData.pointerEnter.gameObject.transform.parent.gameObject.tag == "UI_Slot")
		{
			slot = eventData.pointerEnter.gameObject.transform.parent.gameObject.GetComponent<BaseUI_Slot>();
		}
		else
		{
			return;
		}

		// Since && binds tighter than ||, this rejects a slot typed for a different, non-NONE
		// type, or the item's own slot.
		if(slot.CurrentItemType != currentItemType && slot.CurrentItemType != ItemSystem.ItemType.NONE || slot.gameObject == equipmentWindow.equipmentSlots[slotID])
		{
			return;
		}

		Stack items = new Stack();
		ItemObject worn = playerEquipment.GetItemObject(currentItemType);
		items.Push(worn);
		
		// SetItem returns whatever it refused or displaced.
		items = slot.SetItem(items);

		// Getting the same worn item back on top means the slot refused it, so the equipment is
		// left untouched.
		if(items.Count > 0 && items.Peek() == worn)
		{
			return;
		}
		// The worn item has left; anything the slot handed back is equipped in its place,
		// otherwise this slot shows empty.
		playerEquipment.PopItemObject(currentItemType);
		if(items.Count > 0)
		{
			playerEquipment.EquiptItem(items.Pop() as ItemObject);
		}
		else
		{
			SetEmpty();
		}
	}
	#endregion
}
