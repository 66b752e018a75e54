/*
 * Runs the craft button inside a craft window. Pointer enter, exit, down and up drive the button
 * colours and sounds. Releasing inside a craftable, idle, in-range button starts CraftAnimation,
 * which grows a cooldown bar and then calls the window's CraftButton. The window sets availability
 * and label through CanCraft. SetInCraftZone follows GUICanvasSoul's craft-radius event and
 * switches between the craft and too-far views for recipes that need a nearby station.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Craft;

public class CraftButton : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerEnterHandler,IPointerExitHandler {

    CraftWindow craftWindow;
    GUICanvasSoul canvasSoul;

    [SerializeField]
    Image craftButtonOutline;
    [SerializeField]
    Text craftButtonText;
    [SerializeField]
    GameObject craftObject, tooFarObject;

    Color pressedColor = new Color(0.3f,0.3f,0.3f);
    Color hoverColor = new Color(0.7f, 0.7f, 0.7f);
    Color disabledColor = new Color(0f, 0f, 0f);
    [SerializeField]
    bool canCraft;
    /// <summary>
    /// Five flags together set the button state. pressed tracks the pointer press, pointerIn tracks
    /// hover, crafting is true while the bar fills, and tooFarActive is true while the too-far view
    /// shows.
    /// </summary>
    bool pressed, pointerIn, crafting, tooFarActive;

    [SerializeField]
    RectTransform bgRect, cooldownRect;

    RectTransform thisTransform;
    /// <summary>
    /// craftWindow is found in Awake, before Start subscribes SetInCraftZone, which reads it.
    /// </summary>
    void Awake()
    {
        craftWindow = GetComponentInParent<CraftWindow>();
    }

    void Start()
    {
        canvasSoul = GetComponentInParent<GUICanvasSoul>();
        canvasSoul.InCraftRaduisEvent += SetInCraftZone;
        thisTransform = GetComponent<RectTransform>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        pointerIn = true;
        if (canCraft && !pressed)
        {
            craftButtonText.color = craftButtonOutline.color = hoverColor;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        pointerIn = false;
        if (canCraft && !pressed)
        {
            craftButtonText.color = craftButtonOutline.color = Color.white;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pressed = true;
        if (canCraft && !crafting && !tooFarActive)
        {
            craftButtonText.color = craftButtonOutline.color = pressedColor;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // A craft needs a press and release on the button with the pointer still inside. Releasing
        // outside only restores the white colour.
        if (pressed)
        {
            pressed = false;
            if (canCraft && !crafting && !tooFarActive)
            {
                if (pointerIn)
                {
                    BackgroundSound.instance.PlaySound("MouseClick", 0f);
                    BackgroundSound.instance.PlaySound("Craft", 0f);
                    craftButtonText.color = craftButtonOutline.color = hoverColor;
                    StartCoroutine("CraftAnimation");
                }
                else
                {
                    craftButtonText.color = craftButtonOutline.color = Color.white;
                }
            }
            else if (pointerIn)
            {
                BackgroundSound.instance.PlaySound("NoResources", 0f);
            }
        }
    }

    /// <summary>
    /// The bar grows by 360 units per second until it is at least as wide as the background. A
    /// 180-wide background starting from 0 takes about half a second. The craft fires once the bar
    /// is full, and then the bar returns to its original width.
    /// </summary>
    IEnumerator CraftAnimation()
    {
        crafting = true;
        Vector2 originalSize = cooldownRect.sizeDelta;
        while (cooldownRect.sizeDelta.x<bgRect.sizeDelta.x)
        {
            Vector2 currentSize = cooldownRect.sizeDelta;
            currentSize.x += Time.deltaTime*360;
            cooldownRect.sizeDelta = currentSize;
            yield return new WaitForEndOfFrame();
        }

        craftWindow.CraftButton();
        cooldownRect.sizeDelta = originalSize;
        crafting = false;
        yield break;
    }

    /// <summary>
    /// Label 0 shows "CRAFT" and 1 shows "FULL"; other values keep the current text. When the
    /// button is enabled with the pointer inside, the colour is left as it is.
    /// </summary>
    public void CanCraft(bool _can, int _label)
    {
        switch (_label)
        {
            case 0:
                craftButtonText.text = "Craft".ToUpper();
                break;
            case 1:
                craftButtonText.text = "Full".ToUpper();
                break;
            default: break;
        }
        canCraft = _can;
        if (!_can)
        {
            craftButtonText.color = craftButtonOutline.color = disabledColor;
        }
        else
        {
            if (!pointerIn)
            {
                craftButtonText.color = craftButtonOutline.color = Color.white;
            }
        }
    }

    public void SetInCraftZone(bool _inCraftZone)
    {
        // The zone only matters when a recipe is selected and that recipe requires being near.
        // Otherwise the craft view is brought back if the too-far view was showing.
        if (craftWindow.currentReceiptID != null && CraftSystem.GetInstance().GetReceipt(craftWindow.currentReceiptID).near)
        {
            if (_inCraftZone)
            {
                tooFarObject.SetActive(false);
                craftObject.SetActive(true);
                tooFarActive = false;
            }
            else
            {
                craftObject.SetActive(false);
                tooFarObject.SetActive(true);
                tooFarActive = true;
            }
        }
        else
        {
            if (tooFarActive)
            {
                tooFarObject.SetActive(false);
                craftObject.SetActive(true);
                tooFarActive = false;
            }
        }
    }

    /// <summary>
    /// Removes the handler that Start added to the craft-radius event.
    /// </summary>
    void OnDestroy()
    {
        canvasSoul.InCraftRaduisEvent -= SetInCraftZone;
    }
}
