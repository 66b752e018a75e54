// The multiplayer parts of the scenes and prefabs: the main menu's multiplayer window, the play scene's network objects
// and the player's network components.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using WorldGeneration;
using static Host.Scenes;

namespace Host
{
    public static class MultiplayerScene
    {
        /// <summary>The main menu's multiplayer line and window.</summary>
        public static void MainMenu(GameObject canvas, MainMenuCanvasSoul soul)
        {
            GameObject go = Ui("Multiplayer", canvas.transform.Find("Lines"));
            go.transform.SetSiblingIndex(2);
            Label(go, "MainMenu:multiplayer");
            Set(go.AddComponent<MainMenuLine>(), "lineType", MainMenuLine.LineType.Multiplayer);
            Set(soul, "multiplayerWindow", Engine.Asset(Window));
        }

        /// <summary>The multiplayer play scene's network objects, which wait inactive until the server spawns them; the players
        /// are the lobby's game players, so the scene's own player stays inactive.</summary>
        public static void PlayScene(GameObject player)
        {
            player.SetActive(false);
            Set(NetworkObject("WorldBridge").AddComponent<WorldBridge>(), "worldManager", Object.FindObjectOfType<WorldManager>());
            NetworkObject("CreatureManager").AddComponent<CreatureManager>();
        }

        /// <summary>A creature's network parts (CreatureTransform does nothing in single player).</summary>
        public static void Creature(GameObject creature)
        {
            creature.AddComponent<CreatureTransform>();
            creature.AddComponent<NetworkIdentity>();
        }

        /// <summary>A build's network parts: the server spawns it and LocalBuildCheck hands it to its owner.</summary>
        public static void Build(GameObject build)
        {
            build.AddComponent<NetworkIdentity>();
            build.AddComponent<LocalBuildCheck>();
        }

        /// <summary>The multiplayer game player: the player with its network parts; PlayerPicker enables the control parts
        /// on the local player.</summary>
        static GameObject GamePlayer()
        {
            GameObject go = WorldPrefabs.Player();
            go.AddComponent<NetworkIdentity>();
            var keyboard = go.AddComponent<KeyboardNavigation>();
            var build = go.GetComponent<BuildConstruct>();
            var mover = go.GetComponent<GridGraphMover>();
            var inventory = go.GetComponent<PlayerInventory>();
            foreach (Behaviour b in new Behaviour[] { keyboard, build, mover, inventory }) b.enabled = false;
            var picker = go.AddComponent<PlayerPicker>();
            Set(picker, "aHelper", go.GetComponentInChildren<AnimationHealper>(true));
            Set(picker, "keyboardNavigation", keyboard);
            Set(picker, "buildConstruct", build);
            Set(picker, "gGraphMover", mover);
            Set(picker, "pInventory", inventory);
            Set(picker, "playerStats", go.GetComponent<PlayerStats>());
            var spawn = go.AddComponent<SpawnItem>();
            Set(spawn, "logic", go.GetComponent<PlayerLogic>());
            Set(spawn, "throwItem", Engine.Prefab("Prefabs/Items/ThrowItem"));
            go.AddComponent<Transport>();
            var sync = go.AddComponent<StatSynchronization>();
            Set(sync, "stats", go.GetComponent<PlayerStats>());
            Set(sync, "equipment", go.GetComponent<PlayerEquipment>());
            go.AddComponent<AnimationSerializer>();
            go.AddComponent<PlayerPositionSerializer>();
            go.AddComponent<PlayerRotationSerializer>();
            go.AddComponent<CreaturesOwningController>();
            return go;
        }

        static GameObject NetworkObject(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.AddComponent<NetworkIdentity>();
            return go;
        }

        // ------------------------------------------------------------ the multiplayer window

        static GameObject Window()
        {
            GameObject root = Ui("MultiplayerWindow", null);
            root.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/UI/window_bg");
            var window = root.AddComponent<MultiplayerWindow>();
            window.playScene = Scenes.MultiplayerGameScene;
            window.lobbyScene = "MainMenu";
            window.maxPlayers = 4;
            var lobbyPlayer = LobbyPlayer().GetComponent<PlayerLobby>();
            window.lobbyPlayerPrefab = lobbyPlayer;
            window.gamePlayerPrefab = GamePlayer();
            foreach (string build in new[] { "shelter", "workshop", "campfire" }) window.spawnPrefabs.Add(Engine.Prefab("Prefabs/Builds/" + build));
            window.loadingController = LoadingScreen().GetComponent<LoadingController>();
            Set(window, "MPAssistanceWindow", AssistanceWindow());

            GameObject header = Ui("Header", root.transform);
            Button browserButton = TextButton(header, "ServerBrowser", "SERVER BROWSER", window, "CloseCreateGame");
            browserButton.onClick.AddPersistentListener(window, "OpenServerBrowser");
            Button hostButton = TextButton(header, "HostGame", "HOST GAME", window, "CloseServerBrowser");
            hostButton.onClick.AddPersistentListener(window, "OpenCreateGame");
            TextButton(header, "Close", "X", window, "CloseWindow");
            Set(window, "serverBrowserButton", browserButton);
            Set(window, "serverBrowserText", browserButton.transform.GetChild(0).GetComponent<Text>());
            Set(window, "inServerText", hostButton.transform.GetChild(0).GetComponent<Text>());
            Set(window, "headerPressedColor", new Color(1f, 0.75f, 0.2f));

            window.mpServerBrowser = ServerBrowser(root, window);
            window.mpSearchField = window.mpServerBrowser.GetComponentInChildren<MultiplayerSearchField>(true);
            window.mpCreateGame = CreateGame(root);
            window.mpLobby = Lobby(root, window, lobbyPlayer);
            window.mpChat = Ui("Chat", root.transform).AddComponent<MultiplayerChat>();
            return root;
        }

