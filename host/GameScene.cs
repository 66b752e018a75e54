// The play scene and its prefabs (player, tiles, environment, creatures, world items, HUD parts), as the scene and
// prefab files would hold them. What animation clips did is given to each Animator as states, events and curves.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using WorldGeneration;
using static Host.Scenes;

namespace Host
{
    public static class GameScene
    {
        public static void Register()
        {
            // Each scene is registered as a factory, so Build runs only when the engine builds
            // that scene; the flag is the only difference between the two.
            Engine.RegisterScene(Scenes.GameScene, () => Build(false));
            Engine.RegisterScene(Scenes.MultiplayerGameScene, () => Build(true));
            WorldPrefabs.Register();
            // The pause menu is registered here by path because Hud looks it up with Engine.Prefab
            // under the same path; renaming one side without the other leaves the lookup without a
            // match.
            Engine.RegisterPrefab("Prefabs/UI/PauseMenu", PauseMenu);
        }

        // ------------------------------------------------------------ the scene

        /// <summary>The play scene; the multiplayer one holds its network objects, and its own player stays inactive (the players
        /// are the lobby's game players).</summary>
        static void Build(bool multiplayer)
        {
            // The HUD is built before the player and the world because Hud wires the windows,
            // panels and pause menu into GUICanvasSoul, and the canvas it returns is moved to the
            // front of the hierarchy at the end of Build.
            GameObject canvas = Hud();
            var player = Object.Instantiate(Engine.Asset(WorldPrefabs.Player));
            player.name = "PlayerPrefab";
            // The world, save and selector setup below all share this one PlayerLogic component
            // rather than the player GameObject.
            var playerLogic = player.GetComponent<PlayerLogic>();

            var astar = new GameObject("AstarPath").AddComponent<AstarPath>();
            // The pathfinding grid is a fixed 60 by 60 cells, set independently of the tile counts
            // below.
            astar.astarData = new Pathfinding.AstarData { gridGraph = new Pathfinding.GridGraph { Width = 60, Depth = 60 } };

            var tiles = new GameObject("Tiles");
            var world = new GameObject("WorldManager").AddComponent<WorldManager>();
            // Each Set writes a value into the WorldManager member with that name, so these
            // strings must match the component's member names exactly.
            Set(world, "m_TileWidth", 50f);
            Set(world, "m_TileHeight", 50f);
            Set(world, "m_VisibleRadius", 60f);
            // A 40 by 40 grid of 50-unit tiles spans 2000 by 2000 units.
            Set(world, "m_VerticalTileCount", 40);
            Set(world, "m_HorizontalTileCount", 40);
            Set(world, "tilesType", new List<string> { "Forest", "Meadow" });
            Set(world, "m_BorderlineTilesType", new List<string> { "Rocks" });
            Set(world, "tilesContainer", tiles);
            Set(world, "m_PlayerObject", playerLogic);
            Set(world, "m_StartRegionId", "StartRegion");
            // (20, 20) is the middle of the 40 by 40 tile grid.
            Set(world, "m_StartRegionPos", new Vector2i(20, 20));
            Set(world, "m_RegionStartTile", 0);
            // 25 on x and z is half of the 50-unit tile size.
            Set(world, "m_PlayerStartPos", new Vector3(25f, 0f, 25f));

            // The save manager holds the same WorldManager and PlayerLogic the world uses, so
            // saving and loading work on the live objects built here.
            var save = new GameObject("SaveManager").AddComponent<GameSaveSystem.SaveManager>();
            Set(save, "m_WorldManager", world);
            Set(save, "m_PlayerLogic", playerLogic);

            var selector = new GameObject("Selector").AddComponent<SelecterController>();
            // The projector object is created without a parent and then reparented, so GetChild(0)
            // on the next line finds it only while it stays the selector's first child.
            Ui("Projector", null).transform.SetParent(selector.transform);
            selector.transform.GetChild(0).gameObject.AddComponent<Projector>();
            // Each string serves as both the selector member name and the texture file name under
            // Textures/Cursors, so adding a cursor needs a member and a texture with the same
            // name.
            foreach (string cursor in new[] { "cursorPickUp", "cursorDefault", "cursorMiningWood", "cursorMiningStone", "cursorAttack", "inHouse" })
                Set(selector, cursor, Resources.Load<Texture2D>("Textures/Cursors/" + cursor));
            Set(playerLogic, "selector", selector);

            // GetComponentInChildren also searches the player object itself; the camera transform
            // from Camera is handed to the first CriticalStateScript it finds.
            player.GetComponentInChildren<CriticalStateScript>().CameraTransform = Camera(player.transform);
            DayNight();
            // The multiplayer setup runs only after the camera and day-night objects exist, and it
            // receives the same player instance.
            if (multiplayer) MultiplayerScene.PlayScene(player);
            new GameObject("Weather").AddComponent<WeatherController>();
            var sound = new GameObject("BackgroundSound");
            sound.AddComponent<AudioSource>();
            sound.AddComponent<BackgroundSound>();
            var music = new GameObject("BackgroundMusic");
            music.AddComponent<AudioSource>();
            music.AddComponent<BackgroundMusic>();
            // The canvas becomes the first sibling no matter what objects were created while the
            // HUD and world were built.
            canvas.transform.SetAsFirstSibling();
        }

