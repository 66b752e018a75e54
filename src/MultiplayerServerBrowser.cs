/*
 * Drives the multiplayer server list panel. It asks the matchmaker for matches, turns each result
 * into a line prefab stacked down the list, and keeps the state of the sort-arrow header and the
 * four filter switches. MultiplayerWindow opens and closes it through SetServerBrowserToOpen and
 * SetServerBrowserToClose. Opening selects latency sort and refreshes, while closing resets every
 * sort flag, destroys the lines and collapses the filters. Each Sort method clears the other three
 * flags, so at most one sort column is active at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

public class MultiplayerServerBrowser : MonoBehaviour
{
	[SerializeField]
	private MultiplayerWindow mpWindow;
	[SerializeField]
	private MultiplayerServerListLine mpServerListLine;

	public GameObject filtersButtonObject;

	[SerializeField]
	private GameObject filtersObject;
	[SerializeField]
	private GameObject filtersTextObject;
	[SerializeField]
	private Camera blurCamera;
	[SerializeField]
	private Rect cameraFiltersRect;
	[SerializeField]
	private Rect cameraNoFiltersRect;
	[SerializeField]
	private RectTransform labelRect;
	[SerializeField]
	private RectTransform filtersButtonRect;
	[SerializeField]
	private Vector2 filtersSizeDelta = Vector2.zero;
	[SerializeField]
	private Vector2 noFiltersSizeDelta = Vector2.zero;
	[SerializeField]
	private RectTransform serverListRect;

	[SerializeField]
	private RectTransform sortArrowRect;
	[SerializeField]
	private Vector2 sortArrowVector = Vector2.zero;
	[SerializeField]
	private RectTransform latencyTextRect;
	[SerializeField]
	private RectTransform playerTextRect;
	[SerializeField]
	private RectTransform passwordTextRect;
	[SerializeField]
	private RectTransform pvpTextRect;

	[SerializeField]
	private Text filterPVPSwitch;
	[SerializeField]
	private Text filterPasswordSwitch;
	[SerializeField]
	private Text filterFullSwitch;
	[SerializeField]
	private Text filterConnectionSwitch;
	public bool filtersOpen = false;
	private bool sortLatencyBestFirst = false;
	private bool sortPlayersNotFullFirst = false;
	private bool sortPasswordActiveFirst = false;
	private bool sortPVPActiveFirst = false;

	private bool filterPVP = false;
	private bool filterPassword = false;
	private bool filterFull = false;
	private bool filterConnection = false;

	/// <summary>
	/// Holds every spawned line GameObject so that ClearServerList can destroy them. A line not
	/// added here would survive a refresh.
	/// </summary>
	private List<GameObject> serverListLineObjects = new List<GameObject>();

	void Start()
	{
		// Places the arrow at its serialized start position. The Sort methods later overwrite only
		// its x.
		sortArrowRect.localPosition = sortArrowVector;

		// All four filter flags start false, so calling each Press method once turns them on: PVP,
		// password and full read ON, and connection reads INTERNET.
		PressFilterPVP();
		PressFilterPassword();
		PressFilterFull();
		PressFilterConnection();
	}

	public void ClearServerList()
	{
		Debug.Log(serverListLineObjects.Count);
		if(serverListLineObjects.Count != 0)
		{
			// Walks backwards so that RemoveAt(i) never shifts an entry that has not been visited
			// yet.
			for(int i = serverListLineObjects.Count - 1; i >= 0; i--)
			{
                Debug.Log("SO DESTROYED");
				Destroy(serverListLineObjects[i].gameObject);
				serverListLineObjects.RemoveAt(i);
			}
		}
	}

	public void SortByLatency()
	{
		// Clearing the other flags makes a later press on another column start in that column's
		// first state.
		sortPlayersNotFullFirst 
		= sortPasswordActiveFirst 
		= sortPVPActiveFirst 
		= false;
		
		// The first press, or any press after another column was chosen, moves the arrow beside
		// this column unrotated. A repeated press keeps the position and turns the arrow 180
		// degrees.
		if(sortLatencyBestFirst == false)
		{
			sortLatencyBestFirst = true;

			// Arrow x = label x + label width + 1.5 arrow widths. For example, a label at 100 with
			// width 80 and a 20-wide arrow puts the arrow at 100+80+30=210. Only x changes, and y
			// keeps the serialized value.
			sortArrowVector.x = latencyTextRect.localPosition.x
				+ latencyTextRect.sizeDelta.x + sortArrowRect.sizeDelta.x * 1.5F;
			sortArrowRect.localPosition = sortArrowVector;
			sortArrowRect.localRotation = Quaternion.Euler(Vector3.zero);
		}
		else
		{
			sortLatencyBestFirst = false;

			sortArrowRect.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 180));
		}
	}

	public void SortByPlayers()
	{
		sortLatencyBestFirst 
		= sortPasswordActiveFirst 
		= sortPVPActiveFirst 
		= false;

		// Same toggle as SortByLatency, with the arrow measured against the players label.
		if(sortPlayersNotFullFirst == false)
		{
			sortPlayersNotFullFirst = true;

			sortArrowVector.x = playerTextRect.localPosition.x
				+ playerTextRect.sizeDelta.x + sortArrowRect.sizeDelta.x * 1.5F;
			sortArrowRect.localPosition = sortArrowVector;
			sortArrowRect.localRotation = Quaternion.Euler(Vector3.zero);
		}
		else
		{
			sortPlayersNotFullFirst = false;

			sortArrowRect.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 180));
		}
	}

	public void SortByPassword()
	{
		sortLatencyBestFirst 
		= sortPlayersNotFullFirst 
		= sortPVPActiveFirst 
		= false;

		// Same toggle, measured against the password label.
		if(sortPasswordActiveFirst == false)
		{
			sortPasswordActiveFirst = true;
			
			sortArrowVector.x = passwordTextRect.localPosition.x
				+ passwordTextRect.sizeDelta.x + sortArrowRect.sizeDelta.x * 1.5F;
			sortArrowRect.localPosition = sortArrowVector;
			sortArrowRect.localRotation = Quaternion.Euler(Vector3.zero);
		}
		else
		{
			sortPasswordActiveFirst = false;

			sortArrowRect.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 180));
		}
	}

	public void SortByPVP()
	{
		sortLatencyBestFirst 
		= sortPlayersNotFullFirst 
		= sortPasswordActiveFirst 
		= false;

		// Same toggle, measured against the PvP label.
		if(sortPVPActiveFirst == false)
		{
			sortPVPActiveFirst = true;
			
			sortArrowVector.x = pvpTextRect.localPosition.x
				+ pvpTextRect.sizeDelta.x + sortArrowRect.sizeDelta.x * 1.5F;
			sortArrowRect.localPosition = sortArrowVector;
			sortArrowRect.localRotation = Quaternion.Euler(Vector3.zero);
		}
		else
		{
			sortPVPActiveFirst = false;
			
			sortArrowRect.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 180));
		}
	}

	/// <summary>
	/// Receives the matchmaker's list result. Each match name is split on '!' and its fields are
	/// read by index: 0 is the server name, 1 the PvP flag, 2 the password flag and 3 the IP
	/// address. A name with fewer than four parts therefore throws IndexOutOfRangeException. Lines
	/// are stacked downward from y = 0.
	/// </summary>
	void getListCallback(ListMatchResponse otherMatches)
	{
		Debug.Log(otherMatches.matches.Count);
		Vector2 matchPosVector = Vector2.zero;
		if (otherMatches.matches.Count > 0)
		{
			for(int i = 0; i < otherMatches.matches.Count; i++)
			{
				string[] matchInfo = otherMatches.matches[i].name.Split('!');

				// Each line is spawned at the list's position and then reparented with world
				// values kept, so its scale and local position are reset afterwards.
				MultiplayerServerListLine newLine = Instantiate(mpServerListLine, serverListRect.position,
				                                                Quaternion.identity);
				// The line keeps the MatchDesc so that a double-click on it can join this match.
				newLine.thisMatch = otherMatches.matches[i];
				newLine.transform.SetParent(serverListRect, true);
				newLine.transform.localScale = Vector3.one;
				newLine.transform.localPosition = Vector3.zero;

				serverListLineObjects.Add(newLine.gameObject);

				RectTransform lineRect = (RectTransform)newLine.transform;
				// The player count below comes from the match's currentSize and maxSize, not from
				// the name. connectionLevelIcons needs at least three sprites for index 2.
				lineRect.localPosition = matchPosVector;

				// settings server connection level
				newLine.connectionLevel.sprite = newLine.connectionLevelIcons[2];

				// settings server name
				newLine.serverNameText.text = matchInfo[0];

				// settings server ip address
				newLine.ipAddressText.text = matchInfo[3];

				// settings server ping
				newLine.pingText.text = "lolo";

				// settings server players count
				newLine.playersCountText.text = otherMatches.matches[i].currentSize + "/" + otherMatches.matches[i].maxSize;

				// settings server password protection
				newLine.passwordIcon.enabled = matchInfo[2] == "1";

				// settings server pvp text
				newLine.pvpText.text = matchInfo[1] == "1" ? "YES" : "NO";

				// With a line height of 30, the first line sits at 0, the second at -30 and the
				// third at -60.
				matchPosVector.y -= lineRect.sizeDelta.y;
			}
		}
	}

    public void RefreshServerBrowser()
    {
		// Clears first so that lines from the previous result don't remain under the new ones.
		ClearServerList();

        ListMatchRequest serverListRequest = new ListMatchRequest();
        serverListRequest.eloScore = 1;
		serverListRequest.includePasswordMatches = filterPassword;
		serverListRequest.nameFilter = MultiplayerWindow.instance.ServerNameValue;

        // Requests page 0 with at most six matches and an empty name filter. The results arrive in
        // getListCallback.
        NetworkManager.singleton.matchMaker.ListMatches(0, 6, string.Empty, getListCallback);
    }

	/// <summary>
	/// Toggles the filter area. Opening shows the filter objects, resizes the label to
	/// filtersSizeDelta, gives the blur camera cameraFiltersRect and sets the button's z rotation
	/// to 0. Closing reverses each step with the no-filter values and 180 degrees. The x and y
	/// rotation are kept in both cases.
	/// </summary>
	public void ShowFilters()
	{
		if (!filtersOpen)
		{
			filtersOpen = true;

			filtersObject.SetActive(true);

			filtersTextObject.SetActive(true);

			labelRect.sizeDelta = filtersSizeDelta;

			blurCamera.rect = cameraFiltersRect;
			
			filtersButtonRect.localRotation = Quaternion.Euler(new Vector3(filtersButtonRect.localRotation.eulerAngles.x,
			                                                               filtersButtonRect.localRotation.eulerAngles.y,
			                                                               0F));
		}
		else
		{
			filtersOpen = false;

			filtersObject.SetActive(false);

			filtersTextObject.SetActive(false);

			labelRect.sizeDelta = noFiltersSizeDelta;

			blurCamera.rect = cameraNoFiltersRect;

			filtersButtonRect.localRotation = Quaternion.Euler(new Vector3(filtersButtonRect.localRotation.eulerAngles.x,
			                                                               filtersButtonRect.localRotation.eulerAngles.y,
			                                                               180F));
		}
	}

	/// <summary>
	/// Each Press method flips its flag and writes the matching label.
	/// </summary>
	public void PressFilterPVP()
	{
		if(!filterPVP)
		{
			filterPVPSwitch.text = "ON";
			filterPVP = true;
		}
		else
		{
			filterPVPSwitch.text = "OFF";
			filterPVP = false;
		}
	}

	public void PressFilterPassword()
	{
		if(!filterPassword)
		{
			filterPasswordSwitch.text = "ON";
			filterPassword = true;
		}
		else
		{
			filterPasswordSwitch.text = "OFF";
			filterPassword = false;
		}
	}

	public void PressFilterFull()
	{
		if(!filterFull)
		{
			filterFullSwitch.text = "ON";
			filterFull = true;
		}
		else
		{
			filterFullSwitch.text = "OFF";
			filterFull = false;
		}
	}

	public void PressFilterConnection()
	{
		if(!filterConnection)
		{
			// The connection switch shows INTERNET for true and LAN for false.
			filterConnectionSwitch.text = "INTERNET";
			filterConnection = true;
		}
		else
		{
			filterConnectionSwitch.text = "LAN";
			filterConnection = false;
		}
	}

    public void SetServerBrowserToOpen()
    {
		// SortByLatency runs before the refresh. Because closing clears all sort flags, each
		// reopen lands on latency in its first, unrotated state.
		SortByLatency();
		RefreshServerBrowser();

        gameObject.SetActive(true);
		filtersButtonObject.SetActive(true);
    }

    public void SetServerBrowserToClose()
    {
		sortLatencyBestFirst 
		= sortPlayersNotFullFirst 
		= sortPasswordActiveFirst 
        = sortPVPActiveFirst = false;

		ClearServerList();

		// ShowFilters is a toggle, so it is called only when the filters are open, and then it
		// collapses them.
		if(filtersOpen)
			ShowFilters();

		filtersButtonObject.SetActive(false);

        gameObject.SetActive(false);
    }
}
