/*
 * Plays the single-player scene that the menu's single-player line opens. Covered are world
 * generation, the controls overlay, the critical-state icons, walking with tile streaming and the
 * camera, creatures in unloading tiles, the Bound tiles at the world's edge, tile effects and the
 * pause menu. Tiles are 50 units square: a cell (x, y) spans x × 50 to x × 50 + 50, and + 25
 * reaches its centre. ShownTiles returns the active tiles as sorted strings, so two snapshots can
 * be compared whatever order the manager keeps them in. Most tests begin with Game.StartStanding,
 * which leaves the player up after the controls overlay.
 */
using System.Linq;
using UnityEngine;
using WorldGeneration;
using Xunit;

namespace Tests
{
    public class PlaySceneTests
    {
        static string[] ShownTiles()
        {
            // Sorting makes the result independent of the order of activeTiles, so equal sets
            // compare equal.
            return AdapterWorldManager.GetInstance().activeTiles.Select(t => t.ToString()).OrderBy(t => t).ToArray();
        }

        [Fact]
        public void NewWorldPlacesTheStartRegionUnderThePlayerAndSeedsEveryTile()
        {
            Game.Start();
            Game.Click("MainMenu/Lines/SingleGame");
            // Two frames after the click the new world exists.
            Game.Frames(2);

            GameWorld world = AdapterWorldManager.GetInstance().gameWorld;
            for (int x = 0; x < world.HorizontalCount; x++)
                for (int y = 0; y < world.VerticialCount; y++)
                    Assert.NotNull(world[x, y]);
            // The start region lies at cell (20, 20) under the player, the corner cell is Bound,
            // and four tiles are shown at first while the game is paused.
            Assert.Equal("StartCamp", world[20, 20].Id);
            Assert.Equal("Bound", world[0, 0].Id);
            Assert.Equal(new Vector2i(20, 20), AdapterWorldManager.GetInstance().playerCurrPos);
            Assert.Equal(4, ShownTiles().Length);
            Assert.True(GUICanvasSoul.Instance.gamePause);
        }

        [Fact]
        public void ARegionOfAKindTheWorldDoesNotBuildYetLeavesTheNewWorldWhole()
        {
            Game.Start();
            // Adds a region entry of a type named Storage to the region data before the world is
            // built.
            WorldRegionSystem.GetInstance().GetData()["Storage"] = new JSONObject("{\"id\":\"Storage\",\"type\":\"Storage\"}");
            try
            {
                Game.Click("MainMenu/Lines/SingleGame");
                Game.Frames(2);
                // Even with that entry present, no tile of the new world is null.
                Assert.DoesNotContain(null, Game.Tiles());
            }
            finally { WorldRegionSystem.ShutDown(); }
        }

