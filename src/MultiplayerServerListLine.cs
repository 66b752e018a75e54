/*
 * Holds the UI fields of one server-list row, which MultiplayerServerBrowser fills in. A
 * double-click joins the row's match through the MultiplayerWindow found among its parents in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

public class MultiplayerServerListLine : MonoBehaviour
{
	private MultiplayerWindow mpWindow;

	public Image connectionLevel;

	public Image passwordIcon;

	public Sprite[] connectionLevelIcons;

	public Text serverNameText;

	public Text ipAddressText;

	public Text pingText;

	public Text playersCountText;

	public Text pvpText;

    public MatchDesc thisMatch = null;

	private float lastClickTime = 0;
	public float catchTime = 0.25f;

	void Start()
	{
		mpWindow = GetComponentInParent<MultiplayerWindow>();
	}

	public void OnClick()
	{
		// Two clicks less than catchTime apart count as a double-click: clicks at 10.0 and 10.2
		// join, while 10.0 and 10.3 don't.
		if ((Time.time - lastClickTime) < catchTime)
		{
            ConnectGame();
		}

		lastClickTime = Time.time;
	}

	public void ConnectGame()
	{
        thisMatch.directConnectInfos[0].privateAddress = ipAddressText.text;
		mpWindow.JoinGame (thisMatch);
    }
}
