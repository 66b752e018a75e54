using System.Collections;
using UnityEngine;

/// <summary>
/// A UI slot (tag "UI_Slot") that dragged items can be dropped on. CurrentItemType is the item type it takes (NONE = any).
/// </summary>
public class BaseUI_Slot : MonoBehaviour
{
	[SerializeField] private ItemSystem.ItemType currentItemType = ItemSystem.ItemType.NONE;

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

	/// <summary>
	/// Takes a stack of ItemObject; returns the items it displaced or could not take.
	/// </summary>
	public virtual Stack SetItem(Stack items)
	{
		return items;
	}
}
