using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The root of the in-game HUD canvas: binds the HUD to the local player, keeps the registry of open windows,
/// the HUD flags, the pause menu, the map, shelter, shuteye, death and end screens, and scene changes.
/// </summary>
public class GUICanvasSoul : MonoBehaviour
{
	public delegate void CloseWindowMessage(string id);
	public event CloseWindowMessage closeWindowEvent;

	public delegate void InCraftRadiusHandler(bool inRadius);
	public event InCraftRadiusHandler InCraftRaduisEvent;

	public delegate void PopUpInstantiation();
	public event PopUpInstantiation popUpInstantiationEvent;

	public static GUICanvasSoul Instance { get; private set; }

	#region Serialized Variables

	public GameObject gameInterface;
	public GameObject introText;
	public GameObject popUpWindow;

	[SerializeField]
	private WindowIconsController windowIconsController;
	[SerializeField]
	private InventoryUI inventoryUI;
	[SerializeField]
	private GameObject pauseMenu;
	[SerializeField]
	private GameObject deathMessage;
	[SerializeField]
	private GameObject shelterWindow;
	[SerializeField]
	private GameObject shuteyeWindow;
	[SerializeField]
	private GameObject endScreen;
	[SerializeField]
	private float craftRadius = 5f;

	#endregion

	#region Flags

	public bool gamePause { get; set; }
	public bool controlsTutorialIsOver { get; set; }
	public bool consoleOpen { get; set; }
	public bool textInput { get; set; }
	public bool tabOpen { get; set; }
	public bool pressBuildEnd { get; set; }
	public bool playerIsDead { get; set; }
	public bool isMouseEnteredGUI { get; set; }
	public bool InDrag { get; set; }
	public bool equipmentOpen { get; set; }
	public bool craftOpen { get; set; }
	public bool shelterOpen { get; set; }
	public bool InCraftRadius { get; private set; }

	#endregion

	#region Player and HUD parts

	public GameObject PlayerObject { get; private set; }
	public PlayerLogic GUICanvasPlayerLogic { get; private set; }
	public PlayerLogic GUICanvasMainLogic { get { return GUICanvasPlayerLogic; } }
	public PlayerStats GUICanvasPlayerStats { get; private set; }
	public PlayerInventory GUICanvasPlayerInventory { get; private set; }
	public ControlController GUICanvasControlController { get; private set; }

	public ShelterInventory GUICanvasShelterInventory { get; set; }
	public MessagesPanel GUICanvasMessagesPanel { get; set; }
	public CraftWindow GUICanvasCraftWindow { get; set; }
	public EquipmentWindow GUICanvasEquipmentWindow { get; set; }
	public ShelterWindow GUICanvasShelterWindow { get; set; }
	public TabWindowController GUICanvasTabWindowController { get; set; }
	public ConsoleController GUICanvasConsoleController { get; set; }

	public InventoryUI GUICanvasInventoryUI { get { return inventoryUI; } }
	public WindowIconsController GetWindowIconsController { get { return windowIconsController; } }

	#endregion

	private List<string> m_OpenWindows = new List<string>();
	private GameObject m_PauseMenu;
	private GameObject m_ShuteyeWindow;

