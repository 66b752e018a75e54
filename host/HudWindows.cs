// The HUD's inventory, craft, equipment, build and shelter windows as the scene and prefab files would hold them.
using ButtonExtended;
using Craft;
using UnityEngine;
using UnityEngine.UI;
using static Host.Scenes;

namespace Host
{
    public static class HudWindows
    {
        /// <summary>Gives the HUD icons and GUICanvasSoul the craft, equipment, build and shelter window prefabs (the hotbar is GameScene's).</summary>
        public static void Build(GUICanvasSoul soul, GameObject hud, GameObject gameInterface, WindowIconsController icons)
        {
            // The icons come from GameScene.Hud, which must already have stored craftIcon,
            // equipmentIcon and buildIcon in the controller, or these getters have nothing to
            // return.
            Set(icons.GetCraftIcon, "craftWindow", Engine.Asset(CraftWindow));
            Set(icons.GetEquipmentIcon, "equipmentWindow", Engine.Asset(EquipmentWindow));
            // The equipment icon receives a rotateSpeed of 2.
            Set(icons.GetEquipmentIcon, "rotateSpeed", 2f);
            Set(icons.GetBuildIcon, "buildWindow", Engine.Asset(BuildWindow));
            Set(soul, "shelterWindow", Engine.Asset(ShelterWindow));
        }

        // ------------------------------------------------------------ craft

        static GameObject CraftWindow()
        {
            GameObject window = Window("CraftWindow", "Window:craft");
            var craft = window.AddComponent<CraftWindow>();
            // myID is also passed as the close button's argument at the end of this method, so the
            // two stay tied to the same string.
            craft.myID = "craft";
            craft.listLineOffset = -40f;
            craft.listLineObject = Engine.Asset(CraftListLine);

            GameObject types = Ui("Types", window.transform);
            // The four tabs go in the order Weapons, Armor, Goods, Traps, and each tab's label id
            // is Craft: plus its name in lower case, for example Craft:weapons.
            craft.receiptTypes = new[]
            {
                CraftTab(types, "Weapons", CraftType.Weapon), CraftTab(types, "Armor", CraftType.Armor),
                CraftTab(types, "Goods", CraftType.Goods), CraftTab(types, "Traps", CraftType.Traps),
            };
            craft.listField = Ui("List", window.transform).transform;
            GameObject description = Ui("Description", window.transform);
            craft.descField = description.transform;
            craft.basicDescription = description.AddComponent<Text>();
            craft.effectDescAnchor = Ui("EffectAnchor", description.transform).transform;

            GameObject receipt = Ui("Receipt", window.transform);
            var dealer = receipt.AddComponent<ReceiptDealer>();
            craft.receiptDealer = dealer;
            dealer.craftWindow = craft;
            dealer.anchor1 = Ui("Anchor1", receipt.transform).transform;
            dealer.anchor2 = Ui("Anchor2", receipt.transform).transform;
            dealer.anchor3 = Ui("Anchor3", receipt.transform).transform;
            // Ingredient1 and Ingredient2 sit under receipt12, while Ingredient3 sits directly
            // under the receipt. Ingredient1 is not stored in a field and is reached only through
            // receiptItem.
            dealer.receipt12 = Ui("Ingredients", receipt.transform);
            Ingredient(dealer.receipt12, "Ingredient1");
            dealer.receipt2 = Ingredient(dealer.receipt12, "Ingredient2");
            dealer.receipt3 = Ingredient(receipt, "Ingredient3");
            // The search runs depth-first through Anchor1 to Anchor3, then Ingredients, then
            // Ingredient3, giving Ingredient1, 2, 3 in that order; true also finds inactive
            // objects.
            dealer.receiptItem = receipt.GetComponentsInChildren<ReceiptItem>(true);
            // Both arrays line up with receiptItem index by index. countText takes child 0 of each
            // ingredient, which is the Count object that Ingredient creates as its only child.
            dealer.itemImage = System.Array.ConvertAll(dealer.receiptItem, r => r.GetComponent<Image>());
            dealer.countText = System.Array.ConvertAll(dealer.receiptItem, r => r.transform.GetChild(0).GetComponent<Text>());

            GameObject buttonObject = Ui("CraftButton", window.transform);
            ((RectTransform)buttonObject.transform).sizeDelta = new Vector2(180f, 40f);
            var outline = buttonObject.AddComponent<Image>();
            outline.sprite = Resources.Load<Sprite>("Textures/UI/button_outline");
            var button = buttonObject.AddComponent<CraftButton>();
            dealer.craftButton = button;
            GameObject cooldown = Ui("Cooldown", buttonObject.transform);
            ((RectTransform)cooldown.transform).sizeDelta = new Vector2(0f, 40f);
            cooldown.AddComponent<Image>();
            GameObject craftObject = Ui("Craft", buttonObject.transform);
            GameObject tooFar = Ui("TooFar", buttonObject.transform);
            Label(tooFar, "Craft:toofar");
            // TooFar starts hidden next to the Craft text, and CraftButton has references to both
            // objects.
            tooFar.SetActive(false);
            Set(button, "craftButtonOutline", outline);
            Set(button, "craftButtonText", craftObject.AddComponent<Text>());
            Set(button, "craftObject", craftObject);
            Set(button, "tooFarObject", tooFar);
            Set(button, "bgRect", buttonObject.transform);
            Set(button, "cooldownRect", cooldown.transform);

            // The close button calls CloseWindow with the argument craft.
            ActionButton(window, "Close", "Window:close", craft, "CloseWindow", craft.myID);
            return window;
        }

