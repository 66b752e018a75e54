/*
 * Controls the icon that opens a craft window. Start unlocks it once, depending on whether the
 * player has the "workshopLevel1" skill. InstantiateCraft creates the window under the game
 * interface only when the icon is active and GUICanvasSoul allows the window id. Pointer handlers
 * tint the icon on press and play a click or refusal sound on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CraftIcon : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerEnterHandler,IPointerExitHandler {

    public string myWindowID;
    public GameObject craftWindow;

    public Image myIcon;
    public Button myButton;

    private bool active;

    private bool pointerIn;
    private bool pressed;
    Color pressedColor = new Color(0.9f, 0.9f, 0.9f);

    void Start()
    {
        // Checked only in Start, so a skill gained later does not unlock this icon unless
        // SetActive is called.
        if (GUICanvasSoul.Instance.GUICanvasPlayerStats.AchievedSkills.ContainsKey("workshopLevel1"))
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
        if (_isActive)
        {
            active = true;
            myIcon.color = Color.white;
            myButton.interactable = true;
        }
        else
        {
            active = false;
            // Inactive icons are drawn in opaque grey and the button is made non-interactable.
            myIcon.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            myButton.interactable = false;
        }
    }

    public void InstantiateCraft()
    {
        if (active)
        {
            if (GUICanvasSoul.Instance.CanOpenWindow(myWindowID, 1))
            {
                GameObject window = Instantiate(craftWindow, Vector3.zero, Quaternion.identity);
                // worldPositionStays is false, so the new window takes its local placement under
                // the interface instead of keeping its world position.
                window.transform.SetParent(GUICanvasSoul.Instance.gameInterface.transform, false);
                window.transform.localScale = Vector3.one;
            }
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
        // Sounds play only when the release happens with the pointer still over the icon.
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
