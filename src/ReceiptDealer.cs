/*
 * Fills the craft window's ingredient panel for one recipe. Up to three slots get an icon, a
 * have/need count and a tooltip. The slot group is placed for one, two or three parts, and the
 * craft button and CraftWindow.isEnoughIngredients are set from the player's inventory.
 * RefreshCraftButton replays the last recipe, so the panel follows inventory changes. A null list
 * clears the panel.
 */
using Craft;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReceiptDealer : MonoBehaviour
{
  public Transform anchor2;
  public Transform anchor3;
  public Transform anchor1;
  public GameObject receipt12;
  public GameObject receipt2;
  public GameObject receipt3;
  public CraftWindow craftWindow;
  public CraftButton craftButton;
  public ReceiptItem[] receiptItem;
  public Image[] itemImage;
  public Text[] countText;
  public Sprite[] resourcesSprites;
  public List<CraftPartItem> ingredients;
  private Color notEnoughColor = Color.white;
  public PlayerStats playerStats;
  public PlayerInventory playerInventory;
  /// <summary>
  /// One flag per slot, sized for three to match the largest part count that the layout positions.
  /// </summary>
  private bool[] enoughIngredients = new bool[3];
  private string lastReceiptID = string.Empty;

    private void Awake()
    {
        notEnoughColor = ColorSystem.GetInstance().GetColor("red");
    }

    public void RefreshCraftButton()
    {
        // There is nothing to refresh until a recipe with a non-null part list has been set.
        if (lastReceiptID != string.Empty && ingredients != null)
        {
            SetIngredients(lastReceiptID, ingredients);
        }
    }

  public void SetIngredients(string receiptID, List<CraftPartItem> _ingredients)
  {
        lastReceiptID = receiptID;

        this.ingredients = _ingredients;

        
        // Reset first, so the null path and any missing part leave crafting disabled.
        craftWindow.isEnoughIngredients = false;

        // Every slot is cleared before filling, so slots beyond the new recipe's part count stay
        // hidden.
        for (int i = 0; i < itemImage.Length; i++)
        {
            this.enoughIngredients[i] = false;
            this.itemImage[i].enabled = false;
            this.countText[i].color = Color.white;
            receiptItem[i].GetComponent<PopUpController>().enabled = false;
        }

        receipt12.transform.position = anchor3.position;
        receipt12.SetActive(false);
        receipt2.SetActive(false);
        receipt3.SetActive(false);

        if (this.ingredients != null)
        {
            craftButton.SetInCraftZone(craftWindow.isInCraftZone);

            receipt12.SetActive(true);

            // receipt12 is shown for every recipe. It moves to anchor1 for one part and to anchor2
            // for two, and stays at anchor3 for three; receipt2 and receipt3 are turned on as the
            // part count grows.
            switch (ingredients.Count)
            {
                case 1:
                    receipt12.transform.position = anchor1.position;
                    break;
                case 2:
                    receipt2.SetActive(true);
                    receipt12.transform.position = anchor2.position;
                    break;
                case 3:
                    receipt2.SetActive(true);
                    receipt3.SetActive(true);
                    break;
            }
            for (int i = 0; i < ingredients.Count; i++)
            {
                receiptItem[i].id = ingredients[i].itemId;

                // Only parts whose id starts with "Item:" get an icon, a tooltip and an amount
                // check. Other parts keep their enough flag false.
                if (ingredients[i].itemId.StartsWith("Item:"))
                {
                    this.itemImage[i].sprite = Resources.Load<Sprite>(ItemSystem.GetInstance().GetBalance(ingredients[i].itemId).texturePath);
                    this.itemImage[i].enabled = true;
                    receiptItem[i].GetComponent<PopUpController>().enabled = this.enabled;

                    // For example, holding 2 of a part that needs 3 colours its count red, keeps
                    // the flag false, and shows the text "2 / 3".
                    if (this.playerInventory.GetItemCount(ingredients[i].itemId) < ingredients[i].count)
                    {
                        this.countText[i].color = notEnoughColor;
                    }
                    else
                    {
                        this.enoughIngredients[i] = true;
                    }
                }

                this.countText[i].text = this.playerInventory.GetItemCount(ingredients[i].itemId) + " / " + ingredients[i].count.ToString();

            }

            // The loop stops at the first missing part, with the button disabled using code 0. If
            // every part is present, the last pass enables the button when the product fits, or
            // disables it with code 1 when CanPaste fails.
            for (int i = 0; i < ingredients.Count; i++)
            {
                if (!enoughIngredients[i])
                {
                    craftWindow.isEnoughIngredients = false;
                    craftButton.CanCraft(false, 0);
                    break;
                }
                else
                {
                    craftWindow.isEnoughIngredients = true;
                    if (this.playerInventory.CanPaste(receiptID))
                    {
                        craftButton.CanCraft(true, 0);
                    }
                    else
                    {
                        craftButton.CanCraft(false, 1);
                    }
                }
                
            }
        }
        else
        {
            craftButton.CanCraft(false, 0);
        }


    }

}
