/*
 * Exercises the multiplayer window opened from the main menu, and play in a game it hosts. The
 * helpers build on each other: OpenWindow starts the menu and opens the window, HostGame types a
 * server name and creates a match, and PlayHostedGame readies, starts and stands the player up.
 * Most tests store Engine.errorCount once set up and assert at the end that no error was logged
 * since. Because xUnit disposes the class instance after each test, Dispose stops any host and
 * destroys every listed match, so no test sees another's session. The last test creates matches
 * from a second matchmaker and joins them through the browser.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.UI;
using WorldGeneration;
using Xunit;

namespace Tests
{
    public class MultiplayerTests : IDisposable
    {
        /// <summary>
        /// Path of the window under the menu; every child path in these tests is built on it.
        /// </summary>
        const string Window = "MainMenu/MultiplayerWindow";

        /// <summary>The session and the in-process matchmaker's list outlive a test: both are ended after each.</summary>
        public void Dispose()
        {
            NetworkManager manager = NetworkManager.singleton;
            // ReferenceEquals checks for a true null reference rather than going through Unity's
            // overloaded equality.
            if (!ReferenceEquals(manager, null)) manager.StopHost();
            var matchmaker = new GameObject("Matchmaker").AddComponent<NetworkMatch>();
            // A fresh matchmaker lists up to 100 matches from the first page and destroys each,
            // ignoring the results.
            matchmaker.ListMatches(0, 100, "", list => list.matches.ForEach(m => matchmaker.DestroyMatch(m.networkId, r => { })));
        }

        static MultiplayerWindow OpenWindow()
        {
            Game.Start();
            Game.Click("MainMenu/Lines/Multiplayer");
            // One frame after the click lets the window come up before its static instance is
            // read.
            Game.Frames(1);
            return MultiplayerWindow.instance;
        }

        static string Text(string path) { return Game.Find(path).GetComponent<Text>().text; }

        static MultiplayerWindow HostGame(string serverName)
        {
            MultiplayerWindow window = OpenWindow();
            Game.Click(Window + "/Header/HostGame");
            // The host program's type command enters the name into the create page's ServerName
            // field before Create is pressed.
            Host.Program.Run("type " + Window + "/CreateGame/ServerName " + serverName);
            Game.Click(Window + "/CreateGame/Create");
            return window;
        }

        /// <summary>A hosted game started from the lobby, past the controls overlay: the player has stood up.</summary>
        static GameObject PlayHostedGame()
        {
            HostGame("Wolves");
            Game.Click(Window + "/Lobby/Ready");
            Game.Click(Window + "/Lobby/Start");
            // Ninety frames bring up the controls overlay, Space dismisses it, and a hundred more
            // frames let the player stand up, as the single-player overlay test does.
            Game.Frames(90);
            Host.Program.Run("press Space");
            Game.Frames(100);
            return GameObject.FindGameObjectWithTag("Player");
        }

        [Fact]
        public void TheMultiplayerLineOpensTheWindowAndEscapeOrCloseBringTheMenuBack()
        {
            Game.Start();
            Assert.Equal("MULTIPLAYER", Text("MainMenu/Lines/Multiplayer"));

            Game.Click("MainMenu/Lines/Multiplayer");
            Game.Frames(1);
            // While the window is open the menu's Lines object is deactivated.
            Assert.False(GameObject.Find("MainMenu").transform.Find("Lines").gameObject.activeSelf);
            Assert.NotNull(Game.Find(Window + "/ServerBrowser/List"));
            // The window is itself the NetworkManager singleton.
            Assert.Same(NetworkManager.singleton, MultiplayerWindow.instance);

            // while a field is selected for typing, Escape is the field's, not the window's
            Game.Click(Window + "/ServerBrowser/Search");
            Host.Program.Run("press Escape");
            Assert.Single(UnityEngine.Object.FindObjectsOfType<MultiplayerWindow>());
            // Clicking the list moves selection off the search field, so the next Escape belongs
            // to the window and closes it, making the menu lines clickable again.
            Game.Click(Window + "/ServerBrowser/List");
            Host.Program.Run("press Escape");
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<MultiplayerWindow>());
            Assert.True(MainMenuLine.clickable);

            Game.Click("MainMenu/Lines/Multiplayer");
            Game.Frames(1);
            // The header's Close button is the second way back to the menu.
            Game.Click(Window + "/Header/Close");
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<MultiplayerWindow>());
            Assert.NotNull(Game.Find("MainMenu/Lines/SingleGame"));
        }

        [Fact]
        public void CreatingAGameAnnouncesTheMatchAndOpensTheLobbyWithTheHostsLine()
        {
            MultiplayerWindow window = HostGame("Wolves");

            string[] names = null;
            // The list callback fills names before the assert reads it, so the in-process
            // matchmaker must answer within the call. The announced name is the typed server name
            // followed by further fields separated by "!".
            window.matchMaker.ListMatches(0, 10, "", list => names = list.matches.Select(m => m.name).ToArray());
            Assert.Equal(new[] { "Wolves!0!0!localhost" }, names);
            Assert.True(NetworkServer.active);
            Assert.Equal("Player_One", Text(Window + "/Lobby/Player1/Nickname"));
            // Only the host's slot is filled: the second slot's nickname is empty.
            Assert.Equal("", Text(Window + "/Lobby/Player2/Nickname"));
            // Start stays disabled until the host is ready, and the server browser tab is disabled
            // while a game is hosted.
            Assert.False(Game.Find(Window + "/Lobby/Start").GetComponent<Button>().interactable);
            Assert.False(Game.Find(Window + "/Header/ServerBrowser").GetComponent<Button>().interactable);

            Game.Click(Window + "/Lobby/Ready");
            // Ready puts a Ready mark on the host's line and enables Start.
            Assert.NotNull(Game.Find(Window + "/Lobby/Player1/Ready"));
            Assert.True(Game.Find(Window + "/Lobby/Start").GetComponent<Button>().interactable);

            // Escape in the host's lobby cancels the game: the match and the host are stopped and the create page is back
            UnityEngine.Networking.Match.NetworkMatch matchMaker = window.matchMaker;
            Host.Program.Run("press Escape");
            matchMaker.ListMatches(0, 10, "", list => names = list.matches.Select(m => m.name).ToArray());
            Assert.Empty(names);
            Assert.False(NetworkServer.active);
            Assert.NotNull(Game.Find(Window + "/CreateGame"));

            // and the game is created again
            Game.Click(Window + "/CreateGame/Create");
            // Creating again restarts the server and puts the host back into slot one.
            Assert.True(NetworkServer.active);
            Assert.Equal("Player_One", Text(Window + "/Lobby/Player1/Nickname"));
        }

        [Fact]
        public void StartingTheGameLoadsThePlaySceneWithTheLocalGamePlayerWhoStandsUpAndWalks()
        {
            HostGame("Wolves");
            // Error baseline, taken before the game starts, so errors from the start and from the
            // first frames of play count.
            int errors = Engine.errorCount;
            Game.Click(Window + "/Lobby/Ready");
            Game.Click(Window + "/Lobby/Start");
            // The loading screen appears at the moment Start is clicked, before any frame has run.
            Assert.NotNull(Game.Find("LoadingScreen"));
            Game.Frames(5);

            // Five frames later the multiplayer scene is active. Its player is named LocalPlayer,
            // is the window's LocalGamePlayer and holds local authority. It is also the HUD's
            // player object and has keyboard navigation enabled.
            Assert.Equal(Host.Scenes.MultiplayerGameScene, Engine.activeScene);
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            Assert.Equal("LocalPlayer", player.name);
            Assert.Same(player, MultiplayerWindow.instance.LocalGamePlayer.gameObject);
            Assert.True(player.GetComponent<NetworkIdentity>().isLocalPlayer);
            Assert.Same(player, GUICanvasSoul.Instance.PlayerObject);
            Assert.True(player.GetComponent<KeyboardNavigation>().enabled);
            Assert.Null(GameObject.Find("MainMenu"));
            Assert.Null(GameObject.Find("LoadingScreen(Clone)"));
            // The hosted world is laid out like a single-player one: the start camp at cell (20,
            // 20) with the player on it, and one entry in the bridge's finished-players list.
            Assert.Equal("StartCamp", AdapterWorldManager.GetInstance().gameWorld[20, 20].Id);
            Assert.Equal(new Vector2i(20, 20), AdapterWorldManager.GetInstance().playerCurrPos);
            Assert.Single(WorldBridge.instance.playersFinished);

            // Five plus eighty-five frames make the same ninety that PlayHostedGame waits before
            // pressing Space.
            Game.Frames(85);
            Host.Program.Run("press Space");
            Game.Frames(100);
            Assert.True(player.GetComponent<ControlController>().standed);
            Vector3 start = player.transform.position;
            Host.Program.Run("hold D 100");
            // Holding D for 100 moves the player more than 10 units along +x.
            Assert.True(player.transform.position.x > start.x + 10f);
            Assert.Equal(errors, Engine.errorCount);
        }

        [Fact]
        public void AHostedGamesNightChillsTheSpawnedPlayerAndTheMapShowsHim()
        {
            GameObject player = PlayHostedGame();
            int errors = Engine.errorCount;
            // 3000 frames reach the first night, with the day count still at 1, and the night-cold
            // effect is then active on the player.
            Game.Frames(3000);
            Assert.Equal(DayNightControl.DayPhase.Night, UnityEngine.Object.FindObjectOfType<DayNightControl>().currentPhase);
            Assert.Equal(1, UnityEngine.Object.FindObjectOfType<DayNightControl>().DayCount);
            Assert.True(player.GetComponent<PlayerStats>().effectsController.ActiveEffects.ContainsKey("Eff_NightCold"));

            // M opens the map, and after two frames one of its images shows the sprite named
            // playerIcon.
            Host.Program.Run("press M");
            Game.Frames(2);
            Assert.Contains(Game.Find("Canvas/HUD/GameInterface/map").GetComponentsInChildren<Image>(), i => i.sprite != null && i.sprite.name == "playerIcon");
            Assert.Equal(errors, Engine.errorCount);
        }

        [Fact]
        public void AHostedGamesShelterAndCampfireAreSpawnedForTheirBuilderWhoPaysOnce()
        {
            GameObject player = PlayHostedGame();
            int errors = Engine.errorCount;
            var inventory = player.GetComponent<PlayerInventory>();
            BuildConstruct builds = player.GetComponent<BuildConstruct>();
            // The player gets 20 wood and 10 stone. Building the first icon leaves 5 wood, so 15
            // wood is taken, and only once.
            inventory.AddItem("Item:Wood", 20);
            inventory.AddItem("Item:Stone", 10);
            Host.Program.Run("press B");
            Game.Click("Canvas/HUD/GameInterface/BuildWindow/List/BuildingIcon");
            Assert.Equal(5, inventory.GetItemCount("Item:Wood"));
            BuildObject shelter = builds.BuildedBuilds["shelter"];
            // The shelter is registered under its key at level 1, and this client has authority
            // over its network object.
            Assert.Equal(1, shelter.BuildLevel);
            Assert.True(shelter.GetComponent<NetworkIdentity>().hasAuthority);

            // The campfire skill is granted before the second build icon is clicked.
            player.GetComponent<PlayerStats>().AddSkill("campfire");
            Host.Program.Run("press B");
            Game.Click("Canvas/HUD/GameInterface/BuildWindow/List/BuildingIcon[1]");
            // The built campfire burns, and exactly one BonfireLogic exists in the scene.
            Assert.True(((BonfireLogic)builds.BuildedBuilds["campfire"].logic).isBurning);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<BonfireLogic>());
            Assert.Equal(errors, Engine.errorCount);
        }

        [Fact]
        public void AHostedGamesCreaturesAreOwnedAgainAfterTheirTilesComeBackAndAThrownStickHurtsAWolf()
        {
            GameObject player = PlayHostedGame();
            int errors = Engine.errorCount;
            Game.GoTo(player, "WolfDen", Vector3.zero);
            Game.Frames(40);
            // Walking far south and back north makes the den's tiles unload and load again, so
            // creatures there may come from the pool.
            Host.Program.Run("hold S 900");
            Game.Frames(60);
            Host.Program.Run("hold W 900");
            Game.Frames(60);

            // every creature about the player, reused from the pool or not, is known by its name and run by its owner
            CreatureLogic[] near = UnityEngine.Object.FindObjectsOfType<CreatureLogic>()
                .Where(c => Vector3.Distance(c.transform.position, player.transform.position) < 20f && !c.IsDead).ToArray();
            Assert.NotEmpty(near);
            foreach (CreatureLogic creature in near)
            {
                // The creature ID doubles as the assertion message, so a failure names the
                // creature.
                Assert.True(CreatureManager.GetManager().Creatures.ContainsKey(creature.CreatureID), creature.CreatureID);
                Assert.True(creature.aiBase.IsEnabled, creature.CreatureID);
            }
            Assert.Equal(errors, Engine.errorCount);

            WolfLogic wolf = Game.Nearest<WolfLogic>(player);
            // Four units south of the wolf, holding the right button for 10 throws a stick.
            player.transform.position = wolf.transform.position + new Vector3(0f, 0f, -4f);
            Game.Frames(2);
            Host.Program.Run("hold Mouse1 10");
            Game.Frames(10);
            // the wolf steps into the stick's flight
            Transform stick = UnityEngine.Object.FindObjectsOfType<ThrowItemController>().Where(t => t.gameObject.activeInHierarchy)
                .OrderBy(t => Vector3.Distance(t.transform.position, player.transform.position)).First().transform;
            // The wolf is put on the ground straight under the stick, so the stick lands on it.
            wolf.transform.position = new Vector3(stick.position.x, 0f, stick.position.z);
            Game.Frames(30);
            Assert.True(wolf.Stat.Health.Value < wolf.Stat.Health.MaxValue);
            Assert.Equal(errors, Engine.errorCount);

            // a hit on a creature this client does not hold comes off the health its tile records
            TileSeed far = Game.Tiles().First(t => t.worldTile == null && t.objectsData.Keys.Any(k => k.StartsWith("Wolf")));
            string name = far.objectsData.Keys.First(k => k.StartsWith("Wolf"));
            Bson.BSONValue health = far.objectsData[name]["Stats"]["Health"];
            // The health on record is the sum of BaseValue and AdditionalValue.
            double held = health["BaseValue"].doubleValue + health["AdditionalValue"].doubleValue;
            // The hit names the creature as its key, "!" and the tile position, carries no extra
            // strings, deals "7" and passes a default network instance id.
            CreatureManager.GetManager().Rpc_CreatureGetHit(name + "!" + far.Pos, new string[0], "7", default(NetworkInstanceId), far.Pos);
            health = far.objectsData[name]["Stats"]["Health"];
            // The recorded sum drops by exactly 7, compared to three decimals: for example 60
            // becomes 53.
            Assert.Equal(held - 7, health["BaseValue"].doubleValue + health["AdditionalValue"].doubleValue, 3);
        }

        [Fact]
        public void AHostedGamesWolfBiteThatKillsThePlayerGoesOutAsAPlayersHitAndTheDeathScreenShows()
        {
            GameObject player = PlayHostedGame();
            int errors = Engine.errorCount;
            PlayerLogic logic = player.GetComponent<PlayerLogic>();
            // With health at 1, any bite is fatal.
            logic.Stat.GetStat("Health").Value = 1;
            Game.GoTo(player, "WolfDen", Vector3.zero);
            // The player is put 2 units south of the nearest wolf.
            player.transform.position = Game.Nearest<WolfLogic>(player).transform.position + new Vector3(0f, 0f, -2f);
            // Waits in steps of 30 frames, at most 100 steps, until the player is dead.
            for (int i = 0; i < 100 && !logic.IsDead; i++) Game.Frames(30);

            Assert.True(logic.IsDead);
            // Death shows a DeathMessage instance.
            Assert.NotNull(GameObject.Find("DeathMessage(Clone)"));
            Assert.Equal(errors, Engine.errorCount);
        }

        [Fact]
        public void AHostedGamesDropsAreThrownOrPutDownWithTheirCountAndTheirDroppersForce()
        {
            GameObject player = PlayHostedGame();
            int errors = Engine.errorCount;
            var inventory = player.GetComponent<PlayerInventory>();
            inventory.AddItem("Item:Wood", 10);
            // Slot three holds the added wood, so Alpha3 selects it.
            Host.Program.Run("press Alpha3");

            // thrown, a resource goes as a stack of up to eight, and flies off
            Vector3 from;
            ThrowItemController wood = Spawned(() => { Host.Program.Run("hold Mouse1 10"); Game.Frames(10); }, out from);
            Game.Frames(20);
            // Throwing 10 wood leaves 2, because the thrown stack holds 8.
            Assert.Equal(2, inventory.GetItemCount("Item:Wood"));
            Assert.Equal(8, wood.count);
            // Only horizontal distance from where the item appeared is measured; the height is
            // flattened to 0.
            Assert.True(Vector3.Distance(new Vector3(from.x, 0f, from.z), wood.transform.position) > 1f);

            // put down, it stays where it was let go
            ThrowItemController put = Spawned(() => player.GetComponent<PlayerLogic>().DropItem(false), out from);
            Game.Frames(20);
            // A put-down item moves less than 0.1 horizontally from where it appeared.
            Assert.True(Vector3.Distance(new Vector3(from.x, 0f, from.z), put.transform.position) < 0.1f);

            // a creature's loot is lifted by the creature's own coefficient: 1500 × 0.02 s / 15 kg is 2 m/s, about 0.2 m up (2000 lifts it 0.32 m)
            CreatureLogic creature = UnityEngine.Object.FindObjectsOfType<CreatureLogic>().First();
            ThrowItemController meat = Spawned(() => creature.DropItem(Singleton<ItemSystem>.GetInstance().CreateObject("Item:RawMeat"), Vector3.up, 1500f), out from);
            float top = from.y;
            // Tracks the highest point the meat reaches over ten frames.
            for (int i = 0; i < 10; i++) { Game.Frames(1); top = Mathf.Max(top, meat.transform.position.y); }
            // The rise must be between 0.1 and 0.2, matching the roughly 0.2 m worked out above
            // for a force of 1500.
            Assert.InRange(top - from.y, 0.1f, 0.2f);
            Assert.Equal(errors, Engine.errorCount);
        }

        /// <summary>The item that a drop in a hosted game spawns (named after its dropper), and where it appeared.</summary>
        static ThrowItemController Spawned(Action drop, out Vector3 at)
        {
            // Active thrown items are recorded before the drop, so the one it adds can be told
            // apart.
            ThrowItemController[] before = UnityEngine.Object.FindObjectsOfType<ThrowItemController>().Where(t => t.gameObject.activeInHierarchy).ToArray();
            drop();
            // Single throws unless the drop added exactly one new active item whose name contains
            // "_".
            ThrowItemController item = UnityEngine.Object.FindObjectsOfType<ThrowItemController>().Where(t => t.gameObject.activeInHierarchy && t.name.Contains("_")).Except(before).Single();
            at = item.transform.position;
            return item;
        }

        [Fact]
        public void QuittingAHostedGameEndsTheWindowSoTheMenuHostsAgainAndASinglePlayerGameGetsAWorld()
        {
            PlayHostedGame();
            int errors = Engine.errorCount;
            // Escape opens the pause menu; Quit and then QuitYes leave the game.
            Host.Program.Run("press Escape");
            Game.Click("Canvas/PauseMenu/Quit");
            Game.Click("Canvas/PauseMenu/QuitYes");
            Game.Frames(2);
            Assert.Equal("MainMenu", Engine.activeScene);
            // Quitting destroys the multiplayer window along with the game.
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<MultiplayerWindow>());

            Game.Click("MainMenu/Lines/Multiplayer");
            Game.Frames(1);
            // Opening the window again makes a new one that is again the NetworkManager singleton,
            // with the server browser showing.
            Assert.Same(NetworkManager.singleton, MultiplayerWindow.instance);
            Assert.NotNull(Game.Find(Window + "/ServerBrowser/List"));
            Game.Click(Window + "/Header/Close");

            Game.Click("MainMenu/Lines/SingleGame");
            Game.Frames(2);
            Assert.Equal(Host.Scenes.GameScene, Engine.activeScene);
            Assert.Equal("StartCamp", AdapterWorldManager.GetInstance().gameWorld[20, 20].Id);
            // Tiles are 50 units, so the centre of start cell (20, 20) is 20 × 50 + 25 = 1025 on
            // both x and z.
            Assert.Equal(new Vector3(1025f, 0f, 1025f), GameObject.FindGameObjectWithTag("Player").transform.position);
            Assert.Equal(errors, Engine.errorCount);
        }

        [Fact]
        public void AListedMatchIsJoinedAsFarAsOneProcessAllows()
        {
            // A second matchmaker stands in for other hosts. It creates three matches, and the
            // third one's network id is captured from its callback.
            var otherHost = new GameObject("OtherHost").AddComponent<NetworkMatch>();
            otherHost.CreateMatch("Bears!1!1!10.0.0.7", 4, true, "secret", r => { });
            otherHost.CreateMatch("Elks!0!0!10.0.0.8", 4, true, "", r => { });
            UnityEngine.Networking.Types.NetworkID owls = default(UnityEngine.Networking.Types.NetworkID);
            otherHost.CreateMatch("Owls!0!0!10.0.0.9", 4, true, "", r => owls = r.networkId);
            MultiplayerWindow window = OpenWindow();

            // Ten frames let the browser fetch and lay out the list.
            Game.Frames(10);
            string line = Window + "/ServerBrowser/List/ServerLine";
            // the rows lie one row's height apart
            Assert.Equal(new[] { 0f, -30f, -60f }, Game.Find(Window + "/ServerBrowser/List").GetComponentsInChildren<MultiplayerServerListLine>()
                .Select(l => l.transform.localPosition.y));

            // a match gone since the list came fails to join: the browser is back, with the error
            otherHost.DestroyMatch(owls, r => { });
            // On a row, the first click selects it and the second joins. Here the third row is a
            // match destroyed after the list was fetched.
            Game.Click(line + "[2]");
            Game.Click(line + "[2]");
            Assert.Null(window.client);
            Assert.Equal("Could not connect to the game", Text(Window + "/AssistanceWindow/Info"));
            // After the failed join the list still shows the other rows; the second row is Elks.
            Assert.Equal("Elks", Text(line + "[1]/Name"));
            Game.Click(Window + "/AssistanceWindow/Close");
            // The first row, Bears, shows the name and address carried in its match name, one of
            // four players, PvP YES, and the password icon, since it was created with a password.
            Assert.Equal("Bears", Text(line + "/Name"));
            Assert.Equal("10.0.0.7", Text(line + "/Address"));
            Assert.Equal("1/4", Text(line + "/Players"));
            Assert.Equal("YES", Text(line + "/PvP"));
            Assert.True(Game.Find(line + "/Password").GetComponent<Image>().enabled);

            Game.Click(line);
            // After the first click on the Bears row no client exists yet; the second click
            // connects.
            Assert.Null(window.client);
            Game.Click(line);

            Assert.True(window.client.isConnected);
            // The join makes this process a connected client without starting a server. The header
            // tab reads JOIN GAME, and the lobby opens with no Start button.
            Assert.False(NetworkServer.active);
            Assert.Equal("JOIN GAME", Text(Window + "/Header/HostGame/Text"));
            Assert.NotNull(Game.Find(Window + "/Lobby"));
            Assert.Null(GameObject.Find("Start"));

            // Escape in a joined lobby drops the client, restores the HOST GAME header, and keeps
            // Bears in the list, also after a refresh.
            Host.Program.Run("press Escape");
            Assert.Null(window.client);
            Assert.Equal("HOST GAME", Text(Window + "/Header/HostGame/Text"));
            Assert.Equal("Bears", Text(line + "/Name"));
            Game.Click(Window + "/ServerBrowser/Refresh");
            Assert.Equal("Bears", Text(line + "/Name"));
        }
    }
}