        static GameObject CraftTab(GameObject parent, string name, CraftType type)
        {
            GameObject go = Ui(name, parent.transform);
            var listType = go.AddComponent<CraftListType>();
            listType.typeID = type;
            Set(listType, "activeFont", Resources.Load<Font>("Fonts/Bold"));
            Set(listType, "inactiveFont", Resources.Load<Font>("Fonts/Regular"));
            Label(Ui("Text", go.transform), "Craft:" + name.ToLower());
            var selected = Ui("Selected", go.transform).AddComponent<Image>();
            selected.sprite = Resources.Load<Sprite>("Textures/UI/tab_selected");
            // The selected marker starts disabled on every tab.
            selected.enabled = false;
            return go;
        }

        static GameObject Ingredient(GameObject parent, string name)
        {
            GameObject go = Ui(name, parent.transform);
            go.AddComponent<Image>();
            go.AddComponent<ReceiptItem>();
            PopUp(go, "Craft");
            // Count has to stay the first child, because CraftWindow reads it as GetChild(0).
            Ui("Count", go.transform).AddComponent<Text>();
            return go;
        }

        static GameObject CraftListLine()
        {
            GameObject line = Ui("CraftListLine", null);
            var craftLine = line.AddComponent<CraftListLine>();
            craftLine.receiptIcon = Ui("Icon", line.transform).AddComponent<Image>();
            craftLine.nameText = Ui("Name", line.transform).AddComponent<Text>();
            // Each list line carries bold and regular fonts for its active and inactive looks.
            Set(craftLine, "activeFont", Resources.Load<Font>("Fonts/Bold"));
            Set(craftLine, "inactiveFont", Resources.Load<Font>("Fonts/Regular"));
            return line;
        }

        // ------------------------------------------------------------ equipment

        static GameObject EquipmentWindow()
        {
            GameObject window = Window("EquipmentWindow", "Window:equipment");
            var equipment = window.AddComponent<EquipmentWindow>();
            equipment.myID = "equipment";
            // The four empty sprites go in the order head, body, weapon, boots, and every
            // equipment item shares this one array.
            Sprite[] empty = System.Array.ConvertAll(new[] { "head", "body", "weapon", "boots" }, s => Resources.Load<Sprite>("Textures/UI/empty_" + s));
            // One slot is created for each ItemType from Head up to, but not including,
            // EndEquipmentItems. Each slot object is named after its type.
            for (ItemSystem.ItemType type = ItemSystem.ItemType.Head; type < ItemSystem.ItemType.EndEquipmentItems; type++)
            {
                GameObject slot = Ui(type.ToString(), window.transform);
                slot.tag = "UI_Slot";
                var equipmentSlot = slot.AddComponent<EquipmentSlot>();
                equipmentSlot.CurrentItemType = type;
                equipmentSlot.thisImage = slot.AddComponent<Image>();
                equipmentSlot.BGSprite = new[] { Resources.Load<Sprite>("Textures/UI/slot"), Resources.Load<Sprite>("Textures/UI/slot_selected") };
                // Slots show BGSprite[0], the normal background, until they are selected.
                equipmentSlot.thisImage.sprite = equipmentSlot.BGSprite[0];
                GameObject item = Ui("Item", slot.transform);
                var equipmentItem = item.AddComponent<EquipmentItem>();
                equipmentItem.CurrentItemType = type;
                equipmentItem.thisImage = item.AddComponent<Image>();
                equipmentItem.emptySprites = empty;
                item.AddComponent<CanvasGroup>();
                // The equipment tooltip starts disabled.
                PopUp(item, "Equipment").enabled = false;
                equipment.equipmentSlots.Add(slot);
            }
            ActionButton(window, "Close", "Window:close", equipment, "CloseWindow", equipment.myID);
            return window;
        }

