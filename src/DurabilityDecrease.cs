/*
 * Once a second, wears down the player's equipped weapon by one durability point. When durability
 * is no longer above 1, it shows a broken popup over the player, plays a sound, removes the weapon
 * from the equipment and notifies observers.
 */
using System;
using System.Collections;
using UnityEngine;


public class DurabilityDecrease : MonoBehaviour
{
    void Start()
    {
        this.StartCoroutine(Decrease());
    }

    IEnumerator Decrease()
    {
        var l_PlayerLogic = GUICanvasSoul.Instance.GUICanvasPlayerLogic;
        var currWeapon = l_PlayerLogic.GetEquipment.GetItemObject(ItemSystem.ItemType.Weapon);
        while (true)
        {
            // Example: durability 3 becomes 2, then 1, and the third tick breaks the weapon.
            if (currWeapon.Durability > 1)
            {
                currWeapon.Durability-- ;
            }
            else
            {
                PopUpWorldTextController.CreatePopUpText(currWeapon.Id.Replace("Item:", String.Empty).ToUpper() + " " + LocalizationSystem.GetInstance().GetText("Item:Broken"), l_PlayerLogic.myTransform.position + Vector3.up);

                l_PlayerLogic.GetMainSound.PlaySound("ItemBroken", true, false, false);

                l_PlayerLogic.GetEquipment.PopItemObject(ItemSystem.ItemType.Weapon);
                GUICanvasSoul.Instance.GUICanvasPlayerLogic.NotifyObservers();
            }

            yield return new WaitForSeconds(1f);
        }
    }
}
