/*
 * Configures a spawned player object depending on whether it belongs to this client. In Start, the
 * local player gets its input, building, inventory and movement components enabled and becomes the
 * camera target. It also binds the GUICanvasSoul found in the scene, sets four top stats to 100
 * and is handed to the world, weather and day-night controllers. A remote player has its start
 * effects and hitable tags cleared and gets a name built from its netId. RegenStats refills the
 * same four stats and needs soul, which only the local branch assigns.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// sets up control scripts of the player
/// </summary>
public class PlayerPicker : NetworkBehaviour
{
    [SerializeField]
    private AnimationHealper aHelper;
    [SerializeField]
    private KeyboardNavigation keyboardNavigation;
    [SerializeField]
    private BuildConstruct buildConstruct;
    [SerializeField]
    private GridGraphMover gGraphMover;
    [SerializeField]
    private PlayerInventory pInventory;
    [SerializeField]
    private PlayerStats playerStats;

    GUICanvasSoul soul;

    [SerializeField]
    private string localPlayerName = "LocalPlayer";
    [SerializeField]
    private string otherPlayersName = "mPlayerNomber";

    /// <summary>
    /// when player is beeing spawned
    /// </summary>
    void Awake()
    {
    }

    /// <summary>
    /// when something went initialized
    /// </summary>
	void Start () 
	{
        Debug.Log("is Server: " + isServer + ", is Client: " + isClient + ", is Local: " + isLocalPlayer);

        if (isLocalPlayer)
        {
            MultiplayerWindow.instance.CleanCanvas();
            MultiplayerWindow.instance.LocalGamePlayer = NetworkManager.singleton.client.connection.playerControllers[0].unetView;

            gameObject.name = localPlayerName;

            keyboardNavigation.enabled = true;
            buildConstruct.enabled = true;
            pInventory.enabled = true;
            gGraphMover.enabled = true;

            CameraMovement.Instance.target = this.transform;
            soul = GameObject.FindObjectOfType<GUICanvasSoul>();
            soul.Init(this.gameObject);

            string[] TopInfoNames = { "Health", "Stamina", "Hunger", "Cold" };

            for (int i = 0; i < TopInfoNames.Length; i++)
            {
                Stat stat = soul.GUICanvasPlayerStats.GetStat(TopInfoNames[i]);
                stat.Value = 100;
            }

            FindObjectOfType<WorldGeneration.WorldManager>().playerObject = this.gameObject.GetComponent<PlayerLogic>();
            FindObjectOfType<WeatherController>().Init(soul.GUICanvasPlayerLogic);
            FindObjectOfType<DayNightControl>().stat = playerStats;
        }
        else
        {
            // Clearing these on remote copies leaves their base start effects and hitable tags
            // empty on this client; only the local copy keeps them.
            playerStats.BaseStartEffects.Clear();
            aHelper.HitableTags.Clear();

            // With the default prefix and netId 7, the object is named mPlayerNomber7, which keeps
            // each remote player's name distinct.
            gameObject.name = otherPlayersName + netId.Value.ToString();
        }
    }

    public void RegenStats()
    {
        string[] TopInfoNames = { "Health", "Stamina", "Hunger", "Cold" };

        for (int i = 0; i < TopInfoNames.Length; i++)
        {
            Stat stat = soul.GUICanvasPlayerStats.GetStat(TopInfoNames[i]);
            stat.Value = 100;
        }
    }
}