	private void Awake()
	{
		Instance = this;
		//the play scene's databases come first: the HUD is the scene's first object
		InitializeScene.GetInstance();

		//single player: the player is in the scene; in multiplayer PlayerPicker calls Init for the local player,
		//and until then the HUD content (child 0), which reads the player as it starts, waits inactive
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player != null)
			Init(player);
		else
			transform.GetChild(0).gameObject.SetActive(false);
	}

	/// <summary>
	/// Binds the HUD to the local player.
	/// </summary>
	public void Init(GameObject player)
	{
		PlayerObject = player;
		GUICanvasPlayerLogic = player.GetComponent<PlayerLogic>();
		GUICanvasPlayerStats = (PlayerStats)GUICanvasPlayerLogic.Stat;
		GUICanvasPlayerInventory = (PlayerInventory)GUICanvasPlayerLogic.Inventory;
		GUICanvasControlController = GUICanvasPlayerLogic.Control;

		GUICanvasPlayerLogic.PlayerDeathEvent += PlayerDeath;
		GUICanvasPlayerLogic.OnShuteye += PlayerShuteye;
		GUICanvasPlayerLogic.AddingDelegate(EnterShelter);
		GUICanvasPlayerStats.UICommandEvent += UICommand;
		transform.GetChild(0).gameObject.SetActive(true);
	}

	private void Update()
	{
		if (GUICanvasPlayerLogic == null)
			return;

		//the shuteye window lasts while the player sleeps: waking up or dying closes it
		if (m_ShuteyeWindow != null && !PlayerObject.CompareTag("ShuteyePlayer"))
			ShowShuteyeWindow(false);

		bool inRadius = false;
		BuildObject workshop;
		if (GUICanvasPlayerLogic.buildConstruct.BuildedBuilds.TryGetValue("workshop", out workshop))
			inRadius = Vector3.Distance(workshop.transform.position, PlayerObject.transform.position) <= craftRadius;

		if (inRadius != InCraftRadius)
		{
			InCraftRadius = inRadius;
			if (InCraftRaduisEvent != null)
				InCraftRaduisEvent(inRadius);
		}
	}

	#region Windows

	/// <summary>
	/// Registers the window as open when fewer than n windows with this id are open.
	/// </summary>
	public bool CanOpenWindow(string windowId, int n)
	{
		int count = 0;
		foreach (string id in m_OpenWindows)
		{
			if (id == windowId)
				count++;
		}
		if (count >= n)
			return false;

		m_OpenWindows.Add(windowId);
		return true;
	}

	/// <summary>
	/// Unregisters the window (the windows call it themselves when they close).
	/// </summary>
	public void CloseWindow(string id)
	{
		m_OpenWindows.Remove(id);
	}

	public void CloseLastOpenedWindow()
	{
		if (m_OpenWindows.Count > 0 && closeWindowEvent != null)
			closeWindowEvent(m_OpenWindows[m_OpenWindows.Count - 1]);
	}

	/// <summary>
	/// Closes the windows that are not in the registry: tooltips, the tab window and the console.
	/// </summary>
	public void CloseSpecialWindow()
	{
		CloseExistingPopUp();
		if (GUICanvasTabWindowController != null)
			GUICanvasTabWindowController.CloseTab();
		if (consoleOpen)
			GUICanvasConsoleController.CloseConsole();
	}

	public bool IsNoOpenWindows()
	{
		return m_OpenWindows.Count == 0;
	}

	public void CloseExistingPopUp()
	{
		if (popUpInstantiationEvent != null)
			popUpInstantiationEvent();
	}

	public void SetPause(bool pause)
	{
		gamePause = pause;
		Time.timeScale = pause ? 0f : 1f;
		if (pause)
		{
			m_PauseMenu = Instantiate(pauseMenu);
			m_PauseMenu.transform.SetParent(transform, false);
		}
		else
		{
			Destroy(m_PauseMenu);
		}
	}

	public void ShowMapWindow()
	{
		if (CanOpenWindow("map", 1))
		{
			GameObject map = new GameObject("map", typeof(RectTransform));
			map.transform.SetParent(gameInterface.transform, false);
			map.AddComponent<Map.MapWindow>();
		}
	}

	public void ShowShuteyeWindow(bool show)
	{
		if (show)
		{
			m_ShuteyeWindow = Instantiate(shuteyeWindow);
			m_ShuteyeWindow.transform.SetParent(gameInterface.transform, false);
		}
		else
		{
			Destroy(m_ShuteyeWindow);
		}
	}

	public void InstEndScreen()
	{
		GameObject screen = Instantiate(endScreen);
		screen.transform.SetParent(transform, false);
	}

	#endregion

	/// <summary>
	/// Loads the scene after the delay (the callers unload the scene databases themselves).
	/// </summary>
	public void ChangeScene(string sceneName, float delay)
	{
		StartCoroutine(LoadSceneAfter(sceneName, delay));
	}

	private IEnumerator LoadSceneAfter(string sceneName, float delay)
	{
		yield return new WaitForSeconds(delay);
		//a pause (e.g. the pause menu opened by the Escape that leaves the end screen) does not outlive the scene
		Time.timeScale = 1f;
		SceneManager.LoadScene(sceneName);
	}

	#region Player events

	private void PlayerDeath()
	{
		playerIsDead = true;
		GameObject death = Instantiate(deathMessage);
		death.transform.SetParent(transform, false);
	}

	private void PlayerShuteye()
	{
		if (m_ShuteyeWindow == null)
			ShowShuteyeWindow(true);
	}

	private void EnterShelter(string buildId, bool enter)
	{
		if (!enter || shelterOpen)
			return;

		if (CanOpenWindow(shelterWindow.GetComponent<ShelterWindow>().myID, 1))
		{
			GameObject window = Instantiate(shelterWindow);
			window.transform.SetParent(gameInterface.transform, false);
			ShelterWindow shelter = window.GetComponent<ShelterWindow>();
			shelter.SetModule(buildId);
			shelter.Init();
		}
	}

	private void UICommand(int code, string text)
	{
		switch (code)
		{
			case 1:
				//skills restored from a save may report before the panel has registered
				if (GUICanvasMessagesPanel != null)
					GUICanvasMessagesPanel.InstLine(text);
				break;
			case 2:
				if (text == "craft")
					windowIconsController.GetCraftIcon.SetActive(true);
				break;
		}
	}

	#endregion
}
