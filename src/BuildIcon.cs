/*
 * Greys out the icon and disables its button until it is activated; a click then opens the build
 * window under the game interface if the canvas allows it. The pointer events only drive feedback:
 * a press darkens an active icon, and a release over it plays a click sound, or a refusal sound
 * while inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// The HUD icon that opens the build menu (BuildWindow); active once the controls tutorial is over.
/// </summary>
public class BuildIcon : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	public string myWindowID;
	public GameObject buildWindow;
	public Image myIcon;
	public Button myButton;

	private bool active = false;
	private bool pointerIn = false;
	/// <summary>
	/// Set on pointer down, so a release that follows no press on this icon is ignored.
	/// </summary>
	private bool pressed = false;

	private Color pressedColor = new Color(0.9f, 0.9f, 0.9f);

	void Start()
	{
		SetActive(GUICanvasSoul.Instance.controlsTutorialIsOver);
	}

	public void SetActive(bool _isActive)
	{
		active = _isActive;
		if (_isActive)
		{
			myIcon.color = Color.white;
			myButton.interactable = true;
		}
		else
		{
			myIcon.color = new Color(0.5f, 0.5f, 0.5f, 1f);
			myButton.interactable = false;
		}
	}

	public void InstantiateBuild()
	{
		// Both the icon's own state and the canvas must allow the window; otherwise nothing opens.
		if (active && GUICanvasSoul.Instance.CanOpenWindow(myWindowID, 1))
		{
			GameObject window = Instantiate(buildWindow, Vector3.zero, Quaternion.identity);
			// With false the local values are kept, so the window, created at the world origin,
			// sits at the interface's origin; its scale is then forced to one.
			window.transform.SetParent(GUICanvasSoul.Instance.gameInterface.transform, false);
			window.transform.localScale = Vector3.one;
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
		if (active)
		{
			myIcon.color = pressedColor;
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (pressed)
		{
			pressed = false;
			if (active)
			{
				myIcon.color = Color.white;
				if (pointerIn)
				{
					BackgroundSound.instance.PlaySound("MouseClick", 0f);
				}
			}
			else if (pointerIn)
			{
				BackgroundSound.instance.PlaySound("NoResources", 0f);
			}
		}
	}
}