        static Transform Camera(Transform player)
        {
            // The rig starts at the player's position and the camera sits inside it at a local
            // offset, so CameraMovement moves the rig through m_ParentTran while the offset and
            // the 45-degree tilt stay fixed.
            var rig = new GameObject("CameraRig");
            rig.transform.position = player.position;
            // The MainCamera tag is what Unity's Camera.main uses to find this camera.
            var go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.transform.SetParent(rig.transform);
            go.transform.localPosition = new Vector3(0f, 16f, -16f); // 22.6 from the player: clicks reach 30, past the 5-unit use reach
            go.transform.localRotation = Quaternion.Euler(45f, 0f, 0f);
            go.AddComponent<Camera>();
            var animator = go.AddComponent<Animator>();
            animator.AddState("Idle");
            // Upping lasts 2 seconds and fires EndUpping at the 2-second mark, which is its last
            // moment.
            animator.AddState("Upping", 2f).AddEvent(2f, "EndUpping");
            // The third argument names the parameter that triggers the move into Upping; no source
            // state is given.
            animator.AddTransition(null, "Upping", "Upping");
            animator.defaultState = "Idle";
            var movement = go.AddComponent<CameraMovement>();
            Set(movement, "m_ParentTran", rig.transform);
            Set(movement, "m_Target", player);
            go.AddComponent<VignetteAndChromaticAberration>();
            go.AddComponent<BlurOptimized>();
            return go.transform;
        }

        static void DayNight()
        {
            var go = new GameObject("DayNight");
            var control = go.AddComponent<DayNightControl>();
            // 120 spread over 24 hours gives 5 units of dayCycleLength per game hour.
            control.dayCycleLength = 120f;
            control.hoursPerDay = 24f;
            control.dawnTimeOffset = 3f;
            // Each colour channel is a byte value over 255, for example 0.1254902 is 32/255.
            control.fullDark = new Color(0.1254902f, 0.10980392f, 0.18039216f);
            control.fullLight = new Color(0.99215686f, 0.972549f, 0.8745098f);
            control.dawnFog = new Color(0.52156866f, 0.4862745f, 0.40000001f);
            control.dayFog = new Color(0.7058824f, 0.8156863f, 0.81960785f);
            control.nightFog = new Color(0.047058824f, 0.05882353f, 0.35686275f);
            // The sun and moon lights are written through Set, while the rim light is assigned
            // directly; all three are children of the DayNight object.
            Set(control, "sunLight", Light(go, "Sun"));
            Set(control, "moonLight", Light(go, "Moon"));
            control.rimLight = Light(go, "Rim");
            control.daySkybox = Resources.Load<Material>("Materials/Skybox/Day");
            control.nightSkybox = Resources.Load<Material>("Materials/Skybox/Night");
            control.dawnDuskSkybox = Resources.Load<Material>("Materials/Skybox/DawnDusk");
        }