        [Fact]
        public void TheControlsOverlayHoldsThePlayerUntilAKeyThenHeStandsUp()
        {
            Game.Start();
            Game.Click("MainMenu/Lines/SingleGame");
            // After ninety frames the controls overlay holds the game: time scale is 0 and the
            // player has not stood up.
            Game.Frames(90);
            var control = GameObject.FindGameObjectWithTag("Player").GetComponent<ControlController>();
            Assert.Equal(0f, Time.timeScale);
            Assert.False(control.standed);

            Host.Program.Run("press Space");
            Game.Frames(100);

            // Space plus a hundred frames stand him up, end the tutorial, remove the overlay and
            // show the intro text at full alpha.
            Assert.True(control.standed);
            Assert.True(GUICanvasSoul.Instance.controlsTutorialIsOver);
            Assert.Null(GameObject.Find("ControlsUI"));
            Assert.Equal(1f, GUICanvasSoul.Instance.introText.GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void CriticalStateIconsStartHiddenAndTheLowHealthOneFacesTheCamera()
        {
            GameObject player = Game.StartStanding();
            var critical = player.GetComponentInChildren<CriticalStateScript>();
            // The first state icon, for low health, starts hidden.
            Assert.False(critical.States[0].activeSelf);

            // Health set to 20 shows the low-health icon two frames later.
            player.GetComponent<PlayerStats>().Health.Value = 20f;
            Game.Frames(2);
            Assert.True(critical.States[0].activeSelf);
            // The icon's forward lies within 0.05 of the camera's forward.
            Assert.InRange(Vector3.Distance(Camera.main.transform.forward, critical.transform.forward), 0f, 0.05f);

            // the icons and the keyboard on an object with no player: each names what it misses; the icons go without a fault
            var stray = new GameObject("Stray");
            // Game.Errors collects the messages logged while its action runs. Here the icons are
            // copied under an object without a player.
            var errors = Game.Errors(() => { Object.Instantiate(critical.gameObject, stray.transform); Game.Frames(1); });
            int faults = Engine.errorCount;
            Object.Destroy(stray);
            Game.Frames(1);
            // Destroying that object raises no further errors.
            Assert.Equal(faults, Engine.errorCount);
            // A KeyboardNavigation added to a bare object, then destroyed, logs its own message.
            errors.AddRange(Game.Errors(() => { Object.Destroy(new GameObject("Stray").AddComponent<KeyboardNavigation>().gameObject); Game.Frames(1); }));
            // Exactly two messages are logged, the icons' first and the keyboard's second.
            Assert.Equal(new[] { "CriticalStateScript didn't find mainState", "ControlController didn't found. Please add ControlController component into the object." }, errors);
        }

        [Fact]
        public void WalkingMovesThePlayerTheCameraFollowsAndTilesStream()
        {
            GameObject player = Game.StartStanding();
            Vector3 start = player.transform.position;
            string[] tilesBefore = ShownTiles();

            Host.Program.Run("hold D 400");

            // Holding D for 400 carries the player over 50 units east, one full tile, so his cell
            // becomes (21, 20), the shown tiles change and the camera stays within 2 units of him
            // on x.
            Assert.True(player.transform.position.x > start.x + 50f);
            Assert.Equal(new Vector2i(21, 20), AdapterWorldManager.GetInstance().playerCurrPos);
            Assert.NotEqual(tilesBefore, ShownTiles());
            Assert.InRange(Camera.main.transform.position.x - player.transform.position.x, -2f, 2f);

            Host.Program.Run("press Q");
            Game.Frames(60);
            // Q turns the camera to a yaw of 90 degrees, compared to one decimal.
            Assert.Equal(90f, Camera.main.transform.eulerAngles.y, 1);
        }

        [Fact]
        public void ACreatureThatCrossesIntoAnUnloadingTileGoesToThePool()
        {
            GameObject player = Game.StartStanding();
            CreatureLogic creature = Game.Nearest<CreatureLogic>(player, c => c.gameObject.activeInHierarchy);
            // The creature is put 5 units north-east of the player, and forty frames pass so it
            // runs near him.
            creature.transform.position = player.transform.position + new Vector3(5f, 0f, 5f);
            Game.Frames(40);
            // a step south-east: the three tiles west and north of the start tile unload together
            player.transform.position += new Vector3(1f, 0f, -1f);
            // Waits up to 30 frames for a tile that is pushing its objects to the pool.
            for (int i = 0; i < 30 && !Object.FindObjectsOfType<WorldTile>().Any(t => t.pushing); i++) Game.Frames(1);
            Vector3 into = Object.FindObjectsOfType<WorldTile>().First(t => t.pushing).transform.position, at = player.transform.position;
            // Clamps the player's position into that tile's square, 23 units either way from its
            // centre, so 2 units inside its 25-unit half width. A player at x 1030 with the tile
            // centred at 975 gives x 998.
            creature.transform.position = new Vector3(Mathf.Clamp(at.x, into.x - 23f, into.x + 23f), 0f, Mathf.Clamp(at.z, into.z - 23f, into.z + 23f));

            // No error may be logged while the creature goes to the pool over 60 frames.
            Assert.Empty(Game.Errors(() => Game.Frames(60)));
        }

        [Fact]
        public void TheBoundTilesAtTheWorldsEdgeStopThePlayer()
        {
            GameObject player = Game.StartStanding();
            GameWorld world = AdapterWorldManager.GetInstance().gameWorld;
            // two tiles short of the northern edge (no teleport lands on an effect tile not shown yet), then next to it
            TileSeed before = Enumerable.Range(21, world.VerticialCount - 23).SelectMany(y => Enumerable.Range(10, 20).Select(x => world[x, y]))
                .First(t => world[t.Pos.x, t.Pos.y + 2].Id == "Bound" && world[t.Pos.x, t.Pos.y + 1].Id != "Bound" && t.effectList.Count == 0);
            // The edge is the south side of the Bound cell: a tile in row 37 gives (37 + 2) × 50 =
            // 1950.
            float edge = (before.Pos.y + 2) * 50f;
            // The player goes first 55 units short of the edge and then 5 short, with 60 frames
            // after each, so the tiles ahead are loaded before he stands next to them.
            player.transform.position = new Vector3(before.Pos.x * 50f + 25f, 0f, edge - 55f);
            Game.Frames(60);
            player.transform.position = new Vector3(before.Pos.x * 50f + 25f, 0f, edge - 5f);
            Game.Frames(60);

            Assert.Empty(Game.Errors(() => Host.Program.Run("hold W 100")));
            // Holding W for 100 logs no error and leaves him within 2 units short of the edge, not
            // past it.
            Assert.InRange(player.transform.position.z, edge - 2f, edge);
        }

        [Fact]
        public void ATileWithEffectsAppliesThemWhileThePlayerIsOnIt()
        {
            GameObject player = Game.StartStanding();
            GameWorld world = AdapterWorldManager.GetInstance().gameWorld;
            // Picks the first tile in row 3, from column 4, that has effects while the tile north
            // of it in row 4 has none.
            TileSeed rocks = Enumerable.Range(4, 30).Select(x => world[x, 3]).First(t => t.effectList.Count > 0 && world[t.Pos.x, 4].effectList.Count == 0);
            EffectsController effects = player.GetComponent<PlayerStats>().effectsController;

            // Plus 55 is 5 units into the northern neighbour, which has no effects. Plus 45 is 5
            // units inside the chosen tile's north side.
            player.transform.position = new Vector3(rocks.Pos.x * 50f + 25f, 0f, rocks.Pos.y * 50f + 55f);
            Game.Frames(40);
            player.transform.position = new Vector3(rocks.Pos.x * 50f + 25f, 0f, rocks.Pos.y * 50f + 45f);
            Game.Frames(20);
            Assert.True(effects.ActiveEffects.ContainsKey(rocks.effectList[0]));

            player.transform.position = new Vector3(rocks.Pos.x * 50f + 25f, 0f, rocks.Pos.y * 50f + 55f);
            Game.Frames(20);
            // After leaving, the first effect is either absent or has no entries.
            Assert.False(effects.ActiveEffects.ContainsKey(rocks.effectList[0]) && effects.ActiveEffects[rocks.effectList[0]].Count > 0);
        }

        [Fact]
        public void EscapePausesAndThePauseMenuContinuesOrQuitsToTheMainMenu()
        {
            Game.StartStanding();

            Host.Program.Run("press Escape");
            // Escape pauses with time scale 0. Continue restores time scale 1 and removes the
            // pause menu instance.
            Assert.Equal(0f, Time.timeScale);
            Game.Click("Canvas/PauseMenu/Continue");
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(GameObject.Find("PauseMenu(Clone)"));

            Host.Program.Run("press Escape");
            Game.Click("Canvas/PauseMenu/Quit");
            Game.Click("Canvas/PauseMenu/QuitYes");
            Game.Frames(2);
            Assert.Equal("MainMenu", Engine.activeScene);
            // Quitting to the main menu ends the InitializeScene singleton.
            Assert.False(Singleton<InitializeScene>.IsInstance());
        }
    }
}
