/*
 * Keeps one building button in step with whether that building can still be placed and afforded.
 * Init caches the player stats, starts the button greyed out and runs CheckForRes once. It then
 * subscribes CheckForRes to the inventory-changed event, so every inventory change re-evaluates
 * the button. CheckForRes compares the construct's list of finished buildings and the player's
 * item counts with this building's requirements, then calls SetMeActive. SetMeActive changes
 * colour and interactability only when the state actually flips. OnDestroy removes the
 * subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BuildingIcon : MonoBehaviour,IPointerDownHandler,IPointerUpHandler {

    public Button myButton;
    public Image myIcon;

    public BuildConstruct buildConstruct;
    public BuildInfo myInfo;
    PlayerStats playerStats;

    public string Id { get; set; }
    public UIHint hint { get; set; }

    bool woodEnough;
    bool stoneEnough;
    bool leatherEnough;
    bool ironEnough;

    bool active;

    Color pressedColor = new Color(0.9f, 0.9f, 0.9f);
    Color disabledColor = new Color(0.5f, 0.5f, 0.5f);
    bool pressed;

    /// <summary>
    /// Must be called before the icon is used, because CheckForRes reads playerStats and it is only
    /// assigned here.
    /// </summary>
    public void Init()
    {
        playerStats = GUICanvasSoul.Instance.GUICanvasPlayerStats;
        myIcon.color = disabledColor;
        myButton.interactable = false;
        CheckForRes();

        GUICanvasSoul.Instance.GUICanvasPlayerInventory.inventoryChangedEvent += CheckForRes;
    }

    public void CheckForRes()
    {
        // A building id already present in alreadyBuildsBuilded disables the icon outright,
        // whatever resources the player holds.
        for (int g = 0; g < buildConstruct.alreadyBuildsBuilded.Count; g++)
        {
            if (buildConstruct.alreadyBuildsBuilded[g] == myInfo.id)
            {
                SetMeActive(false);
                return;
            } 
        }
        // A flag is set only when resRequires has an entry for that resource and the matching
        // inventory count is at least the required amount. For example, Wood 10 with 12 wood in
        // stock sets woodEnough.
        foreach (KeyValuePair<ResourceTypes, int> value in myInfo.resRequires)
        {
            switch (value.Key)
            {
                case ResourceTypes.Wood:
                    if (value.Value <= playerStats.mainLogic.Inventory.GetItemCount("Item:Wood"))
                    {
                        woodEnough = true;
                    }
                    break;
                case ResourceTypes.Stone:
                    if (value.Value <= playerStats.mainLogic.Inventory.GetItemCount("Item:Stone"))
                    {
                        stoneEnough = true;
                    }
                    break;
                case ResourceTypes.Leather:
                    if (value.Value <= playerStats.mainLogic.Inventory.GetItemCount("Item:Leather"))
                    {
                        leatherEnough = true;
                    }
                    break;
                case ResourceTypes.Iron:
                    if (value.Value <= playerStats.mainLogic.Inventory.GetItemCount("Item:Iron"))
                    {
                        ironEnough = true;
                    }
                    break;
            }
        }
        // All four flags must be true. The icon therefore becomes active only when resRequires
        // lists Wood, Stone, Leather and Iron and each of them is covered.
        if (woodEnough&&stoneEnough&&leatherEnough&&ironEnough)
        {
            SetMeActive(true);
        }
        else
        {
            SetMeActive(false);
        }

        // The flags are cleared after each check so the next call starts from false rather than
        // keeping an earlier result.
        woodEnough = stoneEnough = leatherEnough = ironEnough = false;
    }

    /// <summary>
    /// The active field guards each branch, so repeated calls with the same value leave the icon
    /// untouched.
    /// </summary>
    void SetMeActive(bool _isActive)
    {
        if (_isActive)
        {
            if (!active)
            {
                myIcon.color = Color.white;
                myButton.interactable = true;
                active = true;
            }
        }
        else
        {
            if (active)
            {
                myIcon.color = disabledColor;
                myButton.interactable = false;
                active = false;
            }
        }
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        pressed = true;
        if (active)
        {
            pressed = true;
        }
    }

    /// <summary>
    /// The click sound plays when the icon is active and the refusal sound when it is not.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (pressed)
        {
            if (active)
            {
                BackgroundSound.instance.PlaySound("MouseClick", 0f);
                myIcon.color = Color.white;
            }
            else
            {
                BackgroundSound.instance.PlaySound("NoResources", 0f);
            }
        }
    }
    /// <summary>
    /// Unsubscribes so the inventory event no longer calls CheckForRes on a destroyed icon.
    /// </summary>
    private void OnDestroy()
    {
        GUICanvasSoul.Instance.GUICanvasPlayerInventory.inventoryChangedEvent -= CheckForRes;
    }
}