        static MultiplayerServerBrowser ServerBrowser(GameObject root, MultiplayerWindow window)
        {
            GameObject go = Ui("ServerBrowser", root.transform);
            var browser = go.AddComponent<MultiplayerServerBrowser>();
            Set(browser, "mpWindow", window);
            Set(browser, "mpServerListLine", ServerListLine().GetComponent<MultiplayerServerListLine>());

            GameObject columns = Ui("Columns", go.transform);
            Set(browser, "labelRect", columns.transform);
            Set(browser, "filtersSizeDelta", new Vector2(600f, 160f));
            Set(browser, "noFiltersSizeDelta", new Vector2(600f, 40f));
            string[][] sorts = { new[] { "Ping", "SortByLatency", "latencyTextRect" }, new[] { "Players", "SortByPlayers", "playerTextRect" },
                new[] { "Password", "SortByPassword", "passwordTextRect" }, new[] { "PvP", "SortByPVP", "pvpTextRect" } };
            for (int i = 0; i < sorts.Length; i++)
            {
                var rect = (RectTransform)TextButton(columns, sorts[i][0], sorts[i][0].ToUpper(), browser, sorts[i][1]).transform;
                rect.localPosition = new Vector3(200f + 100f * i, 0f, 0f);
                rect.sizeDelta = new Vector2(70f, 20f);
                Set(browser, sorts[i][2], rect);
            }
            GameObject arrow = Ui("SortArrow", columns.transform);
            arrow.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/UI/sort_arrow");
            ((RectTransform)arrow.transform).sizeDelta = new Vector2(10f, 10f);
            Set(browser, "sortArrowRect", arrow.transform);

            Set(browser, "serverListRect", Ui("List", go.transform).transform);
            TextButton(go, "Refresh", "REFRESH", browser, "RefreshServerBrowser");

            GameObject search = Ui("Search", go.transform);
            search.AddComponent<Image>();
            Typing(search, window);
            var field = search.AddComponent<InputField>();
            var searchField = search.AddComponent<MultiplayerSearchField>();
            Set(searchField, "inputField", field);
            field.onEndEdit.AddPersistentListener(searchField, "Search");

            GameObject filters = Ui("Filters", go.transform);
            string[][] switches = { new[] { "PvP", "PressFilterPVP", "filterPVPSwitch" }, new[] { "Password", "PressFilterPassword", "filterPasswordSwitch" },
                new[] { "Full", "PressFilterFull", "filterFullSwitch" }, new[] { "Connection", "PressFilterConnection", "filterConnectionSwitch" } };
            foreach (string[] s in switches)
                Set(browser, s[2], TextButton(filters, s[0], "", browser, s[1]).transform.GetChild(0).GetComponent<Text>());
            filters.SetActive(false);
            Set(browser, "filtersObject", filters);
            GameObject filtersText = Ui("FiltersText", go.transform);
            filtersText.AddComponent<Text>().text = "PVP\nPASSWORD\nFULL\nCONNECTION";
            filtersText.SetActive(false);
            Set(browser, "filtersTextObject", filtersText);

            var blur = new GameObject("BlurCamera");
            blur.transform.SetParent(go.transform, false);
            Set(browser, "blurCamera", blur.AddComponent<Camera>());
            Set(browser, "cameraFiltersRect", new Rect(0f, 0f, 1f, 0.75f));
            Set(browser, "cameraNoFiltersRect", new Rect(0f, 0f, 1f, 1f));

            Button filtersButton = TextButton(root, "FiltersButton", "FILTERS", browser, "ShowFilters");
            browser.filtersButtonObject = filtersButton.gameObject;
            Set(browser, "filtersButtonRect", filtersButton.transform);
            return browser;
        }

        static MultiplayerCreateGame CreateGame(GameObject root)
        {
            GameObject go = Ui("CreateGame", root.transform);
            var create = go.AddComponent<MultiplayerCreateGame>();
            Set(create, "serverNameInput", InputBox(go, "ServerName"));
            Set(create, "passwordInput", InputBox(go, "Password"));
            GameObject pvp = Ui("PvP", go.transform);
            Set(create, "pvpToggle", pvp.AddComponent<Toggle>());
            Ui("Text", pvp.transform).AddComponent<Text>().text = "PVP";
            TextButton(go, "Create", "CREATE", create, "CreateGame");
            go.SetActive(false);
            return create;
        }

