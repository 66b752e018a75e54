/*
 * Shows console lines and runs console commands. InstLine stacks text lines in the log, newest at
 * the bottom. NewLine stores the raw text in the controller's history, splits it on underscores
 * and dispatches on the first part to cheats and debug actions. It then shows either the text
 * itself or an error line.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WorldGeneration;

public class ConsoleWindow : MonoBehaviour {

    public ConsoleController consoleController;

    public GameObject consoleMessage;
    public RectTransform logRect;

    private float offsetX;

    private List<GameObject> lineObjects = new List<GameObject>();
    private Vector3 tmpVector = Vector3.zero;

    public float OffsetX
    {
        get { return offsetX; }
        set { offsetX = value; }
    }

    /// <summary>
    /// The new line is placed at x = OffsetX, y = 0, and its height is set to the text's preferred
    /// height. Every earlier line then moves up by that height. With lines of height 20 and then
    /// 30, the first line ends at y = 30 and the second at y = 0.
    /// </summary>
    public void InstLine(string _text)
    {
        GameObject lineObject = Instantiate(consoleMessage, logRect.position, Quaternion.identity);
        lineObject.transform.SetParent(logRect, true);
        lineObject.transform.localScale = Vector3.one;
        RectTransform lineRect = lineObject.GetComponent<RectTransform>();
        Text lineText = lineObject.GetComponent<Text>();
        lineText.text = _text;

        tmpVector = Vector3.zero;
        tmpVector.x = OffsetX;
        lineRect.localPosition = tmpVector;

        tmpVector = lineRect.sizeDelta;
        tmpVector.y = lineText.preferredHeight;
        lineRect.sizeDelta = tmpVector;

        lineObjects.Add(lineObject);

        if (lineObjects.Count != 0)
        {
            int posNum = 0;
            foreach (GameObject obj in lineObjects)
            {
                posNum++;
                // The last entry is the line just added, so it is skipped and stays at y = 0.
                if (posNum != lineObjects.Count)
                {
                    tmpVector = obj.transform.localPosition;
                    tmpVector.y += lineRect.sizeDelta.y;
                    obj.transform.localPosition = tmpVector;
                }
            }
        }
    }

    public void NewLine(string _text)
    {
        // The raw text goes into history before parsing, so history keeps the typed command even
        // when the log shows the error text for it.
        consoleController.consoleHistory.Add(_text);
        string[] message = _text.Split(new[] { "_" }, System.StringSplitOptions.None);
        bool known = true;
        PlayerInventory inventory;
        PlayerStats player;
        // Multiplayer reads the components from the local player's object; otherwise the first
        // PlayerInventory and PlayerStats found in the scene are used.
        if (MultiplayerWindow.instance)
        {
            inventory = (PlayerInventory)ComponentSeeker.FindComponentInGameObject(MultiplayerWindow.instance.LocalGamePlayer.gameObject, typeof(PlayerInventory), ComponentSeeker.SeekPriority.Child);
            player = (PlayerStats)ComponentSeeker.FindComponentInGameObject(MultiplayerWindow.instance.LocalGamePlayer.gameObject, typeof(PlayerStats), ComponentSeeker.SeekPriority.Child);
        }
        else
        {
            inventory = FindObjectOfType<PlayerInventory>();
            player = FindObjectOfType<PlayerStats>();
        }
        try
        {
            switch (message[0])
            {
                case "think":

                    MindClasses.MindSystem.GetInstance().ShowMind("MindTest", false, 100, 4);
                    break;
                case "SaveWorld":
                    GameSaveSystem.SaveManager.GetInstance().Saving();
                    break;
                // Expects "item_<name>_<count>_<add|remove>". For example, "item_Wood_5_add" adds
                // 5 of "Item:Wood". Any other verb does nothing but still counts as a known
                // command.
                case "item":
                    string itemID = "Item:" + message[1];
                    int count = int.Parse(message[2]);
                    string command = message[3];
                    if (command == "add")
                    {
                        inventory.AddItem(itemID, count);
                    }
                    else if (command == "remove")
                    {
                        inventory.RemoveItem(itemID, count, false);
                    }
                    break;
                case "stats":
                    string statID = message[1];
                    // "stats_<id>_<value>" sets that stat to the parsed integer.
                    Stat stat = player.GetStat(statID);
                    stat.Value = int.Parse(message[2]);
                    break;
                case "regen":
                    string[] statsArray =
                    {
                        "Health",
                        "Stamina",
                        "Hunger",
                        "Cold"
                    };
                    for (int i = 0; i < statsArray.Length; i++)
                    {
                        Stat regenStat = player.GetStat(statsArray[i]);
                        regenStat.Value = 100;
                    }
                    break;
                case "effect":
                    string effectID = "Eff_" + message[1];
                    // Anything other than "add" in the third part removes the effect instead of
                    // adding it.
                    bool add = message[2] == "add";
                    if (add)
                    {
                        player.effectsController.AddEffect(gameObject, EffectsSystem.GetInstance().CreateEffect(effectID));
                    }
                    else
                    {
                        player.effectsController.RemoveEffect(effectID);
                    }
                    break;
                case "Open":
                    if (message[1] == "Map")
                    {
                        AdapterWorldManager.GetInstance().CheatOpenMap();
                    }
                    break;
                case "tgm":
                    player.TGM();
                    break;
                case "endScreen":
                    GUICanvasSoul.Instance.InstEndScreen();
                    break;
                case "woodstone":
                    inventory.AddItem("Item:Wood", 256);
                    inventory.AddItem("Item:Stone", 256);
                    break;
                default:
                    known = false;
                    break;

            }
        }
        catch
        {
            // Any exception counts as an unknown command and shows the error line. Examples are a
            // missing part, a non-numeric count or a missing player.
            known = false;
        }
        _text = known ? _text : "Error: command is not correct";
        InstLine(_text);
    }

    public void CloseWindow()
    {
        BackgroundSound.instance.PlaySound("MouseClick", 0f);
        consoleController.CloseConsole();
    }
}
