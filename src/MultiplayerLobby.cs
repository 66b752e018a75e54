using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lobby page of the multiplayer window: one line per player slot, a ready button for the local player
/// and, for the host only, a start button that becomes usable when every player is ready.
/// It makes the lobby player object of each connection, in the first free slot.
/// </summary>
public class MultiplayerLobby : MonoBehaviour
{
	[SerializeField]
	private PlayerLobby lobbyPlayerPrefab;
	[SerializeField]
	private MultiplayerLobbyLine[] playerLines;
	[SerializeField]
	private Button startButton;

	public void SetLobbyToOpen(bool isJoin)
	{
		startButton.gameObject.SetActive(!isJoin);
		ChangeStartButtonInteract(false);
		gameObject.SetActive(true);
	}

	public void SetLobbyToClose(bool isJoin)
	{
		gameObject.SetActive(false);
	}

	public GameObject CreateLobbyPlayer()
	{
		byte slot = 0;
		while (MultiplayerWindow.instance.playerLobbyList.Exists(p => p.SlotID == slot))
			slot++;

		PlayerLobby player = Instantiate(lobbyPlayerPrefab);
		player.SlotID = slot;
		return player.gameObject;
	}

	public void ChangeStartButtonInteract(bool interactable)
	{
		startButton.interactable = interactable;
	}

	public MultiplayerLobbyLine GetPlayerLine(byte slotId)
	{
		return playerLines[slotId];
	}

	public void AddPlayer(PlayerLobby player)
	{
		MultiplayerWindow.instance.playerLobbyList.Add(player);
		ChangeStartButtonInteract(false);
	}

	public void RemovePlayer(PlayerLobby player)
	{
		MultiplayerWindow.instance.playerLobbyList.Remove(player);
	}

	// The ready button: switches the local player between ready and not ready.
	public void ReadyButton()
	{
		PlayerLobby player = MultiplayerWindow.instance.LocalLobbyPlayer;
		player.OnClickReady(!player.readyToBegin);
	}
}
