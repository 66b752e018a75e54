/*
 * One slot of the equipment window, whose first child holds an EquipmentItem. Hover swaps
 * BGSprite[0] and [1]. SetItem accepts a stack only when its top item matches the slot's type. If
 * nothing of that type is worn, every stacked item is equipped and the emptied stack returned.
 * Otherwise the worn items of that type are popped into a new stack, which is returned, and the
 * incoming items are equipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EquipmentSlot : BaseUI_Slot , IPointerEnterHandler, IPointerExitHandler {

	public Sprite[] BGSprite;
	public Image thisImage;

	private PlayerEquipment playerEquipment;

	void Start()
	{
		playerEquipment = GUICanvasSoul.Instance.GUICanvasPlayerLogic.GetEquipment as PlayerEquipment;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		thisImage.sprite = BGSprite[1];
	}
	public void OnPointerExit(PointerEventData eventData)
	{
		thisImage.sprite = BGSprite[0];
	}

	public override Stack SetItem(Stack itemObjectStack)
	{
		// Only the top item is checked; Peek on an empty stack throws InvalidOperationException.
		if((itemObjectStack.Peek() as ItemObject).Type != CurrentItemType)
		{
			return itemObjectStack;
		}

		if(playerEquipment.equipments[CurrentItemType] == null)
		{
			itemObjectStack = AddingToSlots(itemObjectStack);
		}
		else
		{
			itemObjectStack = ReplaceSlots(itemObjectStack);
		}

		return itemObjectStack;
	}

	private Stack AddingToSlots(Stack itemObjectStack)
	{
		while(itemObjectStack.Count > 0)
		{
			Equipt(itemObjectStack.Pop() as ItemObject);
		}
		
		return itemObjectStack;
	}

	private Stack ReplaceSlots(Stack itemObjectStack)
	{
		Stack output = new Stack();

		while(true)
		{
			// PopItemObject is called until it returns null, gathering every worn item of this
			// type.
			ItemObject removed = playerEquipment.PopItemObject(CurrentItemType);

			if(removed == null)
			{
				break;
			}

			output.Push(removed);
		}
		
		while(itemObjectStack.Count > 0)
		{
			Equipt(itemObjectStack.Pop() as ItemObject);
		}

		Debug.Log("REPLACE SUCCESS");
		return output;
	}

	private void Equipt(ItemObject sendedItemObject)
	{
		playerEquipment.EquiptItem(sendedItemObject);

		// Assumes child 0 is the EquipmentItem, so the model and the slot's display are updated
		// together.
		EquipmentItem _item = transform.GetChild(0).gameObject.GetComponent<EquipmentItem>();
		_item.SetData(sendedItemObject.Id, sendedItemObject.TexturePath);

		_item.GetComponent<PopUpController>().enabled = true;

		Debug.Log("ADDING SUCCESS");
	}
}