        // ------------------------------------------------------------ build

        static GameObject BuildWindow()
        {
            GameObject window = Window("BuildWindow", "Window:build");
            var build = window.AddComponent<BuildWindow>();
            build.myID = "build";
            build.listField = Ui("List", window.transform).transform;
            // Building icons are created from the BuildingIcon template into List.
            build.buildingIconObject = Engine.Asset(BuildingIcon);
            ActionButton(window, "Close", "Window:close", build, "CloseWindow", build.myID);
            return window;
        }

        static GameObject BuildingIcon()
        {
            GameObject go = Ui("BuildingIcon", null);
            var icon = go.AddComponent<BuildingIcon>();
            icon.myIcon = go.AddComponent<Image>();
            icon.myButton = go.AddComponent<Button>();
            // Each building icon carries a Building tooltip.
            PopUp(go, "Building");
            return go;
        }

        // ------------------------------------------------------------ shelter

        static GameObject ShelterWindow()
        {
            // A null title id leaves this window without a Title child.
            GameObject window = Window("ShelterWindow", null);
            var shelter = window.AddComponent<ShelterWindow>();
            shelter.myID = "shelter";
            // buildId sets both the sprite names and the skill tree's buildID, for example shelter
            // loads Textures/UI/shelter_1 and shelter_2.
            shelter.shelterModules = new[] { Module(shelter, "Shelter", "shelter"), Module(shelter, "Workshop", "workshop") };

            GameObject storage = Ui("Storage", window.transform);
            shelter.shelterInventoryUI = storage.AddComponent<ShelterInventoryUI>();
            // The storage reuses GameScene's inventory slot template, with Storage as the parent
            // of its slots.
            Set(shelter.shelterInventoryUI, "slotPrefab", Engine.Asset(GameScene.InventorySlot));
            Set(shelter.shelterInventoryUI, "slotsParent", storage.transform);

            GameObject pack = Ui("Pack", window.transform);
            pack.AddComponent<Image>();
            var packButton = pack.AddComponent<SimpleButton>();
            // The pack button has id 0, and the window reaches it through packShelterBtn.
            packButton.id = 0;
            Label(Ui("Text", pack.transform), "Window:pack");
            Set(shelter, "packShelterBtn", packButton);

            ActionButton(window, "Close", "Window:close", shelter, "CloseWindow", shelter.myID);
            return window;
        }

        static ShelterModule Module(ShelterWindow shelter, string name, string buildId)
        {
            // The module is created under the shelter window's own transform.
            GameObject go = Ui(name, shelter.transform);
            var module = go.AddComponent<ShelterModule>();
            module.shelterWindow = shelter;
            module.moduleImage = Ui("Icon", go.transform).AddComponent<Image>();
            PopUp(module.moduleImage.gameObject, "ShelterIcon");
            module.levelImage = Ui("Level", go.transform).AddComponent<Image>();
            module.moduleName = Ui("Name", go.transform).AddComponent<Text>();
            // Level and icon sprites each come in two entries, for levels 1 and 2.
            module.moduleLevels = new[] { Resources.Load<Sprite>("Textures/UI/level_1"), Resources.Load<Sprite>("Textures/UI/level_2") };
            module.moduleIcons = new[] { Resources.Load<Sprite>("Textures/UI/" + buildId + "_1"), Resources.Load<Sprite>("Textures/UI/" + buildId + "_2") };

            GameObject mask = Ui("UpgradeMask", go.transform);
            ((RectTransform)mask.transform).sizeDelta = new Vector2(160f, 40f);
            GameObject upgrade = Ui("Upgrade", mask.transform);
            var upgradeButton = upgrade.AddComponent<ShelterUpgradeButton>();
            upgradeButton.shelterWindow = shelter;
            upgradeButton.myTransform = (RectTransform)upgrade.transform;
            upgradeButton.myImage = upgrade.AddComponent<Image>();
            // Index 0 is the normal upgrade background and index 1 the hover one; the image starts
            // on index 0.
            upgradeButton.bgSprites = new[] { Resources.Load<Sprite>("Textures/UI/upgrade"), Resources.Load<Sprite>("Textures/UI/upgrade_hover") };
            upgradeButton.myImage.sprite = upgradeButton.bgSprites[0];
            upgradeButton.myOutline = Ui("Outline", upgrade.transform).AddComponent<Image>();
            upgradeButton.myText = Ui("Text", upgrade.transform).AddComponent<Text>();
            upgradeButton.myAnimationLine = Ui("AnimationLine", upgrade.transform);
            upgradeButton.myAnimationLine.AddComponent<Image>();
            PopUp(upgrade, "ShelterUpgradeButton");
            upgrade.SetActive(false);
            module.upgradeButton = upgrade;

            GameObject tree = Ui("SkillTree", go.transform);
            var builder = tree.AddComponent<SkillTreeBuilder>();
            builder.shelterWindow = shelter;
            builder.myModule = module;
            builder.buildID = buildId;
            // The category name template is a bare Text object built by an inline factory.
            builder.categoryName = Engine.Asset(() => Ui("CategoryName", null).AddComponent<Text>().gameObject);
            builder.skillIcon = Engine.Asset(SkillIcon);
            builder.lineObject = Engine.Asset(SkillLine);
            builder.hintObject = Engine.Asset(SkillHint);
            GameObject background = Ui("Background", tree.transform);
            background.AddComponent<Image>();
            Set(builder, "bgRect", background.transform);
            builder.categoryObjects = new[] { Ui("Category1", tree.transform), Ui("Category2", tree.transform) };
            // The two level objects load skill_level_1 and skill_level_2 in that order.
            builder.levelObjects = new[] { Level(tree, 1), Level(tree, 2) };
            module.mySkillTree = tree;

            // The whole module starts inactive after all its parts are wired.
            go.SetActive(false);
            return module;
        }

