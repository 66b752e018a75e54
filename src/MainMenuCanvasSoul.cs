using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The root of the main menu's canvas: holds the EventSystem and opens the multiplayer window over the menu lines.
/// </summary>
public class MainMenuCanvasSoul : MonoBehaviour
{
	[SerializeField]
	private EventSystem eventSystem;
	[SerializeField]
	private GameObject menuLines;
	[SerializeField]
	private GameObject multiplayerWindow;

	public EventSystem EventSystem
	{
		get { return eventSystem; }
	}

	public MultiplayerWindow MPWindow { get; set; }

	public bool MultiplayerOpen
	{
		set
		{
			menuLines.SetActive(!value);
			MainMenuLine.clickable = !value;
			if (value && MPWindow == null)
				Instantiate(multiplayerWindow).transform.SetParent(transform, false);
		}
	}
}
