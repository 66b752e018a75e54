/*
 * Checks the HUD's panels the way a player meets them. Each test starts a fresh world through
 * Game.StartStanding, which resets the engine, seeds the random generator and gives a new home
 * folder, and the collection attribute in Game.cs runs the tests one at a time. Each test then
 * drives the game with console commands, key presses, clicks and frame steps through Game and
 * Host.Program. It asserts on scene objects found by path, on GUICanvasSoul's flags, and on the
 * player's stats and inventory. A window that has been closed is checked by searching for its
 * "(Clone)" name, which shows it was destroyed and not just hidden.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class HudPanelTests
    {
        const string Hud = "Canvas/HUD/GameInterface/";
        const string Console = Hud + "Console/";

        /// <summary>
        /// Gathers the text of every active Text component on the object and below it, in hierarchy
        /// order, so a panel's lines can be compared as one array.
        /// </summary>
        static string[] Texts(string path)
        {
            return Game.Find(path).GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
        }

        /// <summary>
        /// "teleport_home" is expected to be rejected, so the log ends with the accepted line and
        /// then one error line, and the same two lines must still be there after the window is
        /// destroyed and made again.
        /// </summary>
        [Fact]
        public void TheConsoleRunsCommandsRejectsUnknownOnesAndKeepsItsHistory()
        {
            PlayerLogic player = Game.StartStanding().GetComponent<PlayerLogic>();
            Game.Command("item_Wood_5_add");
            Game.Command("teleport_home");
            // The first Game.Command opened the console with its button, and the second found it
            // already open and typed straight in.
            Assert.True(GUICanvasSoul.Instance.consoleOpen);
            Assert.Equal(5, player.Inventory.GetItemCount("Item:Wood"));
            // An accepted command is logged as typed, while the unknown one leaves only the error
            // text and not the command itself.
            Assert.Equal(new[] { "item_Wood_5_add", "Error: command is not correct" }, Texts(Console + "ConsoleWindow/Log"));

            Game.Click(Console + "ConsoleWindow/Close");
            Assert.False(GUICanvasSoul.Instance.consoleOpen);
            Assert.Null(GameObject.Find("ConsoleWindow(Clone)"));
            Game.Click(Console + "Button");
            // The window was destroyed, yet reopening shows both lines, so the history outlives
            // the window object.
            Assert.Equal(2, Texts(Console + "ConsoleWindow/Log").Length);
        }

        [Fact]
        public void SaveWorldFromTheConsoleIsWhatContinueLoads()
        {
            PlayerLogic player = Game.StartStanding().GetComponent<PlayerLogic>();
            player.Inventory.AddItem("Item:LeatherBoots", 1);
            Host.Program.Run("press Alpha3");
            Host.Program.Run("press F");
            Host.Program.Run("hold D 100");
            // The position is taken after D was held for 100 frames, so the check compares the
            // walked-to point and not the spawn.
            Vector3 saved = player.transform.position;
            Game.Command("item_Wood_5_add");
            Game.Command("item_Berries_3_remove");
            player.Stat.GetStat("Hunger").Value = 56.5f;
            // Durability is read before saving, and the loaded boots must match it within 0.01
            // either way.
            float boots = player.GetEquipment.GetItemObject(ItemSystem.ItemType.Boots).Durability;

            // SaveAndContinue returns the canvas's new player after the load, so the old reference
            // is replaced and no longer checked.
            player = Game.SaveAndContinue();
            Assert.Equal(5, player.Inventory.GetItemCount("Item:Wood"));
            Assert.Equal(0, player.Inventory.GetItemCount("Item:Berries"));
            // The range lets hunger fall by up to 0.7 during the frames spent quitting, loading
            // and standing up, but never rise above the saved 56.5.
            Assert.InRange(player.Stat.GetStat("Hunger").Value, 55.8f, 56.5f);
            Assert.InRange(player.GetEquipment.GetItemObject(ItemSystem.ItemType.Boots).Durability, boots - 0.01f, boots + 0.01f);
            Assert.InRange(Vector3.Distance(saved, player.transform.position), 0f, 0.5f);
        }

        [Fact]
        public void TheTabButtonOpensTheTabWindowAndEscapeClosesIt()
        {
            Game.StartStanding();
            Game.Click(Hud + "Tab/Button");
            Assert.True(GUICanvasSoul.Instance.tabOpen);
            Assert.True(Game.Find(Hud + "Tab/TabWindow").activeInHierarchy);

            Host.Program.Run("press Escape");
            Assert.False(GUICanvasSoul.Instance.tabOpen);
            // Escape destroys the tab window, so no object of that name is left in the scene.
            Assert.Null(GameObject.Find("TabWindow"));
        }

        [Fact]
        public void TheMapOpensOnMAndTheCompassAndClosesOnItsButtonAndEscape()
        {
            Game.StartStanding();
            Host.Program.Run("press M");
            var map = Game.Find(Hud + "map").GetComponent<Map.MapWindow>();
            // The tile named "20 - 20" has a sprite once the map opens, so the tile images are
            // filled in on opening.
            Assert.NotNull(Game.Find(Hud + "map/MapScrollView/Content/Holder/20 - 20").GetComponent<Image>().sprite);
            Assert.NotNull(map.GetComponentsInChildren<Map.MapIcon>().SingleOrDefault(i => i.id == "player"));
            Assert.Equal(Vector3.one, Game.Find(Hud + "map/Slider").transform.localScale);
            // While the map is open, the canvas refuses to open the map again.
            Assert.False(GUICanvasSoul.Instance.CanOpenWindow("map", 1));

            Game.Click(Hud + "map/SimpleButton");
            Assert.True(GUICanvasSoul.Instance.IsNoOpenWindows());
            Game.Click(Hud + "Compass");
            Assert.NotNull(GameObject.Find("map"));
            Host.Program.Run("press Escape");
            Assert.Null(GameObject.Find("map"));
            // Escape closes the map and leaves the game unpaused, so here it does not fall through
            // to the pause menu.
            Assert.False(GUICanvasSoul.Instance.gamePause);
        }

        [Fact]
        public void AWorldWiderThanTallLoadsSoAndItsMapKeepsTheRowsAndFadesNewlyOpenedTilesIn()
        {
            Game.StartStanding();
            Game.SaveAndContinue(world =>
            {
                // The saved bounds are edited between the save and Continue, so only the vertical
                // count becomes 39 and the horizontal count stays 40.
                Bson.BSONObject bounds = Bson.SimpleBSON.Load(System.IO.File.ReadAllBytes(world + "/Bounds.byte"));
                bounds["verticalTileCount"] = 39;
                System.IO.File.WriteAllBytes(world + "/Bounds.byte", Bson.SimpleBSON.Dump(bounds));
            });
            WorldGeneration.GameWorld loaded = AdapterWorldManager.GetInstance().gameWorld;
            Assert.Equal(new[] { 40, 39 }, new[] { loaded.HorizontalCount, loaded.VerticialCount });

            // Open_Map presumably reveals the tiles, and the console is closed before M so that
            // the key reaches the game.
            Game.Command("Open_Map");
            Game.Click(Console + "ConsoleWindow/Close");
            Host.Program.Run("press M");
            // The grid's column count follows the horizontal count of 40 and not the smaller
            // vertical 39, so each row keeps its full width.
            Assert.Equal(40, Game.Find(Hud + "map/MapScrollView/Content/Holder").GetComponent<GridLayoutGroup>().constraintCount);
            Game.Frames(30);
            // After 30 frames the alpha of tile 0 - 0 is strictly between 0.1 and 0.9, which means
            // a newly opened tile is caught mid-fade and not shown at once.
            Assert.InRange(Game.Find(Hud + "map/MapScrollView/Content/Holder/0 - 0").GetComponent<Image>().color.a, 0.1f, 0.9f);
        }

        [Fact]
        public void FellingATreeShowsTheFirstWoodThoughtForFourSeconds()
        {
            Game.StartStanding();
            MiningLogic tree = Object.FindObjectsOfType<MiningLogic>().First(m => m.ActorID == "Tree");
            // Setting Health to zero directly is enough to fell the tree by the next frame, with
            // no swing needed.
            tree.Stat.GetStat("Health").Value = 0;
            Game.Frames(1);
            Assert.Equal("WOOD. I CAN BUILD SOMETHING WITH THIS.", Game.Find(Hud + "MindWindow/Text").GetComponent<Text>().text);
            // After 125 more frames the thought window has been destroyed.
            Game.Frames(125);
            Assert.Null(GameObject.Find("MindWindow(Clone)"));
        }

        [Fact]
        public void MessageLinesAndEffectIconsComeAndGo()
        {
            Game.StartStanding();
            Host.Program.Run("press W");
            Game.Command("effect_Poison_add");
            Game.Frames(20);
            // Pressing W produces exactly one message line, the movement hint, and poison adds an
            // icon whose sprite is named after the effect.
            Assert.Equal(new[] { "Move with W, A, S, D; the mouse turns you." }, Texts(Hud + "Messages"));
            Assert.Equal("Poison", Game.Find(Hud + "Effects/EffectIcon").GetComponent<Image>().sprite.name);
            Host.Program.Run("hover " + Hud + "Effects/EffectIcon");

            // After 320 frames both the hint and the poison icon have gone.
            Game.Frames(320);
            Assert.DoesNotContain("Move with W, A, S, D; the mouse turns you.", Texts(Hud + "Messages"));
            Assert.Null(GameObject.Find("EffectIcon(Clone)"));
            // the pointed icon's tooltip went with it, and the canvas no longer calls it
            Assert.Null(GameObject.Find("PopUpWindow(Clone)"));
            // The private popUpInstantiationEvent is read by reflection: it must be null, so
            // nothing is left waiting to open a tooltip for the destroyed icon.
            Assert.Null(typeof(GUICanvasSoul).GetField("popUpInstantiationEvent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GUICanvasSoul.Instance));

            // lines that rise into place: a new one pushes up the one still rising
            MessagesPanel panel = GUICanvasSoul.Instance.GUICanvasMessagesPanel;
            // A start offset of 30 makes each new line begin lower and rise into place, and "two"
            // arrives after only 3 frames, while "one" is still moving.
            panel.startYOffset = 30f;
            panel.InstLine("one");
            Game.Frames(3);
            panel.InstLine("two");
            Game.Frames(30);
            RectTransform[] lines = panel.GetComponentsInChildren<MessagesPanelLine>().Select(l => l.myRect).ToArray();
            // The first line must sit above the second by the second's height plus 2 to 6. For
            // example, with a height of 20 the gap must be 22 to 26.
            Assert.InRange(lines[0].localPosition.y - lines[1].localPosition.y, lines[1].sizeDelta.y + 2f, lines[1].sizeDelta.y + 6f);
        }

        [Fact]
        public void AWorldTextPopupFadesGoesBackToThePoolAndIsReused()
        {
            Game.StartStanding();
            Game.Command("effect_Poison_add");
            Game.Frames(10);
            // Single means poison spawned exactly one world-text popup, showing the effect's name.
            var popup = Object.FindObjectsOfType<PopUpWorldTextController>().Single();
            Text text = popup.GetComponentInChildren<Text>();
            Assert.Equal("Poison", text.text);
            // Ten frames in, the alpha is between 0.5 and 0.99, so the fade has begun but has not
            // finished.
            Assert.InRange(text.color.a, 0.5f, 0.99f);

            Game.Frames(60);
            // After it fades, the popup is deactivated and not destroyed, so it stays available
            // for reuse.
            Assert.False(popup.gameObject.activeSelf);
            Game.Command("woodstone");
            // The next popup is the same instance, active again, and Single shows that no second
            // one was made.
            Assert.Same(popup, Object.FindObjectsOfType<PopUpWorldTextController>().Single());
            Assert.True(popup.gameObject.activeSelf);
        }

        [Fact]
        public void WoodAndStoneGatheredBeforeTheirTutorialStepPassItWhenItComes()
        {
            Game.StartStanding();
            Host.Program.Run("press W");
            Game.Command("item_Wood_15_add");
            Game.Command("item_Stone_5_add");
            Game.Frames(500);
            // The wood and stone were given before their tutorial steps came up, and within 500
            // frames the tutorial still reached step 4, so each step passed as soon as it arrived.
            Assert.Equal(4, TutorialSystem.GetInstance().currentStep);
            Assert.Contains("Research the campfire in your shelter.", Texts(Hud + "Messages"));
        }

        [Fact]
        public void PointingAtAnInventoryItemShowsItsTooltip()
        {
            Game.StartStanding();
            Host.Program.Run("hover " + Hud + "Hotbar/Slot/Item");
            // The tooltip shows the stick's name and then its description, in that order.
            Assert.Equal(new[] { "STICK", "A DRY STICK. HOLD IT TO A FIRE TO MAKE A TORCH." }, Texts(Hud + "PopUpWindow"));

            // A hover with no path moves the pointer off the item, and the tooltip is destroyed.
            Host.Program.Run("hover");
            Assert.Null(GameObject.Find("PopUpWindow(Clone)"));
        }

        [Fact]
        public void DeathShowsTheDeathScreenWhoseButtonsRestartOrQuit()
        {
            Game.StartStanding();
            Game.Command("stats_Health_0");
            Assert.True(GUICanvasSoul.Instance.playerIsDead);
            // "DAYS SURVIVED: 1" comes from a death on the first day of a new world.
            Assert.Equal(new[] { "YOU DIED", "DAYS SURVIVED: 1", "RESTART", "QUIT" }, Texts("Canvas/DeathMessage"));

            GUICanvasSoul dead = GUICanvasSoul.Instance;
            Game.Click("Canvas/DeathMessage/Restart");
            Game.Frames(40);
            // Restart reloads the Game scene, so a new canvas instance replaces the dead one.
            Assert.NotEqual(dead, GUICanvasSoul.Instance);
            Assert.False(GUICanvasSoul.Instance.playerIsDead);
            Assert.Equal("Game", Engine.activeScene);

            // These steps repeat StartStanding's stand-up, so that the second death happens in the
            // restarted world.
            Game.Frames(90);
            Host.Program.Run("press Space");
            Game.Frames(100);
            Game.Command("stats_Health_0");
            Game.Click("Canvas/DeathMessage/Quit");
            Game.Frames(40);
            Assert.Equal("MainMenu", Engine.activeScene);
        }

        [Fact]
        public void ShuteyeShowsItsWindowUntilThePlayerWakesUpAndOfflineItKills()
        {
            PlayerLogic player = Game.StartStanding().GetComponent<PlayerLogic>();
            // A NetworkManager exists only while Cold is set to zero and is destroyed before any
            // frame runs. The player still falls into shuteye, so the game decides at the moment
            // the stat changes.
            var network = new GameObject("NetworkManager").AddComponent<NetworkManager>();
            player.Stat.GetStat("Cold").Value = 0;
            Object.DestroyImmediate(network.gameObject);
            Game.Frames(2);
            Assert.Equal("ShuteyePlayer", player.tag);
            // The shuteye timer starts at "29".
            Assert.Equal("29", Game.Find(Hud + "ShuteyeWindow/Timer").GetComponent<Text>().text);

            // Cold is raised before WakeUp so that the woken player is not put straight back into
            // shuteye.
            player.Stat.GetStat("Cold").Value = 50;
            player.WakeUp();
            Game.Frames(2);
            Assert.Equal("Player", player.tag);
            Assert.Null(GameObject.Find("ShuteyeWindow(Clone)"));

            // With no NetworkManager now, zero Cold kills the player outright: no shuteye window
            // appears, and the death screen does.
            player.Stat.GetStat("Cold").Value = 0;
            Game.Frames(2);
            Assert.True(player.IsDead);
            Assert.Null(GameObject.Find("ShuteyeWindow(Clone)"));
            Assert.NotNull(GameObject.Find("DeathMessage(Clone)"));
        }

        [Fact]
        public void TheEndScreenFadesInAndEscapeReturnsToTheMainMenu()
        {
            Game.StartStanding();
            Game.Command("endScreen");
            var screen = Game.Find("Canvas/EndScreen").GetComponent<CanvasGroup>();
            // Right after the command the screen is still under 0.9 alpha, and 60 frames later it
            // is fully opaque.
            Assert.InRange(screen.alpha, 0f, 0.9f);
            Game.Frames(60);
            Assert.Equal(1f, screen.alpha);

            Host.Program.Run("press Escape");
            Game.Frames(2);
            Assert.Equal("MainMenu", Engine.activeScene);
            // Leaving through Escape resets the time scale to 1, so the main menu is not frozen.
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
