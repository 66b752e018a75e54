/*
 * Opens and closes the developer console window and keeps its history. InstConsole acts as a
 * toggle, but only while the game is not paused and GUICanvasSoul reports no other open windows.
 * Opening instantiates the window under this object, wires it back to this controller and replays
 * every stored history line in order. Start registers the controller with GUICanvasSoul.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ConsoleController : MonoBehaviour {

    public GameObject consoleWindow;
    public Vector3 instPosition;
    public float lineOffsetX;

    GUICanvasSoul canvassoul;
    GameObject console;

    /// <summary>
    /// Outlives each console window, so earlier commands reappear after closing and reopening.
    /// </summary>
    public List<string> consoleHistory = new List<string>();

    private string currentMessage = string.Empty;

    void Start()
    {
        canvassoul = GUICanvasSoul.Instance;
        canvassoul.GUICanvasConsoleController = this;
    }

    public void InstConsole()
    {
        // The pause and open-window check also applies to closing, so a pause or another window
        // blocks the toggle either way.
        if (!canvassoul.gamePause && canvassoul.IsNoOpenWindows())
        {
            if (!canvassoul.consoleOpen)
            {
                canvassoul.consoleOpen = true;
                console = Instantiate(consoleWindow, transform.position, Quaternion.identity);
                console.transform.SetParent(gameObject.transform, true);
                console.transform.localScale = Vector3.one;
                console.transform.localPosition = instPosition;

                ConsoleWindow window = console.GetComponent<ConsoleWindow>();
                window.consoleController = this;
                // The offset is passed in before the lines are replayed, because InstLine reads it
                // for every line it creates.
                window.OffsetX = lineOffsetX;
                foreach (string line in consoleHistory)
                {
                    window.InstLine(line);
                }
            }
            else
            {
                CloseConsole();
            }
        }
    }

    public void CloseConsole()
    {
        canvassoul.consoleOpen = false;
        Destroy(console);
    }
}
