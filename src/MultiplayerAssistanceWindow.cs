using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A small message window over the multiplayer window: 2 while joining a game, 3 on a client error.
/// Its close button calls CloseWindow.
/// </summary>
public class MultiplayerAssistanceWindow : MonoBehaviour
{
	[SerializeField]
	private Text infoText;

	public void SetInfo(int type)
	{
		switch (type)
		{
			case 2:
				infoText.text = LocalizationSystem.GetInstance().GetText("Multiplayer:joining");
				break;
			case 3:
				infoText.text = LocalizationSystem.GetInstance().GetText("Multiplayer:clienterror");
				break;
		}
	}

	public void CloseWindow()
	{
		Destroy(gameObject);
	}
}
