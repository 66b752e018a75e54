/*
 * Handles the two buttons of the confirm dialog before a new game. Both play a click. Action 0
 * starts a single-player game through the stored MainMenuLine, and action 1 makes the main menu
 * clickable again. Every action, including unknown ids, destroys the dialog.
 */
using UnityEngine;

public class ContinueWindow : MonoBehaviour {

    MainMenuLine m_MainMenu;
    public MainMenuLine mainMenuLine { set { m_MainMenu = value; } }

    public void ButtonAction(int actionID)
    {
        BackgroundSound.instance.PlaySound("MouseClick", 0f);
        switch (actionID)
        {
            case 0:
                Debug.Log("begin new game");
                m_MainMenu.StartSingleGame();
                break;
            case 1:
                Debug.Log("cancel");
                MainMenuLine.clickable = true;
                break;
            default:break;
        }
        Destroy(gameObject);
    }
}
