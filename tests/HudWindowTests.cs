/*
 * Drives the HUD's hotbar and its equipment, craft, build and shelter windows as a player would.
 * Each test starts from a fresh world via Game.StartStanding, then uses key presses, drags between
 * named slots, clicks and frame steps, and checks the player's inventory, equipment, skills and
 * stats along with the sprites and texts the windows show. The helpers add the HUD root to every
 * path, so the tests name slots such as "Hotbar/Slot[1]". Inventory reads the canvas's player
 * inventory each time it is used. Item ids carry the "Item:" prefix, while sprite names are bare,
 * for example "Stick".
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class HudWindowTests
    {
        const string Hud = "Canvas/HUD/GameInterface/";

        /// <summary>
        /// The inventory is looked up through the canvas on every call and never cached, so it
        /// belongs to whichever player the canvas currently holds.
        /// </summary>
        static PlayerInventory Inventory { get { return GUICanvasSoul.Instance.GUICanvasPlayerInventory; } }

        static void Press(string key) { Host.Program.Run("press " + key); }

        /// <summary>
        /// drag takes a source path and a target path, both under the HUD, and the tests drop items
        /// both onto an empty slot and onto the item inside a slot.
        /// </summary>
        static void Drag(string from, string to) { Host.Program.Run("drag " + Hud + from + " " + Hud + to); }

        static string Text(string path) { return Game.Find(Hud + path).GetComponent<Text>().text; }

        /// <summary>
        /// The sprite name is how the tests tell a selected slot from a plain one, and which item a
        /// slot shows.
        /// </summary>
        static string Sprite(string path) { return Game.Find(Hud + path).GetComponent<Image>().sprite.name; }

        [Fact]
        public void HotkeysSelectASlotFEatsItsFoodAndDraggingMovesOrSwapsStacks()
        {
            Game.StartStanding();
            Assert.Equal("Item:Stick", Inventory.GetPeekItem(0).Id);

            // Number keys count from 1 while slots count from 0, so Alpha2 selects slot 1, the
            // berries, and swaps slot 1's and slot 0's sprites.
            Press("Alpha2");
            Assert.Equal(1, Inventory.ActiveSlot);
            Assert.Equal("slot_selected", Sprite("Hotbar/Slot[1]"));
            Assert.Equal("slot", Sprite("Hotbar/Slot[0]"));

            // F eats one berry from the selected stack, 3 down to 2, and the slot's count label
            // follows.
            Press("F");
            Assert.Equal(2, Inventory.GetItemCount("Item:Berries"));
            Assert.Equal("2", Text("Hotbar/Slot[1]/Item/Count"));

            // Dropping the stick on empty slot 3 moves it there and leaves slot 0 empty.
            Drag("Hotbar/Slot[0]/Item", "Hotbar/Slot[3]");
            Assert.Null(Inventory.GetPeekItem(0));
            Assert.Equal("Stick", Sprite("Hotbar/Slot[3]/Item"));

            // Dropping the berries onto the stick swaps the two stacks: the berries move to slot 3
            // with their count of 2, and the stick goes to slot 1.
            Drag("Hotbar/Slot[1]/Item", "Hotbar/Slot[3]/Item");
            Assert.Equal("Item:Berries", Inventory.GetPeekItem(3).Id);
            Assert.Equal("Item:Stick", Inventory.GetPeekItem(1).Id);
            Assert.Equal(2, Inventory.items[3].Count);

            Stat speed = GUICanvasSoul.Instance.GUICanvasPlayerStats.GetStat("Speed");
            float pace = speed.Value;
            Inventory.AddItem("Item:Potion", 1);
            // Alpha1 selects slot 0, which the first drag left empty, and the speed rise shows the
            // new potion sat there and F drank it.
            Press("Alpha1");
            Press("F");
            Assert.True(speed.Value > pace);
            // After 330 frames the potion's effect has expired and been removed from the active
            // effects.
            Game.Frames(330);
            Assert.False(GUICanvasSoul.Instance.GUICanvasPlayerStats.effectsController.ActiveEffects.ContainsKey("Eff_Potion"));
        }

        [Fact]
        public void FRoastsRawMeatOnTheBurningCampfireUnderThePointerAndEatsItElsewhere()
        {
            Game.StartStanding();
            PlayerLogic player = GUICanvasSoul.Instance.GUICanvasPlayerLogic;
            // The player is turned half round before building, and the fire's position is then
            // read back from the built campfire.
            player.transform.Rotate(0f, 180f, 0f);
            player.buildConstruct.BuildObject("campfire", 1, player, null, null);
            Vector3 fire = player.buildConstruct.BuildedBuilds["campfire"].transform.position;
            Inventory.AddItem("Item:RawMeat", 2);
            Press("Alpha3");
            // Aiming at the fire and waiting 10 frames lets the pointer settle on it before F.
            Game.Aim(fire);
            Game.Frames(10);
            Press("F");
            Assert.Equal(1, Inventory.GetItemCount("Item:RawMeat"));
            // Roasting uses one raw meat and leaves an active thrown item whose data names the
            // cooked meat.
            Assert.Contains(Object.FindObjectsOfType<ThrowItemController>(), t => t.gameObject.activeInHierarchy && t.GetData()["Item"].stringValue == "Item:CookedMeat");

            // With the mouse moved to a fixed screen point away from the fire, F eats the second
            // meat instead: the count reaches 0 and the cooked meat stays the only active thrown
            // item.
            Host.Program.Run("mouse 640 600");
            Game.Frames(10);
            Press("F");
            Assert.Equal(0, Inventory.GetItemCount("Item:RawMeat"));
            Assert.Single(Object.FindObjectsOfType<ThrowItemController>(), t => t.gameObject.activeInHierarchy);
        }

        [Fact]
        public void TheCraftWindowOpensOnceTheWorkshopIsLearnedAndCraftsAnUnlockedRecipeFromResources()
        {
            Game.StartStanding();
            PlayerStats stats = GUICanvasSoul.Instance.GUICanvasPlayerStats;
            Press("C");
            // C does nothing until the workshop skill is learned, so no craft window is made.
            Assert.Null(GameObject.Find("CraftWindow(Clone)"));

            stats.AddSkill("shelterLevel1");
            stats.AddSkill("toolsBasic");
            stats.AddSkill("workshopLevel1");
            Assert.True(Game.Find(Hud + "WindowIcons/CraftIcon").GetComponent<Button>().interactable);
            Press("C");
            Game.Frames(1);

            // The first three recipe lines, in order, are the axe, the club and the spear.
            string[] lines = Enumerable.Range(0, 3).Select(i => Text("CraftWindow/List/CraftListLine[" + i + "]/Name")).ToArray();
            Assert.Equal(new[] { "STONE AXE", "CLUB", "SPEAR" }, lines);
            // The count label reads owned over needed, so "0 / 3" means no units held of 3 needed.
            Assert.Equal("0 / 3", Text("CraftWindow/Receipt/Ingredients/Ingredient1/Count"));
            Assert.False(GUICanvasSoul.Instance.GUICanvasCraftWindow.isEnoughIngredients);

            Game.Click(Hud + "CraftWindow/List/CraftListLine[2]");
            // Selecting the spear puts a TooFar object under the craft button.
            Assert.NotNull(Game.Find(Hud + "CraftWindow/CraftButton/TooFar"));

            Inventory.AddItem("Item:Wood", 5);
            Game.Click(Hud + "CraftWindow/List/CraftListLine[1]");
            // The club needs 4 wood: "5 / 4". Its second ingredient row is hidden because the club
            // uses only wood.
            Assert.Equal("5 / 4", Text("CraftWindow/Receipt/Ingredients/Ingredient1/Count"));
            Assert.False(Game.Find(Hud + "CraftWindow/Receipt/Ingredients").transform.GetChild(1).gameObject.activeSelf);
            Game.Click(Hud + "CraftWindow/CraftButton");
            Game.Frames(20);
            Assert.Equal(1, Inventory.GetItemCount("Item:Club"));
            // Crafting the club spends 4 of the 5 wood and leaves 1, and the label updates to "1 /
            // 4".
            Assert.Equal(1, Inventory.GetItemCount("Item:Wood"));
            Assert.Equal("1 / 4", Text("CraftWindow/Receipt/Ingredients/Ingredient1/Count"));
            Inventory.AddItem("Item:Wood", 2);
            Game.Click(Hud + "CraftWindow/List/CraftListLine[0]");
            Assert.False(GUICanvasSoul.Instance.GUICanvasCraftWindow.isEnoughIngredients); // the axe's wood is there, its stone is not

            Game.Click(Hud + "CraftWindow/Types/Goods");
            Assert.Equal("STICK", Text("CraftWindow/List/CraftListLine[0]/Name"));
            Game.Click(Hud + "CraftWindow/Types/Armor");
            // The error count is noted before the workshop is built so that a new error in the
            // workshop code is caught.
            int errors = Engine.errorCount;
            PlayerLogic player = GUICanvasSoul.Instance.GUICanvasPlayerLogic;
            player.buildConstruct.BuildObject("workshop", 1, player, null, null);
            Game.Frames(2);
            Assert.Equal(errors, Engine.errorCount); // entering the workshop's radius with no recipe listed

            Press("Escape");
            Assert.Null(GameObject.Find("CraftWindow(Clone)"));
            Assert.False(GUICanvasSoul.Instance.gamePause);
        }
    
        [Fact]
        public void AWeaponDraggedFromTheHotbarIsEquippedAndDraggedBackIsTakenOff()
        {
            Game.StartStanding();
            MainEquipment equipment = GUICanvasSoul.Instance.GUICanvasPlayerLogic.GetEquipment;
            Inventory.AddItem("Item:Club", 1);
            // The preview is tilted 20 degrees here and checked at the end, to prove that opening
            // and closing the window leaves the tilt alone.
            Transform overview = GUICanvasSoul.Instance.PlayerObject.GetComponent<PlayerOverviewController>().playerOverviewObject.transform;
            overview.localRotation = Quaternion.Euler(20f, 0f, 0f);
            Press("V");
            Game.Frames(1);
            Assert.Equal("empty_weapon", Sprite("EquipmentWindow/Weapon/Item"));

            Drag("Hotbar/Slot[1]/Item", "EquipmentWindow/Weapon");
            // Berries dropped on the weapon slot are refused, so the stack of 3 stays and no
            // weapon is equipped.
            Assert.Equal(3, Inventory.GetItemCount("Item:Berries"));
            Assert.Null(equipment.GetItemObject(ItemSystem.ItemType.Weapon));

            Drag("Hotbar/Slot[2]/Item", "EquipmentWindow/Weapon");
            // The club in slot 2 is equipped and leaves slot 2 empty, and the weapon slot shows
            // its sprite.
            Assert.Equal("Item:Club", equipment.GetItemObject(ItemSystem.ItemType.Weapon).Id);
            Assert.Null(Inventory.GetPeekItem(2));
            Assert.Equal("Club", Sprite("EquipmentWindow/Weapon/Item"));

            Drag("EquipmentWindow/Weapon/Item", "Hotbar/Slot[5]");
            // Dragging the weapon back to slot 5 takes it off, and the slot shows the empty
            // placeholder again.
            Assert.Null(equipment.GetItemObject(ItemSystem.ItemType.Weapon));
            Assert.Equal("Item:Club", Inventory.GetPeekItem(5).Id);
            Assert.Equal("empty_weapon", Sprite("EquipmentWindow/Weapon/Item"));

            Drag("EquipmentWindow/Body/Item", "Hotbar/Slot[6]");
            // Dragging from the empty body slot must not put anything, such as wood, into the
            // inventory.
            Assert.Equal(0, Inventory.GetItemCount("Item:Wood"));
            Stat cold = GUICanvasSoul.Instance.GUICanvasPlayerStats.GetStat("Cold");
            // The Cold coefficient is noted before the coat is put on, to compare after it is
            // taken off.
            float coeff = cold.CoeffDelta;
            Inventory.AddItem("Item:FurCoat", 1);
            Drag("Hotbar/Slot[2]/Item", "EquipmentWindow/Body");
            // Dropping the coat on its own slot, and then on the berries in slot 1, must leave it
            // equipped: a wear slot does not swap with a non-armour stack.
            Drag("EquipmentWindow/Body/Item", "EquipmentWindow/Body");
            Drag("EquipmentWindow/Body/Item", "Hotbar/Slot[1]");
            Assert.Equal("Item:FurCoat", equipment.GetItemObject(ItemSystem.ItemType.Body).Id);
            Assert.Equal("FurCoat", Sprite("EquipmentWindow/Body/Item"));
            Drag("EquipmentWindow/Body/Item", "Hotbar/Slot[6]");
            Game.Frames(2);
            // After the coat comes off and 2 frames pass, Cold's coefficient is back to what it
            // was before the coat.
            Assert.Equal(coeff, cold.CoeffDelta);

            Game.Click(Hud + "EquipmentWindow/Close");
            Game.Frames(1);
            Assert.Null(GameObject.Find("EquipmentWindow(Clone)"));
            Assert.True(GUICanvasSoul.Instance.IsNoOpenWindows());
            Assert.Equal(20f, overview.localEulerAngles.x, 1); // the overview keeps its tilt
        }
    
        [Fact]
        public void TheBuildWindowPlacesAnAffordableShelterWhoseWindowResearchesTheCampfireBuiltNext()
        {
            Game.StartStanding();
            PlayerStats stats = GUICanvasSoul.Instance.GUICanvasPlayerStats;
            BuildConstruct builds = GUICanvasSoul.Instance.GUICanvasPlayerLogic.buildConstruct;
            Press("B");
            Game.Frames(1);
            // At first the build list holds one building, which is not affordable with an empty
            // inventory.
            Assert.Equal(1, Game.Find(Hud + "BuildWindow/List").transform.childCount);
            Assert.False(Game.Find(Hud + "BuildWindow/List/BuildingIcon").GetComponent<Button>().interactable);

            Inventory.AddItem("Item:Wood", 18);
            Inventory.AddItem("Item:Stone", 7);
            Game.Click(Hud + "BuildWindow/List/BuildingIcon");
            Game.Frames(1);
            Assert.Null(GameObject.Find("BuildWindow(Clone)"));
            // Placing the shelter spends 15 of the 18 wood (18 - 15 = 3), closes the build window
            // and grants shelterLevel1.
            Assert.Equal(3, Inventory.GetItemCount("Item:Wood"));
            Assert.True(stats.AchievedSkills.ContainsKey("shelterLevel1"));

            // Swinging at the shelter uses it and opens its window.
            Game.Swing(builds.BuildedBuilds["shelter"].transform.position);
            Assert.Equal("SHELTER", Text("ShelterWindow/Shelter/Name"));
            Assert.Equal("campfire", Sprite("ShelterWindow/Shelter/SkillTree/Category1/SkillIcon/Icon"));
            Game.Click(Hud + "ShelterWindow/Shelter/SkillTree/Category1/SkillIcon");
            // A research needs both a click on the icon and a click on its Yes button.
            Game.Click(Hud + "ShelterWindow/Shelter/SkillTree/Category1/SkillIcon/Buttons/Yes");
            Game.Frames(40);
            Assert.True(stats.AchievedSkills.ContainsKey("campfire"));
            // Researching the campfire spends the last 3 wood and all 7 stone, and the next icon
            // in the same category becomes evasion.
            Assert.Equal(0, Inventory.GetItemCount("Item:Wood") + Inventory.GetItemCount("Item:Stone"));
            Assert.Equal("evasion", Sprite("ShelterWindow/Shelter/SkillTree/Category1/SkillIcon[1]/Icon"));

            Press("Escape");
            Assert.Null(GameObject.Find("ShelterWindow(Clone)"));
            Inventory.AddItem("Item:Wood", 5);
            Inventory.AddItem("Item:Stone", 3);
            Press("B");
            Game.Frames(1);
            // With 5 wood the shelter, at index 0, can no longer be afforded, while the campfire
            // at index 1 can be built.
            Assert.False(Game.Find(Hud + "BuildWindow/List/BuildingIcon[0]").GetComponent<Button>().interactable);
            Game.Click(Hud + "BuildWindow/List/BuildingIcon[1]");
            Assert.True(builds.BuildedBuilds.ContainsKey("campfire"));
        }

        [Fact]
        public void TheShelterUpgradeIsOfferedFromThreeSkillsOnScoutingRaisesTheCameraAndTheUpgradeOpensTheStorage()
        {
            Game.StartStanding();
            PlayerLogic player = GUICanvasSoul.Instance.GUICanvasPlayerLogic;
            // BuildObject places the shelter directly at level 1, with no cost and no build
            // window.
            player.buildConstruct.BuildObject("shelter", 1, player, null, null);
            BuildObject shelter = player.buildConstruct.BuildedBuilds["shelter"];
            foreach (string skill in new[] { "campfire", "evasion", "toolsBasic" }) player.Stat.AddSkill(skill);
            Inventory.AddItem("Item:Wood", 24);
            Inventory.AddItem("Item:Stone", 14);

            Game.Swing(shelter.transform.position);
            // A level 1 shelter has no storage slots.
            Assert.Equal(0, Game.Find(Hud + "ShelterWindow/Storage").transform.childCount);
            GameObject upgrade = Game.Find(Hud + "ShelterWindow/Shelter/UpgradeMask/Upgrade");
            // The upgrade is shown without its animation line while the leather it needs is
            // missing.
            Assert.False(upgrade.transform.Find("AnimationLine").gameObject.activeSelf); // greyed: no leather
            Inventory.AddItem("Item:Leather", 2);
            // The camera height is taken before researching scouting, which must raise it by more
            // than 0.5.
            float height = Camera.main.transform.position.y;
            Assert.Equal("scouting", Sprite("ShelterWindow/Shelter/SkillTree/Category1/SkillIcon[2]/Icon"));
            Game.Click(Hud + "ShelterWindow/Shelter/SkillTree/Category1/SkillIcon[2]");
            Game.Click(Hud + "ShelterWindow/Shelter/SkillTree/Category1/SkillIcon[2]/Buttons/Yes");
            Game.Frames(40);
            Assert.True(player.Stat.AchievedSkills.ContainsKey("scouting"));
            Assert.True(Camera.main.transform.position.y > height + 0.5f);
            // Once leather is held and the three skills are known, the upgrade turns white and its
            // animation line shows, so it is on offer.
            Assert.Equal(Color.white, upgrade.GetComponent<Image>().color);
            Assert.True(upgrade.transform.Find("AnimationLine").gameObject.activeSelf);
            Press("Escape");
            // The window is closed and opened again before the upgrade is clicked.
            Game.Swing(shelter.transform.position);
            Assert.True(Game.Find(Hud + "ShelterWindow/Shelter/UpgradeMask/Upgrade").activeSelf);
            Game.Click(Hud + "ShelterWindow/Shelter/UpgradeMask/Upgrade");
            Game.Frames(40);

            Assert.True(player.Stat.AchievedSkills.ContainsKey("shelterLevel2"));
            Assert.Equal(2, shelter.BuildLevel);
            Assert.Equal(2, Singleton<SkillController>.GetInstance().ShelterLevel);
            Assert.Equal("level_2", Sprite("ShelterWindow/Shelter/Level"));
            // The upgrade spends all the remaining wood, sets the shelter and the skill controller
            // to level 2, and gives the storage 2 slots.
            Assert.Equal(0, Inventory.GetItemCount("Item:Wood"));
            Assert.Equal(2, Game.Find(Hud + "ShelterWindow/Storage").transform.childCount);

            Drag("Hotbar/Slot[1]/Item", "ShelterWindow/Storage/Slot[1]");
            // The berries stack of 3 moves whole from hotbar slot 1 into storage slot 1, leaving
            // none in the player's inventory.
            Assert.Equal(3, shelter.GetComponent<ShelterInventory>().GetItemCount("Item:Berries"));
            Assert.Equal("Berries", Sprite("ShelterWindow/Storage/Slot[1]/Item"));
            Assert.Equal(0, Inventory.GetItemCount("Item:Berries"));
        }
    }
}
