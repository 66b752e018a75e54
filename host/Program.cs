// The start: plays the engine's part. Registers the scenes and prefabs, loads the main menu and runs the frame loop
// on the player's commands, one a line on standard input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start();
            string line;
            while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                try { if (!Run(line)) break; }
                catch (Exception e) { Console.WriteLine("! " + e.Message); }
            }
        }

        /// <summary>What the engine does when the program starts: scenes and prefabs known, the game's databases, the first scene.</summary>
        public static void Start()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Physics.queriesHitTriggers = false; // the project's physics settings: rays pass through trigger volumes such as sight spheres
            Scenes.Register();
            InitializeGame.GetInstance();
            Engine.LoadScene("MainMenu");
            Console.WriteLine("== scene " + Engine.activeScene + " ==");
            Frames(1);
        }

        /// <summary>Runs frames, reporting each scene change.</summary>
        public static void Frames(int count)
        {
            for (int i = 0; i < count && !Engine.quitRequested; i++)
            {
                string scene = Engine.activeScene;
                Engine.Frame();
                if (scene != Engine.activeScene) Console.WriteLine("== scene " + Engine.activeScene + " ==");
            }
        }

        /// <summary>One command of the player; false ends the program.</summary>
        public static bool Run(string line)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "wait": Frames(int.Parse(words[1])); break;
                case "press": Hold(Key(words[1]), 1); break;
                case "hold": Hold(Key(words[1]), int.Parse(words[2])); break;
                case "down": Input.SetKey(Key(words[1]), true); Frames(1); break;
                case "up": Input.SetKey(Key(words[1]), false); Frames(1); break;
                case "click": PointerDriver.Click(Find(words[1])); Frames(1); break;
                case "drag": PointerDriver.Drag(Find(words[1]), Find(words[2])); Frames(1); break;
                case "mouse": Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0f); Frames(1); break;
                case "hover": PointerDriver.Hover(words.Length > 1 ? Find(words[1]) : null); Frames(1); break;
                case "scroll": Input.SetScroll(float.Parse(words[1])); Frames(1); break;
                case "type": PointerDriver.Type(Find(words[1]), string.Join(" ", words.Skip(2))); Frames(1); break;
                case "screen": Console.Write(TextScreen.Render()); break;
                case "quit": return false;
                default: Console.WriteLine("! unknown command: " + words[0]); break;
            }
            return !Engine.quitRequested;
        }

        static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

        static void Hold(KeyCode key, int frames)
        {
            Input.SetKey(key, true);
            Frames(frames);
            Input.SetKey(key, false);
            Frames(1);
        }

        /// <summary>The active object at a hierarchy path such as Canvas/Menu/Line ("(Clone)" may be left out;
        /// Line[2] is the third active child named Line).</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            GameObject found = UnityEngine.Object.FindObjectsOfType<GameObject>()
                .FirstOrDefault(g => g.transform.parent == null && Matches(g, parts[0]));
            for (int i = 1; found != null && i < parts.Length; i++)
            {
                string name = parts[i];
                int index = 0, bracket = name.IndexOf('[');
                if (bracket > 0 && name.EndsWith("]"))
                {
                    index = int.Parse(name.Substring(bracket + 1, name.Length - bracket - 2));
                    name = name.Substring(0, bracket);
                }
                found = found.transform.Cast<Transform>().Select(t => t.gameObject)
                    .Where(g => g.activeInHierarchy && Matches(g, name)).ElementAtOrDefault(index);
            }
            if (found == null) throw new ArgumentException("nothing active at " + path);
            return found;
        }

        static bool Matches(GameObject g, string name) { return g.name == name || g.name == name + "(Clone)"; }
    }
}
