/*
 * Equipment window created by EquipmentIcon. Start registers it with GUICanvasSoul: close event,
 * equipmentOpen flag and window reference. It also becomes an observer of player logic and is
 * handed to PlayerOverviewController before EquipmentWindowOpened is raised. RefreshItems rebuilds
 * slot types and item pictures from PlayerEquipment at start and on every observer update.
 * Dragging on the window turns the preview model about y; closing resets that turn, raises
 * EquipmentWindowClosed, clears the flag and destroys the window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EquipmentWindow : MonoBehaviour, IBeginDragHandler, IDragHandler , IObserver
{
	public delegate void EquipmentWindowEvent();
	public event EquipmentWindowEvent EquipmentWindowOpened;
	public event EquipmentWindowEvent EquipmentWindowClosed;

	public string myID;
	public List<GameObject> equipmentSlots = new List<GameObject>();

	public Image thisBG;
	public Image thisLabel;
	public Image thisExit;
	public Text thisTitle;

	private	float rotateSpeed;
	private	PlayerOverviewController playerOverview;
	private Transform playerOverviewTransform;
	
	private Vector3 startMousePosition;
	private Vector3 RotateVector;
	private float RotateY;

	private GUICanvasSoul canvassoul;
	private PlayerEquipment playerEquipment;
	
	public float RotateSpeed
	{
		set
		{
			rotateSpeed = value;
		}
		get
		{
			return rotateSpeed;
		}
	}

	void Start()
	{
		canvassoul = GUICanvasSoul.Instance;

		canvassoul.closeWindowEvent += CloseWindow;
		canvassoul.equipmentOpen = true;

		canvassoul.GUICanvasEquipmentWindow = this;

		canvassoul.GUICanvasPlayerLogic.AddObserver(this);

		playerOverview = canvassoul.PlayerObject.GetComponent<PlayerOverviewController>();
		// This setter subscribes OverviewOn, so it must run before EquipmentWindowOpened is raised
		// below, or the preview stays hidden.
		playerOverview.EquipmentWindow = this;
		playerOverviewTransform = playerOverview.playerOverviewObject.transform;
		// Only y changes on drag; x and z keep the model's starting angles.
		RotateVector.x = playerOverviewTransform.localEulerAngles.x;
		RotateVector.y = playerOverviewTransform.localEulerAngles.y;
		RotateVector.z = playerOverviewTransform.localEulerAngles.z;
		
		if(EquipmentWindowOpened != null)
		{
			EquipmentWindowOpened();
		}

		// RefreshItems reads playerEquipment, so it has to be set first.
		playerEquipment = canvassoul.GUICanvasPlayerLogic.GetEquipment as PlayerEquipment;

		RefreshItems();
	}

	public void RefreshItems()
	{
		for(ItemSystem.ItemType i = ItemSystem.ItemType.Head; i < ItemSystem.ItemType.EndEquipmentItems; i++)
		{
			// equipmentSlots must follow the enum order from Head and hold one entry per type
			// before EndEquipmentItems.
			int j = (int)i - (int)ItemSystem.ItemType.Head; // integer for equipment index

			EquipmentSlot _slot = equipmentSlots[j].GetComponent<EquipmentSlot>();
			_slot.CurrentItemType = i;

			EquipmentItem _item = equipmentSlots[j].transform.GetChild(0).GetComponent<EquipmentItem>();
			_item.CurrentItemType = i;

			if(playerEquipment.GetItemObject(i) != null)
			{
				_item.SetData(playerEquipment.GetItemObject(i).Id, playerEquipment.GetItemObject(i).TexturePath);
				_item.GetComponent<PopUpController>().enabled = true;
			}
			else
			{
				_item.SetEmpty();
			}
		}
	}

	public void HighlightCurrentType(bool highlight, int slotID)
	{
		EquipmentSlot _slot = equipmentSlots[slotID].GetComponent<EquipmentSlot>();

		if(highlight)
		{
			_slot.thisImage.sprite = _slot.BGSprite[1];
		}
		else
		{
			_slot.thisImage.sprite = _slot.BGSprite[0];
		}
	}

	#region ICanvasEvents
	public void OnBeginDrag(PointerEventData eventData)
	{
		startMousePosition = Input.mousePosition;
		// Adding the previous RotateY resumes from the current angle: if the last drag left
		// RotateY at 90, holding still now gives 90 again, not 0.
		startMousePosition.x = startMousePosition.x + RotateY;
	}
	
	public void OnDrag(PointerEventData eventData)
    {
		RotateY = startMousePosition.x - Input.mousePosition.x;

		// Dragging 200 pixels left with rotateSpeed 2 gives RotateY 200 and a y angle of -100
		// degrees.
		RotateVector.y = - RotateY/rotateSpeed;

		playerOverviewTransform.localRotation = Quaternion.Euler(RotateVector);
    }
	#endregion

	public void CloseWindow(string _id)
	{
		// Every open window hears the close broadcast, so only the one whose ID matches acts.
		if(_id == myID)
		{
			RotateVector.y = 0f;
			playerOverviewTransform.localRotation = Quaternion.Euler(RotateVector);

			if(EquipmentWindowClosed != null)
			{
				EquipmentWindowClosed();
			}

			canvassoul.equipmentOpen = false;
			canvassoul.CloseWindow(myID);
			BackgroundSound.instance.PlaySound("MouseClick", 0f);
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		canvassoul.closeWindowEvent -= CloseWindow;
		canvassoul.GUICanvasPlayerLogic.RemoveObserver(this);
	}

	public void UpdateObserver()
	{
		RefreshItems();
	}
}
