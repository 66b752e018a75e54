/*
 * Toolbar button that opens the equipment window. It is active only once the controls tutorial is
 * over; otherwise it is greyed and not interactable. Pointer handlers track press and hover to
 * tint the icon. On a release inside the icon they play a click sound when active, or
 * "NoResources" when inactive. InstantiateEquipment creates the window under the game interface
 * and passes it this icon's rotateSpeed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EquipmentIcon : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	public string myWindowID;
	public GameObject equipmentWindow;
	public Image myIcon;
	public Button myButton;
	public float rotateSpeed;

	private bool active = false;
	private bool pointerIn = false;
	private bool pressed = false;

	private Color pressedColor = new Color (0.9f, 0.9f, 0.9f);

	void Start () 
	{
		if(GUICanvasSoul.Instance.controlsTutorialIsOver)
		{
			SetActive(true);
		}
		else
		{
			SetActive(false);
		}
	}

	public void SetActive(bool _isActive)
	{
		if(_isActive)
		{
			active = true;
			myIcon.color = Color.white;
			myButton.interactable = true;
		}
		else
		{
			active = false;
			myIcon.color = new Color(0.5f,0.5f,0.5f,1f);
			myButton.interactable = false;
		}
	}

	public void InstantiateEquipment()
	{
		if(active && GUICanvasSoul.Instance.CanOpenWindow(myWindowID, 1))
		{
			GameObject EqWindow = Instantiate(equipmentWindow, Vector3.zero, Quaternion.identity);
			EqWindow.transform.SetParent (GUICanvasSoul.Instance.gameInterface.transform, false);
			EqWindow.transform.localScale = Vector3.one;

			// The window divides drag pixels by this value to turn the player preview.
			EqWindow.GetComponent<EquipmentWindow>().RotateSpeed = rotateSpeed;
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		pointerIn = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		pointerIn = false;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		pressed = true;

		if(active)
		{
			myIcon.color = pressedColor;
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// Requiring pressed ignores releases of presses that did not start on this icon.
		if(pressed)
		{
			pressed = false;

			if(active)
			{
				myIcon.color = Color.white;

				if(pointerIn)
				{
					BackgroundSound.instance.PlaySound("MouseClick", 0f);
				}
			}
			else
			{
				if(pointerIn)
				{
					BackgroundSound.instance.PlaySound("NoResources", 0f);
				}
			}
		}
	}
}