        /// <summary>
        /// Creates a named child of parent carrying a Light with default settings and returns that
        /// Light.
        /// </summary>
        static Light Light(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.AddComponent<Light>();
        }

        // ------------------------------------------------------------ the HUD

        static GameObject Hud()
        {
            GameObject canvas = Canvas("Canvas");
            GameObject hud = Ui("HUD", canvas.transform);
            GameObject gameInterface = Ui("GameInterface", hud.transform);
            // This CanvasGroup lets the whole game interface be faded or hidden as one;
            // soul.gameInterface later points at the same object.
            gameInterface.AddComponent<CanvasGroup>();

            GameObject intro = Ui("IntroText", hud.transform);
            intro.AddComponent<CanvasGroup>();
            intro.AddComponent<Text>();
            // The intro shows two localized text ids in list order.
            intro.AddComponent<TextOnScreen>().textIDs = new List<string> { "Intro:1", "Intro:2" };

            // Each stat yields a bar object named after it with a sprite named in lower case, for
            // example Health gives HealthBar and Textures/UI/bar_health, and StatName is set to
            // the original casing.
            foreach (string stat in new[] { "Health", "Stamina", "Hunger", "Cold" })
            {
                GameObject bar = Ui(stat + "Bar", gameInterface.transform);
                ((RectTransform)bar.transform).sizeDelta = new Vector2(200f, 20f);
                // Every bar is 200 by 20 units, and isPlayer ties it to the player's stats.
                bar.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/UI/bar_" + stat.ToLower());
                var changer = bar.AddComponent<ProgressBarChanger>();
                changer.StatName = stat;
                changer.isPlayer = true;
            }

            GameObject compass = Ui("Compass", gameInterface.transform);
            var compassImage = compass.AddComponent<Image>();
            compassImage.sprite = Resources.Load<Sprite>("Textures/UI/compass");
            GameObject arrow = Ui("Arrow", compass.transform);
            var arrowImage = arrow.AddComponent<Image>();
            arrowImage.sprite = Resources.Load<Sprite>("Textures/UI/compass_arrow");
            // Compas keeps both the dial image and the arrow image.
            var compas = compass.AddComponent<Compas>();
            Set(compas, "m_CompasImg", compassImage);
            Set(compas, "m_ArrowImg", arrowImage);

            GameObject messages = Ui("Messages", gameInterface.transform);
            // Engine.Asset turns the MessageLine factory into a template object that the panel
            // stores as lineObject.
            Set(messages.AddComponent<MessagesPanel>(), "lineObject", Engine.Asset(MessageLine));
            Ui("Quests", gameInterface.transform).AddComponent<QuestPanelUI>();
            GameObject thermometer = Ui("Thermometer", gameInterface.transform);
            Ui("Text", thermometer.transform).AddComponent<Text>();
            // The thermometer's Text sits on a child object, while Termometr is on the thermometer
            // itself.
            thermometer.AddComponent<Termometr>();

            GameObject icons = Ui("WindowIcons", gameInterface.transform);
            var iconsController = icons.AddComponent<WindowIconsController>();
            Set(iconsController, "craftIcon", Icon<CraftIcon>(icons, "CraftIcon", "craft", "InstantiateCraft"));
            Set(iconsController, "equipmentIcon", Icon<EquipmentIcon>(icons, "EquipmentIcon", "equipment", "InstantiateEquipment"));
            Set(iconsController, "buildIcon", Icon<BuildIcon>(icons, "BuildIcon", "build", "InstantiateBuild"));

            GameObject hotbar = Ui("Hotbar", gameInterface.transform);
            // The hotbar is its own slot parent, so slots created from the InventorySlot template
            // are placed directly under it.
            var inventory = hotbar.AddComponent<InventoryUI>();
            Set(inventory, "slotPrefab", Engine.Asset(InventorySlot));
            Set(inventory, "slotsParent", hotbar.transform);

            GameObject controls = Ui("ControlsUI", hud.transform);
            Label(Ui("Text", controls.transform), "Controls:hint", false);
            var controlsAnimator = controls.AddComponent<Animator>();
            // UnscaledTime makes this animator run on real time, so it still plays when
            // Time.timeScale is 0.
            controlsAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
            controlsAnimator.AddState("Closed");
            // Over the one-second Opening state the curves take gameUICGfloat and introTextCGfloat
            // from 1 to 0 and the vignette from 0 to 3.5, while the blur values rise to 1, 3 and
            // 2. Closing runs each curve back to its start, and each state fires its event at its
            // 1-second end.
            controlsAnimator.AddState("Opening", 1f).AddEvent(1f, "OpenStop")
                .AddCurve("gameUICGfloat", 1f, 0f).AddCurve("introTextCGfloat", 1f, 0f).AddCurve("cameraVignettefloat", 0f, 3.5f)
                .AddCurve("cameraBlurDownsamplefloat", 0f, 1f).AddCurve("cameraBlurSizefloat", 0f, 3f).AddCurve("cameraBlurIterationsfloat", 0f, 2f);
            controlsAnimator.AddState("Closing", 1f).AddEvent(1f, "CloseStop")
                .AddCurve("gameUICGfloat", 0f, 1f).AddCurve("introTextCGfloat", 0f, 1f).AddCurve("cameraVignettefloat", 3.5f, 0f)
                .AddCurve("cameraBlurDownsamplefloat", 1f, 0f).AddCurve("cameraBlurSizefloat", 3f, 0f).AddCurve("cameraBlurIterationsfloat", 2f, 0f);
            // Opening is entered when the Open parameter becomes true; Closing is entered only
            // from Opening, when Open turns false.
            controlsAnimator.AddTransition(null, "Opening", null, "Open", true);
            controlsAnimator.AddTransition("Opening", "Closing", null, "Open", false);
            controlsAnimator.defaultState = "Closed";
            // ControlsUI drives this animator, so it has to be the same instance whose states are
            // defined above.
            controls.AddComponent<ControlsUI>().myAnimator = controlsAnimator;

            var soul = canvas.AddComponent<GUICanvasSoul>();
            soul.gameInterface = gameInterface;
            soul.introText = intro;
            Set(soul, "windowIconsController", iconsController);
            Set(soul, "inventoryUI", inventory);
            // This looks up the PauseMenu factory registered in Register under the same path.
            Set(soul, "pauseMenu", Engine.Prefab("Prefabs/UI/PauseMenu"));
            // Both builders read objects made above: HudWindows through the icon controller,
            // HudPanels by finding MessagesPanel under gameInterface. They therefore have to run
            // last.
            HudWindows.Build(soul, hud, gameInterface, iconsController);
            HudPanels.Build(soul, hud, gameInterface, iconsController);
            return canvas;
        }