        static GameObject Level(GameObject tree, int level)
        {
            GameObject go = Ui("Level" + level, tree.transform);
            // The level number picks the sprite, for example level 2 loads
            // Textures/UI/skill_level_2.
            go.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/UI/skill_level_" + level);
            return go;
        }

        static GameObject SkillIcon()
        {
            GameObject go = Ui("SkillIcon", null);
            ((RectTransform)go.transform).sizeDelta = new Vector2(70f, 70f);
            var skill = go.AddComponent<SkillIcon>();
            skill.id = string.Empty;
            skill.mytransform = (RectTransform)go.transform;
            GameObject background = Ui("Background", go.transform);
            background.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/UI/skill_bg");
            skill.bgtransform = (RectTransform)background.transform;
            skill.icon = Ui("Icon", go.transform).AddComponent<Image>();
            skill.achievedObject = Ui("Achieved", go.transform);
            skill.achievedObject.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/UI/skill_achieved");
            // The achieved marker starts hidden.
            skill.achievedObject.SetActive(false);
            Set(skill, "achievedSprite", Resources.Load<Sprite>("Textures/UI/skill_cooldown"));
            Set(skill, "disappearDelay", 1f);
            GameObject buttons = Ui("Buttons", go.transform);
            // The Yes/No buttons sit 40 units below the icon's centre and start hidden.
            buttons.transform.localPosition = new Vector3(0f, -40f, 0f);
            SkillButton(buttons, "Yes", SkillButtons.SkillButtonType.Yes);
            SkillButton(buttons, "No", SkillButtons.SkillButtonType.No);
            buttons.SetActive(false);
            Set(skill, "buttons", buttons);
            skill.buttonsRect = (RectTransform)buttons.transform;
            PopUp(go, "Skill");
            return go;
        }

        static void SkillButton(GameObject parent, string name, SkillButtons.SkillButtonType type)
        {
            GameObject go = Ui(name, parent.transform);
            var button = go.AddComponent<SkillButtons>();
            button.currentButtonType = type;
            button.myBG = go.AddComponent<Image>();
            // The sprite name comes from the button name in lower case: Yes loads skill_yes and No
            // loads skill_no.
            button.myBG.sprite = Resources.Load<Sprite>("Textures/UI/skill_" + name.ToLower());
        }

        static GameObject SkillLine()
        {
            GameObject go = Ui("Line", null);
            ((RectTransform)go.transform).sizeDelta = new Vector2(20f, 4f);
            go.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/UI/skill_line");
            return go;
        }

        static GameObject SkillHint()
        {
            GameObject go = Ui("Hint", null);
            // Every hint shows the same label, Module:workshop_hint.
            Label(go, "Module:workshop_hint", false);
            return go;
        }

        // ------------------------------------------------------------ helpers

        /// <summary>A tooltip of the given PopUpController type on the object.</summary>
        static PopUpController PopUp(GameObject go, string type)
        {
            var popUp = go.AddComponent<PopUpController>();
            Set(popUp, "CurrentPopUpType", HudPanels.PopUpType(type));
            return popUp;
        }

        /// <summary>A window: background and, if given, a localized title.</summary>
        static GameObject Window(string name, string titleId)
        {
            GameObject window = Ui(name, null);
            window.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/UI/window_bg");
            // The title is a localized label on a Title child.
            if (titleId != null) Label(Ui("Title", window.transform), titleId);
            return window;
        }
    }
}
