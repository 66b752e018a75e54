/*
 * Runs the multiplayer menu on top of the UNET lobby manager. It switches between the server
 * browser, create-game and lobby panels, hosts or joins matchmaker matches, and shows assistance
 * popups. Start publishes the object as the static instance, links it to the parent
 * MainMenuCanvasSoul, starts the matchmaker, opens the browser and keeps the object across scene
 * loads. gameCreated and gameJoined record whether this client is hosting or has joined, and
 * CancelGameButton and the Escape key use them to choose between cancelling a game and closing the
 * window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using UnityEngine.EventSystems;

public class MultiplayerWindow : NetworkLobbyManager
{
	public enum NetProperties
	{
		PvP,						//0
		PasswordProtected			//1
	}

	public LoadingController loadingController;

    public MainMenuCanvasSoul canvassoul;

    public MultiplayerServerBrowser mpServerBrowser;
    public MultiplayerSearchField mpSearchField;
    public MultiplayerCreateGame mpCreateGame;
    public MultiplayerLobby mpLobby;
    public MultiplayerChat mpChat;

	[HideInInspector]
	public EventSystem eventSystem;

    [SerializeField]
	private GameObject MPAssistanceWindow;

	[SerializeField]
	private Vector2 assistanceWindowInstVector = Vector2.zero;
    [SerializeField]
    private Text serverBrowserText;
    [SerializeField]
    private Text inServerText;
	[SerializeField]
	private Color headerPressedColor = Color.white;
    [SerializeField]
    private Button serverBrowserButton;

    public List <PlayerLobby> playerLobbyList = new List<PlayerLobby>();
	public Dictionary <NetworkInstanceId, Transport> playersTransport = new Dictionary<NetworkInstanceId, Transport>();

	private string serverNameValue = string.Empty;
	private string passwordValue = string.Empty;
	private string nicknameValue = string.Empty;
	/// <summary>
	/// Set by SelectInput and DeselectInput while a text field has focus. Update ignores Escape
	/// while it is true.
	/// </summary>
	private bool inputTextActive;

    public bool InputTextActive
    {
        get
        {
            return inputTextActive;
        }
        set
        {
            inputTextActive = value;
        }
    }

    public int PlayersCount { get { return playerLobbyList.Count; } }
	
    private PlayerLobby localLobbyPlayer;
    public PlayerLobby LocalLobbyPlayer
    {
        get
        {
            return localLobbyPlayer;
        }
        set
        {
            localLobbyPlayer = value;
        }
    }

    private NetworkIdentity localGamePlayer;
    public NetworkIdentity LocalGamePlayer
    {
        get
        {
            return localGamePlayer;
        }
        set
        {
            localGamePlayer = value;
        }
    }

	public string ServerNameValue
	{
		get
		{
			return serverNameValue;
		}
		set
		{
			serverNameValue = value;
		}
	}
    public string PasswordValue
    {
        get
        {
            return passwordValue;
        }
        set
        {
            passwordValue = value;
        }
    }
    public string NicknameValue
    {
        get
        {
            return nicknameValue;
        }
        set
        {
            nicknameValue = value;
        }
    }

    private bool gameCreated = false;
    private bool gameJoined = false;

    /// <summary>
    /// Network id of the match this host created. OnMatchCreate stores it as a ulong, and
    /// CancelGame_server casts it back for DestroyMatch.
    /// </summary>
    private ulong matchID;

	public static string defaultServerName = "Wild 8 Server";

	private MultiplayerAssistanceWindow myAssistanceWindow;
	public MultiplayerAssistanceWindow MyAssistanceWindow
	{
		get
		{
			return myAssistanceWindow;
		}
		set
		{
			myAssistanceWindow = value;
		}
	}

    /// <summary>
    /// Set in Start. MultiplayerServerBrowser reads ServerNameValue through this instance when
    /// refreshing.
    /// </summary>
    public static MultiplayerWindow instance;

	void Start()
	{
        instance = this;

        canvassoul = GetComponentInParent<MainMenuCanvasSoul> ();
        canvassoul.MPWindow = this;

        eventSystem = canvassoul.EventSystem;

		// The nickname comes from the profile's Player.Network_ID field.
		NicknameValue = Singleton<Profile>.GetInstance().Data.GetField("Player").GetField("Network_ID").str;
		ServerNameValue = defaultServerName;

        StartMatchMaker();
        OpenServerBrowser();

        DontDestroyOnLoad(gameObject);
	}

    public void CleanCanvas()
    {
        // Detaches first because destroying the canvas would otherwise destroy this object too.
        // The children are only deactivated.
        transform.parent = null;
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
        Destroy (canvassoul.gameObject);
    }

    public void OpenServerBrowser()
    {
        mpServerBrowser.SetServerBrowserToOpen();
		serverBrowserText.color = headerPressedColor;
    }

    public void CloseServerBrowser()
    {
        mpSearchField.CloseInputField();
        mpServerBrowser.SetServerBrowserToClose();
        serverBrowserText.color = Color.white;
    }

    public void OpenCreateGame()
    {
        inServerText.color = headerPressedColor;
        mpCreateGame.SetCreateGameToOpen();
    }

    public void CloseCreateGame()
    {
        inServerText.color = Color.white;
        mpCreateGame.SetCreateGameToClose();
    }

	public void OpenLobby(bool isJoin)
	{
        // Type 0 only closes any open popup. The browser button stays disabled until CloseLobby.
        ManageAssistanceWindow(0);
        
        serverBrowserButton.interactable = false;
        inServerText.color = headerPressedColor;

		if(isJoin)
		{
			inServerText.text = "Join Game".ToUpper();
			mpLobby.SetLobbyToOpen(true);
		}
		else
		{
			mpLobby.SetLobbyToOpen(false);
		}
	}
	
	public void CloseLobby(bool isJoin)
	{
        serverBrowserButton.interactable = true;
        inServerText.color = Color.white;

        if(isJoin)
		{
			inServerText.text = "Host Game".ToUpper();
			mpLobby.SetLobbyToClose(true);
		}
		else
		{
			mpLobby.SetLobbyToClose(false);
		}
	}

	/// <summary>
	/// Closes any open popup. For a non-zero type, it then spawns a new popup under this window at
	/// assistanceWindowInstVector and passes it the type. In this code, type 2 follows a successful
	/// join and type 3 follows a join failure or a client error.
	/// </summary>
	private void ManageAssistanceWindow(int type) 
	{
		if(MyAssistanceWindow != null)
		{
			MyAssistanceWindow.CloseWindow();
		}

		if(type != 0)
		{
			GameObject assistanceWindow = Instantiate(MPAssistanceWindow, 
			                                          this.gameObject.transform.position, 
			                                          Quaternion.identity);
			
			assistanceWindow.transform.SetParent(this.gameObject.transform, true);
			assistanceWindow.transform.localScale = Vector3.one;
			assistanceWindow.transform.localPosition = assistanceWindowInstVector;
			
			MyAssistanceWindow = assistanceWindow.GetComponent<MultiplayerAssistanceWindow>();
			MyAssistanceWindow.SetInfo(type);
		}
	}

	public void SelectInput()
	{
		inputTextActive = true;
	}
	
	public void DeselectInput()
	{
		inputTextActive = false;
	}

    public void AddLocalPlayer()
    {
        TryToAddPlayer ();
    }

	public void RemovePlayer(PlayerLobby player)
	{
        player.RemovePlayer();
	}

    /// <summary>
    /// Marks the game as created so that cancel and Escape tear it down, then swaps the create
    /// panel for the lobby in host mode.
    /// </summary>
    public override void OnStartHost ()
    {
        base.OnStartHost();
        gameCreated = true;

        CloseCreateGame();
        OpenLobby(false);
    }

    public override void OnMatchCreate (UnityEngine.Networking.Match.CreateMatchResponse response)
    {
        base.OnMatchCreate(response);

        matchID = (ulong)response.networkId;
    }

    public override void OnClientConnect (NetworkConnection conn)
    {
        base.OnClientConnect(conn);
    }

    /// <summary>
    /// Lobby player objects are created by mpLobby instead of by the base implementation.
    /// </summary>
    public override GameObject OnLobbyServerCreateLobbyPlayer (NetworkConnection conn, short playerControllerId)
    {
        return mpLobby.CreateLobbyPlayer ();
    }

    /// <summary>
    /// Asks the matchmaker to destroy the match, but the host is stopped only later, in
    /// OnMatchDestroyed. The UI returns to create-game right away.
    /// </summary>
    public void CancelGame_server()
    {
        matchMaker.DestroyMatch((NetworkID)matchID, OnMatchDestroyed);
        gameCreated = false;

        CloseLobby(false);
        OpenCreateGame();
    }

    public override void OnClientSceneChanged (NetworkConnection conn)
    {
        base.OnClientSceneChanged (conn);
    }

    public override void OnServerSceneChanged (string sceneName)
    {
        base.OnServerSceneChanged (sceneName);
    }

    public override bool OnLobbyServerSceneLoadedForPlayer (GameObject lobbyPlayer, GameObject gamePlayer)
    {
        return base.OnLobbyServerSceneLoadedForPlayer(lobbyPlayer, gamePlayer);
    }

	public void OnMatchDestroyed(BasicResponse resp)
	{
		StopHost();
	}

    public void CancelGame_client()
    {
        StopClient();
    }

    public override void OnLobbyServerPlayersReady()
    {
		Debug.Log("All clients is ready");

		mpLobby.ChangeStartButtonInteract(true);
	}

    /// <summary>
    /// Requires LocalLobbyPlayer to be set. The loadingController field is replaced by the spawned
    /// instance, which is given playScene to load.
    /// </summary>
    public void OnStartGame()
    {
        LocalLobbyPlayer.CallCmd_SetDontDestroy();

        LocalLobbyPlayer.CallCmd_CallLoadingScreen();

        loadingController = Instantiate(loadingController);
        loadingController.SetLoadingScene(playScene);
    }

    public void LoadGameScene()
    {
        ServerChangeScene(playScene);
    }

    public override void OnClientNotReady(NetworkConnection conn)
    {
        Debug.Log("Client not ready");
    }

    public override void OnClientError(NetworkConnection conn, int errorCode)
	{
		if(errorCode == 6)
		{
			ManageAssistanceWindow(3);
		}
		else
		{
            ManageAssistanceWindow(3);
        }
    }

    /// <summary>
    /// A lost connection takes the same path as a manual leave: the lobby closes, the browser
    /// reopens and the client stops.
    /// </summary>
    public override void OnClientDisconnect(NetworkConnection conn)
    {
        base.OnClientDisconnect(conn);
        CancelJoinGame();
    }

    public void JoinGame(MatchDesc matchDesc)
    {
        // The browser is closed before the request, and MatchJoined reopens it if the join fails.
        gameJoined = true;

        CloseServerBrowser();

        JoinMatchRequest joinMatchRequest = new JoinMatchRequest();
        joinMatchRequest.networkId = matchDesc.networkId;
        matchMaker.JoinMatch(joinMatchRequest, MatchJoined);
    }

    private void MatchJoined(JoinMatchResponse response)
    {
        if (!response.success)
        {
            gameJoined = false;
            OpenServerBrowser();
            ManageAssistanceWindow(3);
            return;
        }
        // Builds the connection info from the response and starts the client, then shows popup
        // type 2 and opens the lobby in join mode.
        MatchInfo matchInfo = new MatchInfo(response);
        StartClient(matchInfo);

        ManageAssistanceWindow(2);
        OpenLobby(true);
    }

    public void CancelCreateGame()
    {
        CancelGame_server();
    }

    public void CancelJoinGame()
    {
        gameJoined = false;
        CloseLobby(true);
        OpenServerBrowser();
        CancelGame_client();
    }

    public void CancelGameButton()
    {
        // Hosting is checked before joining, so a host only cancels its own match. In the play
        // scene the window then destroys itself.
        if(gameCreated == true)
        {
        	CancelCreateGame();
        }
        else if(gameJoined == true)
        {
            CancelJoinGame();
        }
        if (Application.loadedLevelName == playScene)
            Destroy(gameObject);
    }

	void Update () 
	{
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape does nothing in the play scene or while a text field is being edited.
            // Otherwise it cancels the current game or, if there is none, closes the window.
            if (Application.loadedLevelName == playScene) {
                return;
            }
            if (InputTextActive == false)
            {
                if ((gameCreated == true) || (gameJoined == true))
                {
                    CancelGameButton();
                } 
                else
                {
                    CloseWindow();
                }
            }
        }
	}

	public void CloseWindow()
	{
        // Clears the canvas soul's references before this object is destroyed.
        canvassoul.MPWindow = null;
		canvassoul.MultiplayerOpen = false;
        Destroy(gameObject);
	}
}
