/*
 * Runs the craft window. On Start it registers with the GUI canvas singleton, hands the player's
 * stats and inventory to the ReceiptDealer, and subscribes to the close, inventory-change and
 * craft-radius events; it then shows the list for the starting type. SetList fetches the unlocked
 * recipes for a type, FillList rebuilds one list line per recipe and selects the first, and
 * ClickedLine moves the selection. CraftButton consumes the item ingredients and adds the product.
 * OnDestroy removes the three subscriptions that Start added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Craft;

public class CraftWindow : MonoBehaviour
{
    public string myID;

    public Transform listField;
    public Transform descField;
    public Transform effectDescAnchor;
    public GameObject listLineObject;
    public GameObject effectDescObject;
    public ReceiptDealer receiptDealer;
    public GameObject[] receiptTypes;

    /// <summary>
    /// Running local position for the next list line. Its y is recomputed for each line from
    /// listLineOffset and the line index.
    /// </summary>
    private Vector3 instVector = Vector3.zero;
    private Vector3 instEffectDescVector = Vector3.zero;

    public CraftType currentCraftItemType;
    public float listLineOffset;
    public float effectDescOffset;

    public string currentReceiptID;

    public Text basicDescription;

    #region private fields
    private GUICanvasSoul canvassoul;

    /// <summary>
    /// List line objects keyed by recipe id, so that ClickedLine can find the lines to highlight
    /// and unhighlight.
    /// </summary>
    private Dictionary<string, GameObject> listLinesActive = new Dictionary<string, GameObject>();
    private Dictionary<string, GameObject> effectDescsActive = new Dictionary<string, GameObject>();

    private Dictionary<string, CraftMainItem> receipts;

    /// <summary>
    /// Number of lines created in the current fill. It is also the index of the next line, and it
    /// is zero only while the first line is being made.
    /// </summary>
    private int receiptsLength;
    private int effectDescsLength;

    public bool isEnoughIngredients;
    public bool isInCraftZone;

    #endregion

    private void Start()
    {
        canvassoul = GUICanvasSoul.Instance;
        canvassoul.closeWindowEvent += CloseWindow;
        canvassoul.craftOpen = true;
        receiptDealer.playerStats = canvassoul.GUICanvasPlayerStats;
        receiptDealer.playerInventory = canvassoul.GUICanvasPlayerInventory;
        // The dealer refreshes its counts and craft button whenever the inventory changes.
        // OnDestroy removes this subscription again.
        receiptDealer.playerInventory.inventoryChangedEvent += receiptDealer.RefreshCraftButton;
        canvassoul.GUICanvasCraftWindow = this;
        // The current radius state is copied first, and the event below then keeps it in sync.
        isInCraftZone = canvassoul.InCraftRadius;
        canvassoul.InCraftRaduisEvent += SetInCraftZone;

        SetList(currentCraftItemType);

    }

    public void SetList(CraftType typeID)
    {
        // Only BEGIN, Armor, Goods and Traps are adopted. Any other type leaves
        // currentCraftItemType unchanged, while the tab highlighting below still compares against
        // the requested typeID.
        switch (typeID)
        {
            case CraftType.BEGIN:
                currentCraftItemType = CraftType.BEGIN;
                break;
            case CraftType.Armor:
                currentCraftItemType = CraftType.Armor;
                break;
            case CraftType.Goods:
                currentCraftItemType = CraftType.Goods;
                break;
            case CraftType.Traps:
                currentCraftItemType = CraftType.Traps;
                break;
        }

        // This is null when the player has no unlocked recipes of this type, and FillList handles
        // that case.
        receipts = CraftSystem.GetInstance().GetReceiptList(currentCraftItemType, canvassoul.GUICanvasMainLogic.Stat);

        FillList();

        for (int i = 0; i < receiptTypes.Length; i++)
        {
            if (receiptTypes[i].GetComponent<CraftListType>().typeID == typeID)
            {
                receiptTypes[i].GetComponent<CraftListType>().ShowType();
            }
            else
            {
                receiptTypes[i].GetComponent<CraftListType>().CloseType();
            }
        }
    }

    public void FillList()
    {

        if (listLinesActive.Count > 0)
        {
            // Old lines are destroyed and the dictionary is cleared before new lines are added.
            // The Add below would throw on an id that is still present.
            foreach(KeyValuePair<string, GameObject> clean in listLinesActive)
            {
                Destroy(clean.Value);
            }
            listLinesActive.Clear();
        }

        receiptsLength = 0;
        instVector = Vector3.zero;
        currentReceiptID = null;

        ClearDescription();

        if (receipts != null)
        {
            foreach (KeyValuePair<string, CraftMainItem> line in receipts)
            {
                // Lines stack along y by index. For example, with listLineOffset -40 the third
                // line (index 2) sits at y = -80.
                instVector.y = listLineOffset * receiptsLength;
                GameObject listLineInstance = Instantiate(listLineObject, listField.position, Quaternion.identity);
                listLinesActive.Add(line.Key, listLineInstance);
                // The line is parented with its world position kept, then its scale and local
                // position are set explicitly, so the layout comes from instVector alone.
                listLineInstance.transform.SetParent(listField, true);
                listLineInstance.transform.localScale = Vector3.one;
                listLineInstance.transform.localPosition = instVector;
                CraftListLine craftLine = listLineInstance.GetComponent<CraftListLine>();
                craftLine.receiptIcon.sprite = Resources.Load<Sprite>(ItemSystem.GetInstance().GetBalance(line.Key).texturePath);
                craftLine.nameText.text = LocalizationSystem.GetInstance().GetText(line.Key).ToUpper();
                craftLine.receiptID = line.Key;
                // The first recipe is selected automatically, so the ingredient panel and the
                // description are filled whenever any recipe is listed.
                if (receiptsLength == 0)
                {
                    currentReceiptID = line.Key;
                    listLineInstance.GetComponent<CraftListLine>().Clicked(true);
                    receiptDealer.SetIngredients(line.Key, line.Value.partItems);
                    FillDescription(line.Key);
                }
                receiptsLength++;
            }
        }
        else
        {
            // With no recipes, the dealer is given a null list. That hides its ingredient slots
            // and disables the craft button.
            receiptDealer.SetIngredients(null, null);
        }

    }

    public void ClearDescription()
    {
        basicDescription.text = null;

        if (effectDescsActive.Count > 0)
        {
            foreach (KeyValuePair<string, GameObject> clean in effectDescsActive)
            {
                Destroy(clean.Value);
            }
            effectDescsActive.Clear();
        }

        effectDescsLength = 0;
        // Effect description placement restarts from the anchor's position each time the
        // description is cleared.
        instEffectDescVector = effectDescAnchor.localPosition;
    }

    public void FillDescription(string _receiptID)
    {
        basicDescription.text = LocalizationSystem.GetInstance().GetText(_receiptID + "_Desc");
    }

    public void ClickedLine(string _receiptID)
    {
        // currentReceiptID must name an existing line. FillList sets it to the first line whenever
        // recipes are listed.
        listLinesActive[currentReceiptID].GetComponent<CraftListLine>().Unclicked(true);
        currentReceiptID = _receiptID;
        listLinesActive[_receiptID].GetComponent<CraftListLine>().Clicked(true);
        receiptDealer.SetIngredients(_receiptID, CraftSystem.GetInstance().GetReceipt(_receiptID).partItems);
        ClearDescription();
        FillDescription(_receiptID);
    }

    public void CraftButton()
    {
        // isEnoughIngredients is set by ReceiptDealer.SetIngredients. Room for the product is
        // checked separately through CanPaste.
        if (isEnoughIngredients)
        {
            if (receiptDealer.playerInventory.CanPaste(currentReceiptID))
            {
                List<CraftPartItem> currentCraftItemPartList = CraftSystem.GetInstance().GetReceipt(currentReceiptID).partItems;
                for (int i = 0; i < currentCraftItemPartList.Count; i++)
                {

                    // Only parts whose id starts with "Item:" are removed from the inventory.
                    // Other parts are not consumed.
                    if (currentCraftItemPartList[i].itemId.StartsWith("Item:"))
                    {
                        receiptDealer.playerInventory.RemoveItem(currentCraftItemPartList[i].itemId, currentCraftItemPartList[i].count);
                    }
                }

                Debug.Log("CRAFT SUCCESS: hvataet ingredientov");
                receiptDealer.playerInventory.AddItem(currentReceiptID, 1);
                // Running SetIngredients again updates the counts and the button state after the
                // inventory has changed.
                receiptDealer.SetIngredients(currentReceiptID, CraftSystem.GetInstance().GetReceipt(currentReceiptID).partItems);

                // Quest progress is notified with the id of the crafted recipe.
                QuestSystem.GetInstance().NotifyEvent(QuestDependency.DependencyType.Craft, currentReceiptID);
            }
            else
            {
                canvassoul.GUICanvasMessagesPanel.InstLine(LocalizationSystem.GetInstance().GetText("Message:fullinventory"));
                Debug.Log("CRAFT ERROR: net mesta dlya etoy veschi");
            }
        }

    }

    private void SetInCraftZone(bool _inCraftZone)
    {
        isInCraftZone = _inCraftZone;
        
    }

    public void CloseWindow(string _id)
    {
        // The close event carries a window id, so only the window whose myID matches closes
        // itself.
        if (_id == myID)
        {
            canvassoul.craftOpen = false;
            canvassoul.CloseWindow(myID);
            BackgroundSound.instance.PlaySound("MouseClick");
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        canvassoul.closeWindowEvent -= CloseWindow;
        receiptDealer.playerInventory.inventoryChangedEvent -= receiptDealer.RefreshCraftButton;
        canvassoul.InCraftRaduisEvent -= SetInCraftZone;
    }

}