        static MultiplayerLobby Lobby(GameObject root, MultiplayerWindow window, PlayerLobby lobbyPlayer)
        {
            GameObject go = Ui("Lobby", root.transform);
            var lobby = go.AddComponent<MultiplayerLobby>();
            Set(lobby, "lobbyPlayerPrefab", lobbyPlayer);
            var lines = new MultiplayerLobbyLine[window.maxPlayers];
            for (int i = 0; i < lines.Length; i++)
            {
                GameObject lineGo = Ui("Player" + (i + 1), go.transform);
                lines[i] = lineGo.AddComponent<MultiplayerLobbyLine>();
                Set(lines[i], "nicknameText", Ui("Nickname", lineGo.transform).AddComponent<Text>());
                GameObject ready = Ui("Ready", lineGo.transform);
                ready.AddComponent<Text>().text = "READY";
                ready.SetActive(false);
                Set(lines[i], "readyMark", ready);
            }
            Set(lobby, "playerLines", lines);
            TextButton(go, "Ready", "READY", lobby, "ReadyButton");
            Set(lobby, "startButton", TextButton(go, "Start", "START", window, "OnStartGame"));
            TextButton(go, "Cancel", "CANCEL", window, "CancelGameButton");
            go.SetActive(false);
            return lobby;
        }

        static GameObject ServerListLine()
        {
            GameObject go = Ui("ServerLine", null);
            ((RectTransform)go.transform).sizeDelta = new Vector2(600f, 30f);
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            var line = go.AddComponent<MultiplayerServerListLine>();
            button.onClick.AddPersistentListener(line, "OnClick");
            line.connectionLevel = Ui("Connection", go.transform).AddComponent<Image>();
            line.connectionLevelIcons = new[] { Resources.Load<Sprite>("Textures/UI/connection_1"),
                Resources.Load<Sprite>("Textures/UI/connection_2"), Resources.Load<Sprite>("Textures/UI/connection_3") };
            line.serverNameText = Ui("Name", go.transform).AddComponent<Text>();
            line.ipAddressText = Ui("Address", go.transform).AddComponent<Text>();
            line.pingText = Ui("Ping", go.transform).AddComponent<Text>();
            line.playersCountText = Ui("Players", go.transform).AddComponent<Text>();
            line.passwordIcon = Ui("Password", go.transform).AddComponent<Image>();
            line.passwordIcon.sprite = Resources.Load<Sprite>("Textures/UI/lock");
            line.pvpText = Ui("PvP", go.transform).AddComponent<Text>();
            return go;
        }

        static GameObject LobbyPlayer()
        {
            var go = new GameObject("LobbyPlayer");
            go.AddComponent<NetworkIdentity>();
            go.AddComponent<PlayerLobby>();
            return go;
        }

        static GameObject LoadingScreen()
        {
            GameObject canvas = Scenes.Canvas("LoadingScreen");
            canvas.AddComponent<LoadingController>();
            Label(Ui("Text", canvas.transform), "Multiplayer:loading");
            return canvas;
        }

        static GameObject AssistanceWindow()
        {
            GameObject go = Ui("AssistanceWindow", null);
            go.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/UI/window_bg");
            var assistance = go.AddComponent<MultiplayerAssistanceWindow>();
            Set(assistance, "infoText", Ui("Info", go.transform).AddComponent<Text>());
            TextButton(go, "Close", "OK", assistance, "CloseWindow");
            return go;
        }

        // ------------------------------------------------------------ helpers

        /// <summary>A button with a plain caption (the window's own texts are not localized: the code writes English into them).</summary>
        static Button TextButton(GameObject parent, string name, string caption, Object target, string method)
        {
            Button button = Button(parent, name, target, method);
            Ui("Text", button.transform).AddComponent<Text>().text = caption;
            return button;
        }

        static InputField InputBox(GameObject parent, string name)
        {
            GameObject go = Ui(name, parent.transform);
            go.AddComponent<Image>();
            Typing(go, parent.transform.parent.GetComponent<MultiplayerWindow>());
            return go.AddComponent<InputField>();
        }

        /// <summary>A field of the window tells it when it is selected for typing (Escape then closes nothing).</summary>
        static void Typing(GameObject field, MultiplayerWindow window)
        {
            var trigger = field.AddComponent<EventTrigger>();
            foreach (EventTriggerType id in new[] { EventTriggerType.Select, EventTriggerType.Deselect })
            {
                var entry = new EventTrigger.Entry { eventID = id };
                entry.callback.AddPersistentListener(window, id == EventTriggerType.Select ? "SelectInput" : "DeselectInput");
                trigger.triggers.Add(entry);
            }
        }
    }
}
