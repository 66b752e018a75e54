/*
 * Shows a tooltip window while the pointer is over this object. On enter, it asks GUICanvasSoul to
 * close any existing popup, subscribes ClosePopUp to the canvas's popUpInstantiationEvent, creates
 * the canvas's popUpWindow prefab near the cursor under gameInterface, and fills it according to
 * CurrentPopUpType. Exit, pointer down and destruction all destroy the window and unsubscribe.
 * Filling sets texts and flags such as additionalinfo, isequip or resources on PopUpUIWindow, and
 * tints required resource counts red when the inventory holds too few.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class PopUpController : MonoBehaviour, 
	IPointerDownHandler,
	IPointerEnterHandler,
	IPointerExitHandler
{
	/// <summary>
	/// Selects which Summon method fills the popup. Values other than Custom and LifeStat read
	/// their data from a component on the same object, or on a parent for ShelterIcon.
	/// </summary>
	private enum PopUpType { Custom, LifeStat, Effect, Inventory, Equipment, Building, Craft, Skill, ShelterUpgradeButton, ShelterIcon }

	[SerializeField] private PopUpType CurrentPopUpType = PopUpType.Custom;

	/// <summary>
	/// Localization key shown upper-cased as the only text of a Custom popup.
	/// </summary>
	[Header("If Type Is Custom")]
	[SerializeField] private string PopUpCustomTextID = string.Empty;

	/// <summary>
	/// Stat name; a label text is set here only for Health, Stamina, Hunger and Cold.
	/// </summary>
	[Header("If Type Is LifeStat")]
	[SerializeField] private string CurrentLifeStat = string.Empty;

	/// <summary>
	/// Offset added to the mouse position in screen pixels; the default (6, -6, 0) places the
	/// window 6 units right of and 6 below the cursor.
	/// </summary>
	[Header("Inst Vector")]
	[SerializeField] private Vector3 PopUpDistance = new Vector3(6, -6, 0);

	/// <summary>
	/// The live popup instance, or null (Unity null after Destroy); the close paths check it before
	/// closing.
	/// </summary>
	GameObject myPopUp;
	GUICanvasSoul canvassoul;
	PlayerLogic playerLogic;
	/// <summary>
	/// White until Awake replaces it with the ColorSystem's red; used to flag missing resources.
	/// </summary>
	Color redColor = Color.white;

	void Awake ()
	{
		redColor = Singleton<ColorSystem>.GetInstance().GetColor("red");
	}

	void Start()
	{
		canvassoul = GUICanvasSoul.Instance;
		playerLogic = canvassoul.GUICanvasPlayerLogic;
	}

	/// <summary>
	/// Destroys the window and unsubscribes, so a later popUpInstantiationEvent does not call back
	/// into this controller.
	/// </summary>
	public void ClosePopUp()
	{
		Destroy(myPopUp);
		canvassoul.popUpInstantiationEvent -= ClosePopUp;
	}

	public void OnPointerEnter (PointerEventData eventData)
	{
		InstPopUpWindow();
	}

	public void OnPointerExit (PointerEventData eventData)
	{
		if(myPopUp != null)
		{
			ClosePopUp();
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if(myPopUp != null)
		{
			ClosePopUp();
		}
	}

	void InstPopUpWindow()
	{
		canvassoul.CloseExistingPopUp();
		// Subscribing lets the canvas close this window from elsewhere through
		// popUpInstantiationEvent.
		canvassoul.popUpInstantiationEvent += ClosePopUp;
		GameObject instPopUp = Instantiate(canvassoul.popUpWindow, Input.mousePosition + PopUpDistance, Quaternion.identity);
		PopUpUIWindow popWindow = instPopUp.GetComponent<PopUpUIWindow>();
		myPopUp = instPopUp;
		// worldPositionStays keeps the cursor-relative position while moving under gameInterface.
		// Scale is then set to one, so the window takes the parent's scale rather than the value
		// adjusted to keep its world size.
		instPopUp.transform.SetParent(canvassoul.gameInterface.transform, true);
		instPopUp.transform.localScale = Vector3.one;
        switch (CurrentPopUpType)
        {
            case PopUpType.Custom:
                {
                    SummonCustom(popWindow);
                    break;
                }
            case PopUpType.LifeStat:
                {
                    SummonLifeStat(popWindow);
                    break;
                }
            case PopUpType.Effect:
                {
                    SummonEffect(popWindow);
                    break;
                }
            case PopUpType.Inventory:
                {
                    SummonInventory(popWindow);
                    break;
                }
            case PopUpType.Equipment:
                {
                    SummonEquipment(popWindow);
                    break;
                }
            case PopUpType.Building:
                {
					SummonBuilding(popWindow);
                    break;
                }
            case PopUpType.Craft:
                {
                    SummonCraft(popWindow);
                    break;
                }
            case PopUpType.Skill:
                {
                    SummonSkill(popWindow);
                    break;
                }
            case PopUpType.ShelterUpgradeButton:
                {
                    SummonShelterUpgradeButton(popWindow);
                    break;
                }
            case PopUpType.ShelterIcon:
                {
                    SummonShelterIcon(popWindow);
                    break;
                }
        }
	}

	void SummonCustom(PopUpUIWindow popup)
	{
		popup.nameText.text = LocalizationSystem.GetInstance().GetText(PopUpCustomTextID).ToUpper();
	}

	/// <summary>
	/// The label shows the value at the moment of opening, rounded. For example, Health.Value 72.6
	/// rounds to 73 and gives "HEALTH:  73 / 100". LifeStatListening receives the same stat name.
	/// </summary>
	void SummonLifeStat(PopUpUIWindow popup)
	{
		popup.SetLabelFontRegular();
		popup.growingYpos = true;
		popup.LifeStatListening(CurrentLifeStat);
		switch(CurrentLifeStat)
		{
		case "Health":
			popup.nameText.text = CurrentLifeStat.ToUpper() + ":  " + Mathf.Round(canvassoul.GUICanvasPlayerStats.Health.Value).ToString() + " / 100";
			break;
		case "Stamina":
			popup.nameText.text = CurrentLifeStat.ToUpper() + ":  " + Mathf.Round(canvassoul.GUICanvasPlayerStats.Stamina.Value).ToString() + " / 100";
			break;
		case "Hunger":
			popup.nameText.text = CurrentLifeStat.ToUpper() + ":  " + Mathf.Round(canvassoul.GUICanvasPlayerStats.Hunger.Value).ToString() + " / 100";
			break;
		case "Cold":
			popup.nameText.text = CurrentLifeStat.ToUpper() + ":  " + Mathf.Round(canvassoul.GUICanvasPlayerStats.Cold.Value).ToString() + " / 100";
			break;
		}
	}

	/// <summary>
	/// The name comes from the EffectIcon's myname, used as a localization key.
	/// </summary>
	void SummonEffect(PopUpUIWindow popup)
	{
		EffectIcon icon = GetComponent<EffectIcon>();
		popup.SetLabelFontRegular();
		popup.growingYpos = true;
		popup.nameText.text = LocalizationSystem.GetInstance().GetText(icon.myname).ToUpper();
	}

	/// <summary>
	/// The description key is the item id plus _Desc. Head, Body, Weapon and Boots count as
	/// equippable, and all but Head also show durability from the inventory slot's item, skipped
	/// when the slot returns null. For example, Durability 37.2 of 50 shows 38/50 because of
	/// CeilToInt.
	/// </summary>
	void SummonInventory(PopUpUIWindow popup)
	{
		InventoryItem inv = GetComponent<InventoryItem>();
		popup.growingYpos = true;
		popup.nameText.text = LocalizationSystem.GetInstance().GetText(inv.ItemId).ToUpper();
		popup.additionalinfo = true;
		popup.descText.text = LocalizationSystem.GetInstance().GetText(inv.ItemId + "_Desc").ToUpper();
		ItemSystem.ItemType _type = Singleton<ItemSystem>.GetInstance().GetBalance(inv.ItemId).type;

		if (_type == ItemSystem.ItemType.Head || _type == ItemSystem.ItemType.Body || _type == ItemSystem.ItemType.Weapon || _type == ItemSystem.ItemType.Boots)
		{
			popup.equipText.text = LocalizationSystem.GetInstance().GetText("Interface:equippable").ToUpper();
			popup.isequip = true;
			if(_type != ItemSystem.ItemType.Head) //gear with durability
			{
				ItemObject item = playerLogic.Inventory.GetPeekItem(inv.SlotID);
				if(item != null)
				{
					popup.durabilityText.text = LocalizationSystem.GetInstance().GetText("Interface:durability").ToUpper() + ": " + Mathf.CeilToInt(item.Durability) + "/" + item.DefaultDurability;
					popup.isdurability = true;
					if(_type == ItemSystem.ItemType.Weapon) //weapon damage info
					{
						// The damage range adds the player's AttackForce stat to the weapon's
						// balance values: a stat of 2–4 with a weapon of 5–8 shows 7-12.
						popup.damageText.text = LocalizationSystem.GetInstance().GetText("Interface:damage").ToUpper() + ": " + (playerLogic.Stat.GetStat("AttackForce").MinValue + Singleton<WeaponSystem>.GetInstance().GetBalance(inv.ItemId).minValue) + "-" + (playerLogic.Stat.GetStat("AttackForce").MaxValue + Singleton<WeaponSystem>.GetInstance().GetBalance(inv.ItemId).maxValue);
						popup.isdamage = true;
					}
				}
			}
		}
		else if (Singleton<ItemSystem>.GetInstance().GetBalance(inv.ItemId).fireusable && _type == ItemSystem.ItemType.Resources)
		{
			// Only fire-usable resources, which are never equippable, reach this branch and get
			// the cookable label.
			popup.cookText.text = LocalizationSystem.GetInstance().GetText("Interface:cookable").ToUpper();
			popup.iscook = true;
		}
	}
	
	/// <summary>
	/// Same layout as the inventory popup, but the item instance comes from the equipped slot of
	/// the matching type, and growingYpos is not set.
	/// </summary>
	void SummonEquipment(PopUpUIWindow popup)
	{
		EquipmentItem equip = GetComponent<EquipmentItem>();
		popup.nameText.text = LocalizationSystem.GetInstance().GetText(equip.ItemID).ToUpper();
		popup.additionalinfo = true;
		popup.descText.text = LocalizationSystem.GetInstance().GetText(equip.ItemID + "_Desc").ToUpper();
		ItemSystem.ItemType _type = Singleton<ItemSystem>.GetInstance().GetBalance(equip.ItemID).type;
		if (_type == ItemSystem.ItemType.Head || _type == ItemSystem.ItemType.Body || _type == ItemSystem.ItemType.Weapon || _type == ItemSystem.ItemType.Boots)
		{
			popup.equipText.text = LocalizationSystem.GetInstance().GetText("Interface:equippable").ToUpper();
			popup.isequip = true;
			if(_type != ItemSystem.ItemType.Head) //gear with durability
			{
				ItemObject item = playerLogic.GetEquipment.GetItemObject(_type);
				if(item != null)
				{
					popup.durabilityText.text = LocalizationSystem.GetInstance().GetText("Interface:durability").ToUpper() + ": " + Mathf.CeilToInt(item.Durability) + "/" + item.DefaultDurability;
					popup.isdurability = true;
					if(_type == ItemSystem.ItemType.Weapon) //weapon damage info
					{
						popup.damageText.text = LocalizationSystem.GetInstance().GetText("Interface:damage").ToUpper() + ": " + (playerLogic.Stat.GetStat("AttackForce").MinValue + Singleton<WeaponSystem>.GetInstance().GetBalance(equip.ItemID).minValue) + "-" + (playerLogic.Stat.GetStat("AttackForce").MaxValue + Singleton<WeaponSystem>.GetInstance().GetBalance(equip.ItemID).maxValue);
						popup.isdamage = true;
					}
				}
			}
		}
		else if (Singleton<ItemSystem>.GetInstance().GetBalance(equip.ItemID).fireusable && _type == ItemSystem.ItemType.Resources)
		{
			popup.cookText.text = LocalizationSystem.GetInstance().GetText("Interface:cookable").ToUpper();
			popup.iscook = true;
		}
	}

	/// <summary>
	/// Each required resource of the four known types gets its count, shown in red when the
	/// inventory count under "Item:" plus the enum name is lower. For example, 10 Wood needed with
	/// 7 Item:Wood held shows 10 in red. Each popup is a new instance, so colours start from the
	/// prefab.
	/// </summary>
	void SummonBuilding(PopUpUIWindow popup)
	{
		BuildingIcon build = GetComponent<BuildingIcon>();
		popup.growingXpos = true;
		popup.growingYpos = true;
		popup.nameText.text = LocalizationSystem.GetInstance().GetText("Building:" + build.myInfo.id).ToUpper();
		popup.additionalinfo = true;
		popup.resources = true;
		foreach (KeyValuePair<ResourceTypes, int> res in build.myInfo.resRequires)
		{
			switch(res.Key)
			{
			case ResourceTypes.Wood:
				popup.resWoodText.text = res.Value.ToString();
				if(res.Value > playerLogic.Inventory.GetItemCount("Item:" + res.Key.ToString()))
					popup.resWoodText.color = redColor;
				break;
			case ResourceTypes.Stone:
				popup.resStoneText.text = res.Value.ToString();
				if(res.Value > playerLogic.Inventory.GetItemCount("Item:" + res.Key.ToString()))
					popup.resStoneText.color = redColor;
				break;
			case ResourceTypes.Leather:
				popup.resLeatherText.text = res.Value.ToString();
				if(res.Value > playerLogic.Inventory.GetItemCount("Item:" + res.Key.ToString()))
					popup.resLeatherText.color = redColor;
				break;
			case ResourceTypes.Iron:
				popup.resIronText.text = res.Value.ToString();
				if(res.Value > playerLogic.Inventory.GetItemCount("Item:" + res.Key.ToString()))
					popup.resIronText.color = redColor;
				break;
			}
		}
		popup.descText.text = LocalizationSystem.GetInstance().GetText("Building:" + build.myInfo.id + "_Desc").ToUpper();
	}

	/// <summary>
	/// Ids starting with Res: get only a name. Other ids also get a description and an equippable
	/// or cookable label, but no durability or damage, since no item instance exists.
	/// </summary>
	void SummonCraft(PopUpUIWindow popup)
	{
		ReceiptItem rec = GetComponent<ReceiptItem>();
		popup.nameText.text = LocalizationSystem.GetInstance().GetText(rec.id).ToUpper();
		if(!rec.id.StartsWith("Res:"))
		{
			popup.additionalinfo = true;
			popup.descText.text = LocalizationSystem.GetInstance().GetText(rec.id + "_Desc").ToUpper();
			ItemSystem.ItemType _type = Singleton<ItemSystem>.GetInstance().GetBalance(rec.id).type;
			if (_type == ItemSystem.ItemType.Head || _type == ItemSystem.ItemType.Body || _type == ItemSystem.ItemType.Weapon || _type == ItemSystem.ItemType.Boots)
			{
				popup.equipText.text = LocalizationSystem.GetInstance().GetText("Interface:equippable").ToUpper();
				popup.isequip = true;
			}
			else if (Singleton<ItemSystem>.GetInstance().GetBalance(rec.id).fireusable && _type == ItemSystem.ItemType.Resources)
			{
				popup.cookText.text = LocalizationSystem.GetInstance().GetText("Interface:cookable").ToUpper();
				popup.iscook = true;
			}
		}
	}

	/// <summary>
	/// An empty SkillIcon.id means the icon describes skill.info and shows its costs and
	/// description; otherwise only the Skill: name for that id is shown.
	/// </summary>
	void SummonSkill(PopUpUIWindow popup)
	{
		SkillIcon skill = GetComponent<SkillIcon>();
		if(skill.id == string.Empty)
		{
			popup.nameText.text = LocalizationSystem.GetInstance().GetText("Skill:" + skill.info.id).ToUpper();
			popup.additionalinfo = true;
			popup.resources = true;
			foreach (KeyValuePair<ResourceTypes, int> res in skill.info.ReqResources)
			{
				switch(res.Key)
				{
				case ResourceTypes.Wood:
					popup.resWoodText.text = res.Value.ToString();
					if(res.Value > playerLogic.Inventory.GetItemCount("Item:" + res.Key.ToString()))
						popup.resWoodText.color = redColor;
					break;
				case ResourceTypes.Stone:
					popup.resStoneText.text = res.Value.ToString();
					if(res.Value > playerLogic.Inventory.GetItemCount("Item:" + res.Key.ToString()))
						popup.resStoneText.color = redColor;
					break;
				case ResourceTypes.Leather:
					popup.resLeatherText.text = res.Value.ToString();
					if(res.Value > playerLogic.Inventory.GetItemCount("Item:" + res.Key.ToString()))
						popup.resLeatherText.color = redColor;
					break;
				case ResourceTypes.Iron:
					popup.resIronText.text = res.Value.ToString();
					if(res.Value > playerLogic.Inventory.GetItemCount("Item:" + res.Key.ToString()))
						popup.resIronText.color = redColor;
					break;
				}
			}
			popup.descText.text = LocalizationSystem.GetInstance().GetText("Skill:" + skill.info.id + "_Desc").ToUpper();
		}
		else
		{
			popup.nameText.text = LocalizationSystem.GetInstance().GetText("Skill:" + skill.id).ToUpper();
		}
	}

	/// <summary>
	/// Mirrors the skill cost layout, keyed by the upgrade's id under Skill:.
	/// </summary>
	void SummonShelterUpgradeButton(PopUpUIWindow popup)
	{
		ShelterUpgradeButton upg = GetComponent<ShelterUpgradeButton>();
		popup.nameText.text = LocalizationSystem.GetInstance().GetText("Skill:" + upg.myUpgrade.id).ToUpper();
		popup.additionalinfo = true;
		popup.resources = true;
		foreach (KeyValuePair<ResourceTypes, int> res in upg.myUpgrade.ReqResources)
		{
			switch(res.Key)
			{
			case ResourceTypes.Wood:
				popup.resWoodText.text = res.Value.ToString();
				if(res.Value > playerLogic.Inventory.GetItemCount("Item:" + res.Key.ToString()))
					popup.resWoodText.color = redColor;
				break;
			case ResourceTypes.Stone:
				popup.resStoneText.text = res.Value.ToString();
				if(res.Value > playerLogic.Inventory.GetItemCount("Item:" + res.Key.ToString()))
					popup.resStoneText.color = redColor;
				break;
			case ResourceTypes.Leather:
				popup.resLeatherText.text = res.Value.ToString();
				if(res.Value > playerLogic.Inventory.GetItemCount("Item:" + res.Key.ToString()))
					popup.resLeatherText.color = redColor;
				break;
			case ResourceTypes.Iron:
				popup.resIronText.text = res.Value.ToString();
				if(res.Value > playerLogic.Inventory.GetItemCount("Item:" + res.Key.ToString()))
					popup.resIronText.color = redColor;
				break;
			}
		}
		popup.descText.text = LocalizationSystem.GetInstance().GetText("Skill:" + upg.myUpgrade.id + "_Desc").ToUpper();
	}

	/// <summary>
	/// Reads the module from this object or its parents. The two level-one values show Building:
	/// texts for shelter and workshop; any other level shows the Skill: texts for that level name.
	/// </summary>
	void SummonShelterIcon(PopUpUIWindow popup)
	{
		ShelterModule module = GetComponentInParent<ShelterModule>();
		popup.additionalinfo = true;
		if(module.myLevelSkill == "shelterLevel1")
		{
			popup.nameText.text = LocalizationSystem.GetInstance().GetText("Building:shelter").ToUpper();
			popup.descText.text = LocalizationSystem.GetInstance().GetText("Building:shelter_Desc").ToUpper();
		}
		else if(module.myLevelSkill == "workshopLevel1")
		{
			popup.nameText.text = LocalizationSystem.GetInstance().GetText("Building:workshop").ToUpper();
			popup.descText.text = LocalizationSystem.GetInstance().GetText("Building:workshop_Desc").ToUpper();
		}
		else
		{
			popup.nameText.text = LocalizationSystem.GetInstance().GetText("Skill:" + module.myLevelSkill).ToUpper();
			popup.descText.text = LocalizationSystem.GetInstance().GetText("Skill:" + module.myLevelSkill + "_Desc").ToUpper();
		}
	}

	/// <summary>
	/// Closing here keeps the popup and its event subscription from outliving this controller.
	/// </summary>
	void OnDestroy()
	{
		if(myPopUp != null)
		{
			ClosePopUp();
		}
	}
}
