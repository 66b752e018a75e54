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
        static readonly string[] Tiles = { "Bound", "Forest", "Meadow", "Rocks", "StartCamp", "PlaneTail", "HouseTile", "WolfDen" };
        static readonly string[][] Mining = { new[] { "Tree01", "Tree", "Wood" }, new[] { "Stone01", "Stone", "Stone" },
            new[] { "IronOre01", "IronOre", "Iron" }, new[] { "Bush01", "Bush", "Berries" } };

        public static void Register()
        {
            Engine.RegisterScene(Scenes.GameScene, Build);
            foreach (string tile in Tiles) { string id = tile; Engine.RegisterPrefab("Prefabs/Tiles/" + id, () => Tile(id)); }
            foreach (string[] m in Mining) { string[] node = m; Engine.RegisterPrefab("Prefabs/Environment/" + node[0], () => MiningNode(node[0], node[1])); }
            Engine.RegisterPrefab("Prefabs/Environment/Rock01", () => Obstacle("Rock01", 2f));
            Engine.RegisterPrefab("Prefabs/Environment/PlaneTail01", () => Obstacle("PlaneTail01", 4f));
            Engine.RegisterPrefab("Prefabs/Houses/House01", () => Obstacle("House01", 5f));
            Engine.RegisterPrefab("Prefabs/Creatures/Wolf", () => Creature<WolfLogic, AggressiveType>("Wolf", 4f));
            Engine.RegisterPrefab("Prefabs/Creatures/Hare", () => Creature<CreatureLogic, CowardType>("Hare", 5f));
            Engine.RegisterPrefab("Prefabs/Creatures/Deer", () => Creature<CreatureLogic, CowardType>("Deer", 5f));
            Engine.RegisterPrefab("Prefabs/Creatures/Boar", () => Creature<CreatureLogic, PassiveType>("Boar", 3f));
            Engine.RegisterPrefab("Prefabs/Items/ThrowItem", ThrowItem);
            Engine.RegisterPrefab("Prefabs/Effects/Punch", Punch);
            Engine.RegisterPrefab("Prefabs/UI/PopUpWorldText", PopUpWorldText);
            Engine.RegisterPrefab("Prefabs/UI/PauseMenu", PauseMenu);
        }

        // ------------------------------------------------------------ the scene

        static void Build()
        {
            GameObject canvas = Hud();
            var player = Object.Instantiate(Engine.Asset(Player));
            player.name = "PlayerPrefab";
            var playerLogic = player.GetComponent<PlayerLogic>();

            var astar = new GameObject("AstarPath").AddComponent<AstarPath>();
            astar.astarData = new Pathfinding.AstarData { gridGraph = new Pathfinding.GridGraph { Width = 60, Depth = 60 } };

            var tiles = new GameObject("Tiles");
            var world = new GameObject("WorldManager").AddComponent<WorldManager>();
            Set(world, "m_TileWidth", 50f);
            Set(world, "m_TileHeight", 50f);
            Set(world, "m_VisibleRadius", 60f);
            Set(world, "m_VerticalTileCount", 40);
            Set(world, "m_HorizontalTileCount", 40);
            Set(world, "tilesType", new List<string> { "Forest", "Meadow" });
            Set(world, "m_BorderlineTilesType", new List<string> { "Rocks" });
            Set(world, "tilesContainer", tiles);
            Set(world, "m_PlayerObject", playerLogic);
            Set(world, "m_StartRegionId", "StartRegion");
            Set(world, "m_StartRegionPos", new Vector2i(20, 20));
            Set(world, "m_RegionStartTile", 0);
            Set(world, "m_PlayerStartPos", new Vector3(25f, 0f, 25f));

            var save = new GameObject("SaveManager").AddComponent<GameSaveSystem.SaveManager>();
            Set(save, "m_WorldManager", world);
            Set(save, "m_PlayerLogic", playerLogic);

            var selector = new GameObject("Selector").AddComponent<SelecterController>();
            Ui("Projector", null).transform.SetParent(selector.transform);
            selector.transform.GetChild(0).gameObject.AddComponent<Projector>();
            Set(playerLogic, "selector", selector);

            Camera(player.transform);
            DayNight();
            new GameObject("Weather").AddComponent<WeatherController>();
            var sound = new GameObject("BackgroundSound");
            sound.AddComponent<AudioSource>();
            sound.AddComponent<BackgroundSound>();
            var music = new GameObject("BackgroundMusic");
            music.AddComponent<AudioSource>();
            music.AddComponent<BackgroundMusic>();
            canvas.transform.SetAsFirstSibling();
        }

        static void Camera(Transform player)
        {
            var rig = new GameObject("CameraRig");
            rig.transform.position = player.position;
            var go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.transform.SetParent(rig.transform);
            go.transform.localPosition = new Vector3(0f, 20f, -20f);
            go.transform.localRotation = Quaternion.Euler(45f, 0f, 0f);
            go.AddComponent<Camera>();
            var animator = go.AddComponent<Animator>();
            animator.AddState("Idle");
            animator.AddState("Upping", 2f).AddEvent(2f, "EndUpping");
            animator.AddTransition(null, "Upping", "Upping");
            animator.defaultState = "Idle";
            var movement = go.AddComponent<CameraMovement>();
            Set(movement, "m_ParentTran", rig.transform);
            Set(movement, "m_Target", player);
            go.AddComponent<VignetteAndChromaticAberration>();
            go.AddComponent<BlurOptimized>();
        }

        static void DayNight()
        {
            var go = new GameObject("DayNight");
            var control = go.AddComponent<DayNightControl>();
            Invoke(control, "Reset");
            Set(control, "sunLight", Light(go, "Sun"));
            Set(control, "moonLight", Light(go, "Moon"));
            control.rimLight = Light(go, "Rim");
            control.daySkybox = Resources.Load<Material>("Materials/Skybox/Day");
            control.nightSkybox = Resources.Load<Material>("Materials/Skybox/Night");
            control.dawnDuskSkybox = Resources.Load<Material>("Materials/Skybox/DawnDusk");
        }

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
            gameInterface.AddComponent<CanvasGroup>();

            GameObject intro = Ui("IntroText", hud.transform);
            intro.AddComponent<CanvasGroup>();
            intro.AddComponent<Text>();
            intro.AddComponent<TextOnScreen>().textIDs = new List<string> { "Intro:1", "Intro:2" };

            foreach (string stat in new[] { "Health", "Stamina", "Hunger", "Cold" })
            {
                GameObject bar = Ui(stat + "Bar", gameInterface.transform);
                ((RectTransform)bar.transform).sizeDelta = new Vector2(200f, 20f);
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
            var compas = compass.AddComponent<Compas>();
            Set(compas, "m_CompasImg", compassImage);
            Set(compas, "m_ArrowImg", arrowImage);

            GameObject messages = Ui("Messages", gameInterface.transform);
            Set(messages.AddComponent<MessagesPanel>(), "lineObject", Engine.Asset(MessageLine));
            Ui("Quests", gameInterface.transform).AddComponent<QuestPanelUI>();
            GameObject thermometer = Ui("Thermometer", gameInterface.transform);
            Ui("Text", thermometer.transform).AddComponent<Text>();
            thermometer.AddComponent<Termometr>();

            GameObject icons = Ui("WindowIcons", gameInterface.transform);
            var iconsController = icons.AddComponent<WindowIconsController>();
            Set(iconsController, "craftIcon", Icon<CraftIcon>(icons, "CraftIcon", "craft", "InstantiateCraft"));
            Set(iconsController, "equipmentIcon", Icon<EquipmentIcon>(icons, "EquipmentIcon", "equipment", "InstantiateEquipment"));
            Set(iconsController, "buildIcon", Icon<BuildIcon>(icons, "BuildIcon", "build", "InstantiateBuild"));

            GameObject hotbar = Ui("Hotbar", gameInterface.transform);
            var inventory = hotbar.AddComponent<InventoryUI>();
            Set(inventory, "slotPrefab", Engine.Asset(InventorySlot));
            Set(inventory, "slotsParent", hotbar.transform);

            GameObject controls = Ui("ControlsUI", hud.transform);
            Label(Ui("Text", controls.transform), "Controls:hint", false);
            var controlsAnimator = controls.AddComponent<Animator>();
            controlsAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
            controlsAnimator.AddState("Closed");
            controlsAnimator.AddState("Opening", 1f).AddEvent(1f, "OpenStop")
                .AddCurve("gameUICGfloat", 1f, 0f).AddCurve("introTextCGfloat", 0f, 1f).AddCurve("cameraVignettefloat", 0f, 3.5f)
                .AddCurve("cameraBlurDownsamplefloat", 0f, 1f).AddCurve("cameraBlurSizefloat", 0f, 3f).AddCurve("cameraBlurIterationsfloat", 0f, 2f);
            controlsAnimator.AddState("Closing", 1f).AddEvent(1f, "CloseStop")
                .AddCurve("gameUICGfloat", 0f, 1f).AddCurve("introTextCGfloat", 1f, 0f).AddCurve("cameraVignettefloat", 3.5f, 0f)
                .AddCurve("cameraBlurDownsamplefloat", 1f, 0f).AddCurve("cameraBlurSizefloat", 3f, 0f).AddCurve("cameraBlurIterationsfloat", 2f, 0f);
            controlsAnimator.AddTransition(null, "Opening", null, "Open", true);
            controlsAnimator.AddTransition("Opening", "Closing", null, "Open", false);
            controlsAnimator.defaultState = "Closed";
            controls.AddComponent<ControlsUI>().myAnimator = controlsAnimator;

            var soul = canvas.AddComponent<GUICanvasSoul>();
            soul.gameInterface = gameInterface;
            soul.introText = intro;
            Set(soul, "windowIconsController", iconsController);
            Set(soul, "inventoryUI", inventory);
            Set(soul, "pauseMenu", Engine.Prefab("Prefabs/UI/PauseMenu"));
            return canvas;
        }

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
            button.onClick.AddPersistentListener(icon, method);
            return icon;
        }

        static GameObject MessageLine()
        {
            GameObject line = Ui("MessageLine", null);
            var text = line.AddComponent<Text>();
            var animator = line.AddComponent<Animator>();
            animator.AddState("Hidden");
            animator.AddState("Appear", 0.5f).AddEvent(0.5f, "set_appearEnd", true);
            animator.AddState("Disappear", 0.5f).AddEvent(0.5f, "set_disappearEnd", true);
            animator.AddTransition(null, "Appear", null, null, true, "State", 1);
            animator.AddTransition(null, "Disappear", null, null, true, "State", 2);
            animator.defaultState = "Hidden";
            var panelLine = line.AddComponent<MessagesPanelLine>();
            Set(panelLine, "myRect", line.transform);
            Set(panelLine, "myText", text);
            Set(panelLine, "myAnimator", animator);
            return line;
        }

        static GameObject InventorySlot()
        {
            GameObject slot = Ui("Slot", null);
            slot.tag = "UI_Slot";
            var background = slot.AddComponent<Image>();
            var inventorySlot = slot.AddComponent<InventorySlot>();
            Set(inventorySlot, "thisImage", background);
            Set(inventorySlot, "BGSprite", new[] { Resources.Load<Sprite>("Textures/UI/slot"), Resources.Load<Sprite>("Textures/UI/slot_selected") });
            GameObject item = Ui("Item", slot.transform);
            var itemImage = item.AddComponent<Image>();
            item.AddComponent<CanvasGroup>();
            item.AddComponent<PopUpController>();
            GameObject count = Ui("Count", item.transform);
            var inventoryItem = item.AddComponent<InventoryItem>();
            Set(inventoryItem, "thisImage", itemImage);
            Set(inventoryItem, "countText", count.AddComponent<Text>());
            return slot;
        }

        static GameObject PauseMenu()
        {
            GameObject menu = Ui("PauseMenu", null);
            var pause = menu.AddComponent<PauseUI>();
            foreach (string line in new[] { "Continue", "Options", "Controls", "Quit", "QuitYes", "QuitNo" })
            {
                GameObject go = Ui(line, menu.transform);
                go.AddComponent<Text>();
                var button = go.AddComponent<Button>();
                var pauseLine = go.AddComponent<PauseUILine>();
                button.onClick.AddPersistentListener(pauseLine, "Pressed");
                Set(pause, "m_" + line + "Button", pauseLine);
                if (line.StartsWith("QuitY") || line.StartsWith("QuitN")) go.SetActive(false);
            }
            Set(pause, "m_Selector", Ui("Selector", menu.transform).transform);
            GameObject controlsWindow = Ui("ControlsWindow", menu.transform);
            Label(Ui("Text", controlsWindow.transform), "Controls:hint", false);
            controlsWindow.SetActive(false);
            Set(pause, "m_ControlsWindow", controlsWindow);
            return menu;
        }

        // ------------------------------------------------------------ the player

        static GameObject Player()
        {
            var go = new GameObject("PlayerPrefab") { tag = "Player", layer = LayerMask.NameToLayer("Player") };
            Set(go.AddComponent<PlayerInventory>(), "inventorySlotSize", 8);
            go.AddComponent<PlayerStats>();
            var equipment = go.AddComponent<PlayerEquipment>();
            var logic = go.AddComponent<PlayerLogic>();
            Set(logic, "actorID", "Player");
            go.AddComponent<PlayerCommunicationComponent>();
            Ragdoll(go);
            var body = go.AddComponent<CharacterController>();
            body.center = new Vector3(0f, 1f, 0f);
            body.height = 2f;
            body.radius = 0.4f;
            var rigidbody = go.AddComponent<Rigidbody>();
            rigidbody.isKinematic = true;
            go.AddComponent<BuildConstruct>();
            go.AddComponent<GridGraphMover>();

            GameObject model = Child(go, "Model");
            var animator = model.AddComponent<Animator>();
            animator.AddState("Idle");
            animator.AddState("Lying", 1f, "DontMove");
            animator.AddState("StandingUp", 2f, "DontMove").AddEvent(2f, "OnStanded").next = "Idle";
            animator.AddState("Attack", 0.6f).AddEvent(0.2f, "OnHitStart").AddEvent(0.4f, "OnHitEnd").AddEvent(0.55f, "OnEndOfAttackState").next = "Idle";
            animator.AddState("Throw", 0.5f).AddEvent(0.3f, "OnThrowWithForce").next = "Idle";
            animator.AddState("Dodge", 0.5f, "DontMove").AddEvent(0f, "OnDodgeStart").AddEvent(0.5f, "OnDodgeEnd").next = "Idle";
            animator.AddState("Stun", 1f, "DontMove").next = "Idle";
            animator.AddState("Eating", 1f).next = "Idle";
            foreach (string trigger in new[] { "Attack", "Throw", "Dodge", "Stun", "Eating" }) animator.AddTransition(null, trigger, trigger);
            animator.AddTransition(null, "Lying", "Lie");
            animator.AddTransition("Lying", "StandingUp", "StandUp");
            animator.defaultState = "Idle";
            var helper = model.AddComponent<AnimationHealper>();
            helper.HitableTags = new List<string> { "Enemy", "Mining" };

            foreach (string bone in new[] { "arm1", "arm2", "palm1", "palm2", "palm12" })
                Set(equipment, bone, Child(model, bone));
            GameObject hand = Child(model, "Hand");
            hand.transform.localPosition = new Vector3(0f, 1f, 0.8f);
            var handCollider = hand.AddComponent<SphereCollider>();
            handCollider.isTrigger = true;
            handCollider.radius = 0.6f;
            hand.AddComponent<AttackSender>();

            Set(logic, "breatheParticle", Child(go, "Breath").AddComponent<ParticleSystem>());
            var ragdoll = go.AddComponent<RagdollEnabler>();
            Set(ragdoll, "m_Animator", animator);
            Set(ragdoll, "m_CharacterController", body);
            Set(ragdoll, "m_Rigidbody", rigidbody);
            go.AddComponent<PlayerOverviewController>().playerOverviewObject = Child(go, "Overview");
            GameObject critical = Child(go, "CriticalState");
            var states = critical.AddComponent<CriticalStateScript>();
            states.States = new[] { Child(critical, "State1"), Child(critical, "State2"), Child(critical, "State3") };
            var control = go.AddComponent<ControlController>();
            control.currentControlType = ControlController.ControlType.KeyboardNavigation;
            return go;
        }

        /// <summary>The body's own collider, used when it falls as a ragdoll (before the CharacterController, which is also a Collider).</summary>
        static void Ragdoll(GameObject go)
        {
            var collider = go.AddComponent<CapsuleCollider>();
            collider.center = new Vector3(0f, 1f, 0f);
            collider.height = 2f;
            collider.radius = 0.4f;
        }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // ------------------------------------------------------------ world prefabs

        static GameObject Tile(string id)
        {
            var go = new GameObject(id) { tag = "Floor", layer = LayerMask.NameToLayer("Ground") };
            var floor = go.AddComponent<BoxCollider>();
            floor.center = new Vector3(0f, -0.51f, 0f);
            floor.size = new Vector3(50f, 1f, 50f);
            var tile = go.AddComponent<WorldTile>();
            tile.ID = id;
            Set(tile, "m_DynamicObjects", Child(go, "DynamicObjects").transform);
            return go;
        }

        static GameObject MiningNode(string id, string actorId)
        {
            var go = new GameObject(id) { tag = "Mining", layer = LayerMask.NameToLayer("Mining") };
            var collider = go.AddComponent<CapsuleCollider>();
            collider.radius = 0.5f;
            collider.height = 3f;
            collider.center = new Vector3(0f, 1.5f, 0f);
            go.AddComponent<MiningStats>();
            var logic = go.AddComponent<MiningLogic>();
            logic.ID = id;
            Set(logic, "actorID", actorId);
            go.AddComponent<Shaker>();
            go.AddComponent<MiningCommunicationComponent>();
            Child(go, "Model").AddComponent<MeshRenderer>();
            return go;
        }

        static GameObject Obstacle(string id, float size)
        {
            var go = new GameObject(id);
            go.AddComponent<BoxCollider>().size = new Vector3(size, size, size);
            go.AddComponent<UnityPoolObject>().ID = id;
            Child(go, "Model").AddComponent<MeshRenderer>();
            return go;
        }

        static GameObject Creature<TLogic, TType>(string id, float speed) where TLogic : CreatureLogic where TType : AIBase
        {
            var go = new GameObject(id) { tag = "Enemy", layer = LayerMask.NameToLayer("Enemy") };
            go.AddComponent<CreatureInventory>();
            go.AddComponent<ActorStats>();
            go.AddComponent<MainEquipment>();
            var logic = go.AddComponent<TLogic>();
            logic.ID = id;
            Set(logic, "actorID", id);
            Ragdoll(go);
            var body = go.AddComponent<CharacterController>();
            body.center = new Vector3(0f, 0.6f, 0f);
            body.height = 1.2f;
            body.radius = 0.5f;
            go.AddComponent<ActorCommunicationComponent>();
            go.AddComponent<CreatureControlController>();

            GameObject model = Child(go, "Model");
            var animator = model.AddComponent<Animator>();
            animator.AddState("Idle");
            animator.AddState("Attack", 0.8f, "DontMove").AddEvent(0.3f, "OnHitStart").AddEvent(0.5f, "OnHitEnd").AddEvent(0.8f, "OnCreatureAttackEnd").next = "Idle";
            animator.AddTransition(null, "Attack", "Attack");
            animator.defaultState = "Idle";
            model.AddComponent<AnimationHealper>().HitableTags = new List<string> { "Player" };
            GameObject mouth = Child(model, "Mouth");
            mouth.transform.localPosition = new Vector3(0f, 0.6f, 0.9f);
            var bite = mouth.AddComponent<SphereCollider>();
            bite.isTrigger = true;
            bite.radius = 0.5f;
            mouth.AddComponent<AttackSender>();

            GameObject eyes = Child(go, "EnemyDetection");
            eyes.transform.localPosition = new Vector3(0f, 1f, 0f);
            var sight = eyes.AddComponent<SphereCollider>();
            sight.isTrigger = true;
            sight.radius = 8f;
            var detection = eyes.AddComponent<EnemyDetection>();
            var ai = go.AddComponent<TType>();
            Set(ai, "enemyDetection", detection);
            ai.speed = speed;
            ai.repathRate = 0.5f;
            ai.endReachedDistance = 1.5f;
            ai.canMove = true;
            ai.canSearch = true;
            Set(ai, "EscapableTags", new List<string> { "Player" });
            var ragdoll = go.AddComponent<RagdollEnabler>();
            Set(ragdoll, "m_Animator", animator);
            Set(ragdoll, "m_CharacterController", body);
            Set(ragdoll, "m_Rigidbody", go.AddComponent<Rigidbody>());
            go.GetComponent<Rigidbody>().isKinematic = true;
            return go;
        }

        static GameObject ThrowItem()
        {
            var go = new GameObject("ThrowItem") { layer = LayerMask.NameToLayer("Usable") };
            go.AddComponent<SphereCollider>().radius = 0.3f;
            go.AddComponent<Rigidbody>().mass = 15f;
            go.AddComponent<ThrowItemController>().ID = "ThrowItem";
            go.AddComponent<Usable>();
            go.AddComponent<ThrowItemPickUp>();
            return go;
        }

        static GameObject Punch()
        {
            var go = new GameObject("Punch");
            var animator = go.AddComponent<Animator>();
            animator.AddState("Idle");
            animator.AddState("Default", 0.5f).next = "Idle";
            animator.AddState("Crit", 0.5f).next = "Idle";
            animator.AddTransition(null, "Default", "Default");
            animator.AddTransition(null, "Crit", "Crit");
            go.AddComponent<PunchEffect>().ID = "Punch";
            return go;
        }

        static GameObject PopUpWorldText()
        {
            GameObject go = Canvas("PopUpWorldText");
            go.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            var text = Ui("Text", go.transform).AddComponent<Text>();
            var image = Ui("Image", go.transform).AddComponent<Image>();
            var controller = go.AddComponent<PopUpWorldTextController>();
            controller.ID = "PopUpWorldText";
            Set(controller, "textObj", text);
            Set(controller, "imageObj", image);
            return go;
        }

        static void Invoke(object target, string method)
        {
            target.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).Invoke(target, null);
        }
    }
}
