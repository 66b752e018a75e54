/*
 * Fills the death screen with localized, upper-cased texts and the survived day count, sizes the
 * label rects to fit their text, and plays the death sound. A button click is accepted only once.
 * After buttonDelayTime, the databases are unloaded and the scene initializer is shut down, and
 * the game then either reloads the active scene or loads the main menu.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DeathMessage : MonoBehaviour
{
    public RectTransform labelRect;
    public RectTransform daysCountRect;
    public Text labelText;
    public Text daysCountText;
    public Text restartText;
    public Text quitText;
    [SerializeField]
    private float buttonDelayTime;
    private bool buttonPressed;

    private void Start()
    {
        labelText.text = LocalizationSystem.GetInstance().GetText("Interface:youdied").ToUpper();
        labelRect.sizeDelta = new Vector2(labelText.preferredWidth, labelText.preferredHeight);
        // DayCount is shown plus one, so a count of 0 displays as 1.
        daysCountText.text = LocalizationSystem.GetInstance().GetText("Interface:deathdayscount").ToUpper() + " " + (Object.FindObjectOfType<DayNightControl>().DayCount + 1).ToString();
        daysCountRect.sizeDelta = new Vector2(daysCountText.preferredWidth, daysCountText.preferredHeight);
        restartText.text = LocalizationSystem.GetInstance().GetText("Interface:deathrestart").ToUpper();
        quitText.text = LocalizationSystem.GetInstance().GetText("Interface:deathquit").ToUpper();
        BackgroundSound.instance.PlaySound("Death");
    }

    public void ButtonOnClick(int actionID)
    {
        // Within this class the flag is never reset, so later clicks on this screen are ignored.
        if (buttonPressed)
            return;
        buttonPressed = true;
        BackgroundSound.instance.PlaySound("MouseClick");
        StartCoroutine(ButtonDelay(actionID));
    }

    private IEnumerator ButtonDelay(int actionID)
    {
        yield return new WaitForSeconds(buttonDelayTime);

        var initializeScene = InitializeScene.GetInstance();
        initializeScene.UnloadAllDataBases();
        InitializeScene.ShutDown();

        // actionID 0 reloads the active scene and creates the initializer again. Any other value
        // loads MainMenu.
        if (actionID == 0)
        {
            GUICanvasSoul.Instance.ChangeScene(SceneManager.GetActiveScene().name, 0f);
            InitializeScene.GetInstance();
        }
        else
        {
            GUICanvasSoul.Instance.ChangeScene("MainMenu", 0.0f);
        }
    }
}
