using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The create-game page of the multiplayer window: server name, password and PvP switch. Its create button
/// (CreateGame) announces the match "name!pvp!password!ip" (flags 0/1) to the matchmaker; the window's
/// OnMatchCreate then starts the host and opens the lobby.
/// </summary>
public class MultiplayerCreateGame : MonoBehaviour
{
	[SerializeField]
	private InputField serverNameInput;
	[SerializeField]
	private InputField passwordInput;
	[SerializeField]
	private Toggle pvpToggle;

	public void SetCreateGameToOpen()
	{
		serverNameInput.text = MultiplayerWindow.instance.ServerNameValue;
		passwordInput.text = MultiplayerWindow.instance.PasswordValue;
		gameObject.SetActive(true);
	}

	public void SetCreateGameToClose()
	{
		gameObject.SetActive(false);
	}

	public void CreateGame()
	{
		MultiplayerWindow window = MultiplayerWindow.instance;
		window.ServerNameValue = serverNameInput.text == string.Empty ? MultiplayerWindow.defaultServerName : serverNameInput.text;
		window.PasswordValue = passwordInput.text;

		string matchName = window.ServerNameValue
			+ "!" + (pvpToggle.isOn ? "1" : "0")
			+ "!" + (window.PasswordValue == string.Empty ? "0" : "1")
			+ "!" + window.networkAddress;
		window.matchMaker.CreateMatch(matchName, (uint)window.maxPlayers, true, window.PasswordValue, window.OnMatchCreate);
	}
}
