using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using GameSaveSystem;

/// <summary>
/// One line of the main menu. A single-player game asks through the ContinueWindow before a new world
/// replaces an existing save; continue loads the save; multiplayer opens the multiplayer window; quit ends the game.
/// The chosen start is left in PlayerPrefs "StartCommand" for SaveManager.
/// </summary>
public class MainMenuLine : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
{
	public enum LineType
	{
		SingleGame,
		Continue,
		Multiplayer,
		Quit
	}

	public static bool clickable = true;

	[SerializeField]
	private LineType lineType;
	[SerializeField]
	private string gameSceneName = "Game";
	[SerializeField]
	private GameObject continueWindow;

	void Start()
	{
		clickable = true;
		if (lineType == LineType.Continue)
			gameObject.SetActive(Singleton<SaveSystem>.GetInstance().isHaveSave);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (clickable)
			BackgroundSound.instance.PlaySound("MouseClick", 0f);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!clickable)
			return;
		BackgroundSound.instance.PlaySound("MouseClick", 0f);
		switch (lineType)
		{
			case LineType.SingleGame:
				if (Singleton<SaveSystem>.GetInstance().isHaveSave)
				{
					clickable = false;
					GameObject window = Instantiate(continueWindow);
					window.transform.SetParent(GetComponentInParent<MainMenuCanvasSoul>().transform, false);
					window.GetComponent<ContinueWindow>().mainMenuLine = this;
				}
				else
					StartSingleGame();
				break;
			case LineType.Continue:
				StartGame(SaveManager.StartCommand.Load);
				break;
			case LineType.Multiplayer:
				GetComponentInParent<MainMenuCanvasSoul>().MultiplayerOpen = true;
				break;
			case LineType.Quit:
				Application.Quit();
				break;
		}
	}

	public void StartSingleGame()
	{
		StartGame(SaveManager.StartCommand.NewGame);
	}

	private void StartGame(SaveManager.StartCommand command)
	{
		clickable = false;
		PlayerPrefs.SetString("StartCommand", command.ToString());
		Debug.Log("Loading scene " + gameSceneName);
		SceneManager.LoadScene(gameSceneName);
	}
}
