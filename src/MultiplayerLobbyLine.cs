using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One player slot of the multiplayer lobby: the nickname of the player in it and whether the player is ready.
/// </summary>
public class MultiplayerLobbyLine : MonoBehaviour
{
	[SerializeField]
	private Text nicknameText;
	[SerializeField]
	private GameObject readyMark;

	public void SetInfo(PlayerLobby.PlayerInfo info)
	{
		nicknameText.text = info.nickname;
	}

	public void LeaveLine()
	{
		nicknameText.text = string.Empty;
		readyMark.SetActive(false);
	}

	// A player no longer ready means not everyone is: the host cannot start until all are again.
	public void Ready(bool ready)
	{
		readyMark.SetActive(ready);
		if (!ready)
			MultiplayerWindow.instance.mpLobby.ChangeStartButtonInteract(false);
	}
}
