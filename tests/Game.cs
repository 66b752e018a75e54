// Starts the game as the host does, in a scratch home folder, and drives it frame by frame.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using WorldGeneration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Game
    {
        /// <summary>A fresh engine on the main menu, with a new home folder (so no save and no preferences).</summary>
        public static string Start(bool withSave = false)
        {
            string home = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.Combine(home, "Documents"));
            Singleton<GameSaveSystem.SaveSystem>.ShutDown();
            Singleton<InitializeScene>.ShutDown(); // a play scene left without quitting: its databases (tutorial, minds...) start over
            if (withSave)
            {
                // the saves folder is the one the game itself makes under the documents folder
                object saves = typeof(GameSaveSystem.SaveSystem).GetField("m_SaveFileDirectoryPath", BindingFlags.Instance | BindingFlags.NonPublic)
                    .GetValue(Singleton<GameSaveSystem.SaveSystem>.GetInstance());
                Directory.CreateDirectory(Path.Combine((string)saves, "Save1"));
                Singleton<GameSaveSystem.SaveSystem>.ShutDown();
            }
            Engine.Reset();
            UnityEngine.Random.InitState(7); // the same world whatever ran before
            Host.Program.Start();
            Frames(2);
            return home;
        }

        /// <summary>A new world from the main menu, past the controls overlay: the player has stood up.</summary>
        public static GameObject StartStanding()
        {
            Start();
            Click("MainMenu/Lines/SingleGame");
            Frames(90);
            Host.Program.Run("press Space");
            Frames(100);
            return GameObject.FindGameObjectWithTag("Player");
        }

        public static void Frames(int count) { Host.Program.Frames(count); }

        /// <summary>Points the mouse at a world point, as the player would.</summary>
        public static void Aim(Vector3 world)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(world);
            Host.Program.Run(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", p.x, p.y));
        }

        /// <summary>Points at a world point and presses the left button: a hit, or the use of what is there.</summary>
        public static void Swing(Vector3 at)
        {
            Aim(at);
            Host.Program.Run("press Mouse0");
            Frames(20);
        }

        /// <summary>Every tile of the world, row by row.</summary>
        public static System.Collections.Generic.IEnumerable<TileSeed> Tiles()
        {
            GameWorld world = AdapterWorldManager.GetInstance().gameWorld;
            return Enumerable.Range(0, world.HorizontalCount * world.VerticialCount).Select(i => world[i % world.HorizontalCount, i / world.HorizontalCount]);
        }

        /// <summary>Stands the player on the first tile of that type, at its centre plus offset, once it is shown.</summary>
        public static TileSeed GoTo(GameObject player, string tileId, Vector3 offset)
        {
            TileSeed tile = Tiles().First(t => t.Id == tileId);
            player.transform.position = new Vector3(tile.Pos.x * 50f + 25f, 0f, tile.Pos.y * 50f + 25f) + offset;
            Frames(60);
            return tile;
        }

        /// <summary>The object of that type nearest the player, of those that match if a test is given.</summary>
        public static T Nearest<T>(GameObject player, Func<T, bool> match = null) where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().Where(o => match == null || match(o))
                .OrderBy(o => Vector3.Distance(o.transform.position, player.transform.position)).First();
        }

        public static GameObject Find(string path) { return Host.Program.Find(path); }

        public static void Click(string path)
        {
            PointerDriver.Click(Find(path));
            Frames(1);
        }

        const string Console = "Canvas/HUD/GameInterface/Console/";

        /// <summary>A line typed into the HUD's console, opened first if it is closed.</summary>
        public static void Command(string text)
        {
            if (!GUICanvasSoul.Instance.consoleOpen) Click(Console + "Button");
            Host.Program.Run("type " + Console + "ConsoleWindow/Input " + text);
        }

        /// <summary>SaveWorld in the console (then the given change to the saved world's folder), quit to the main menu and
        /// Continue: the loaded player, stood up.</summary>
        public static PlayerLogic SaveAndContinue(Action<string> changeWorld = null)
        {
            Command("SaveWorld");
            if (changeWorld != null) changeWorld(Singleton<GameSaveSystem.SaveSystem>.GetInstance().Loading("Save1").gameWorldSavePath);
            Click(Console + "ConsoleWindow/Close");
            Host.Program.Run("press Escape");
            Click("Canvas/PauseMenu/Quit");
            Click("Canvas/PauseMenu/QuitYes");
            Frames(2);
            Click("MainMenu/Lines/Continue");
            Frames(90);
            Host.Program.Run("press Space");
            Frames(100);
            return GUICanvasSoul.Instance.GUICanvasPlayerLogic;
        }

        /// <summary>The errors (or the messages of another type) the game logs while it runs the given code.</summary>
        public static System.Collections.Generic.List<string> Errors(Action run, LogType of = LogType.Error)
        {
            var errors = new System.Collections.Generic.List<string>();
            Application.LogCallback log = (text, stack, type) => { if (type == of) errors.Add(text); };
            Application.logMessageReceived += log;
            try { run(); }
            finally { Application.logMessageReceived -= log; }
            return errors;
        }
    }
}