        /// <summary>
        /// windowId sets both the icon sprite (icon_ plus the id) and myWindowID; method is the
        /// name of a method on T that the button calls when clicked.
        /// </summary>
        static T Icon<T>(GameObject parent, string name, string windowId, string method) where T : MonoBehaviour
        {
            GameObject go = Ui(name, parent.transform);
            var image = go.AddComponent<Image>();
            image.sprite = Resources.Load<Sprite>("Textures/UI/icon_" + windowId);
            var button = go.AddComponent<Button>();
            var icon = go.AddComponent<T>();
            Set(icon, "myWindowID", windowId);
            Set(icon, "myIcon", image);
            Set(icon, "myButton", button);
            // The listener is stored by method name, so renaming InstantiateCraft,
            // InstantiateEquipment or InstantiateBuild on the icon classes breaks the click
            // without any compile error.
            button.onClick.AddPersistentListener(icon, method);
            return icon;
        }

        static GameObject MessageLine()
        {
            GameObject line = Ui("MessageLine", null);
            var text = line.AddComponent<Text>();
            var animator = line.AddComponent<Animator>();
            animator.AddState("Hidden");
            animator.AddState("Appear", 0.5f).AddCurve("appearEnd", 0f, 1f);
            animator.AddState("Disappear", 0.5f).AddCurve("disappearEnd", 0f, 1f);
            // Appear is entered when the integer State parameter equals 1, and Disappear on the
            // next line when it equals 2; each takes 0.5 seconds while its End curve runs from 0
            // to 1.
            animator.AddTransition(null, "Appear", null, null, true, "State", 1);
            animator.AddTransition(null, "Disappear", null, null, true, "State", 2);
            animator.defaultState = "Hidden";
            // MessagesPanelLine holds the rect, text and animator created on this same object.
            var panelLine = line.AddComponent<MessagesPanelLine>();
            Set(panelLine, "myRect", line.transform);
            Set(panelLine, "myText", text);
            Set(panelLine, "myAnimator", animator);
            return line;
        }

