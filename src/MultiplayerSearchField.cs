using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The search box of the server browser: the text entered (onEndEdit → Search) hides the listed servers
/// whose name does not contain it.
/// </summary>
public class MultiplayerSearchField : MonoBehaviour
{
	[SerializeField]
	private InputField inputField;

	public void Search(string text)
	{
		foreach (MultiplayerServerListLine line in MultiplayerWindow.instance.mpServerBrowser.GetComponentsInChildren<MultiplayerServerListLine>(true))
		{
			line.gameObject.SetActive(line.serverNameText.text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
		}
	}

	public void CloseInputField()
	{
		inputField.text = string.Empty;
		inputField.DeactivateInputField();
	}
}