        /// <summary>
        /// Internal because HudWindows.ShelterWindow reuses it as the template for the shelter
        /// storage slots.
        /// </summary>
        internal static GameObject InventorySlot()
        {
            GameObject slot = Ui("Slot", null);
            // The UI_Slot tag is shared with the equipment slots in HudWindows.
            slot.tag = "UI_Slot";
            var background = slot.AddComponent<Image>();
            var inventorySlot = slot.AddComponent<InventorySlot>();
            Set(inventorySlot, "thisImage", background);
            // Index 0 is the normal slot background and index 1 the selected one.
            Set(inventorySlot, "BGSprite", new[] { Resources.Load<Sprite>("Textures/UI/slot"), Resources.Load<Sprite>("Textures/UI/slot_selected") });
            GameObject item = Ui("Item", slot.transform);
            var itemImage = item.AddComponent<Image>();
            item.AddComponent<CanvasGroup>();
            // The tooltip type is looked up by name through HudPanels.PopUpType; a name missing
            // from the enum makes that lookup throw while the prefab is being built.
            Set(item.AddComponent<PopUpController>(), "CurrentPopUpType", HudPanels.PopUpType("Inventory"));
            GameObject count = Ui("Count", item.transform);
            var inventoryItem = item.AddComponent<InventoryItem>();
            Set(inventoryItem, "thisImage", itemImage);
            // Count is a child of Item, so the count text moves and fades together with the item
            // image.
            Set(inventoryItem, "countText", count.AddComponent<Text>());
            return slot;
        }

        static GameObject PauseMenu()
        {
            GameObject menu = Ui("PauseMenu", null);
            var pause = menu.AddComponent<PauseUI>();
            // Each line fills the PauseUI member m_ plus its name, for example Continue goes into
            // m_ContinueButton, and every button calls Pressed on its own PauseUILine.
            foreach (string line in new[] { "Continue", "Options", "Controls", "Quit", "QuitYes", "QuitNo" })
            {
                GameObject go = Ui(line, menu.transform);
                go.AddComponent<Text>();
                var button = go.AddComponent<Button>();
                var pauseLine = go.AddComponent<PauseUILine>();
                button.onClick.AddPersistentListener(pauseLine, "Pressed");
                Set(pause, "m_" + line + "Button", pauseLine);
                // Of these six names only QuitYes and QuitNo start with QuitY or QuitN, so those
                // two start hidden; Quit itself does not match and stays visible.
                if (line.StartsWith("QuitY") || line.StartsWith("QuitN")) go.SetActive(false);
            }
            Set(pause, "m_Selector", Ui("Selector", menu.transform).transform);
            GameObject controlsWindow = Ui("ControlsWindow", menu.transform);
            Label(Ui("Text", controlsWindow.transform), "Controls:hint", false);
            // The controls window is kept inactive and reaches PauseUI only through
            // m_ControlsWindow.
            controlsWindow.SetActive(false);
            Set(pause, "m_ControlsWindow", controlsWindow);
            return menu;
        }
    }
}
