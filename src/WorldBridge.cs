/*
 * Coordinates the multiplayer world load. The server generates the world and waits until the ready
 * count reaches the player count and the world exists. It then sends the tile configs, which
 * clients collect through Rpc_AcceptWorld before building the world and reporting that they are
 * finished. When the finished count equals the player count, end-of-loading is requested.
 * Rpc_EndLoading then regenerates the local player's stats and closes the loading screen. The same
 * bridge also relays weather and object stat changes to clients.
 */
using UnityEngine;
using UnityEngine.Networking;
using WorldGeneration;
using System.Collections;
using System.Collections.Generic;
using Bson;

public class WorldBridge : NetworkBehaviour {
	/// <summary>
	/// Set in both Awake and OnEnable, so the most recently enabled bridge wins.
	/// </summary>
	public static WorldBridge instance;
    [SerializeField]private WorldManager worldManager;
    List<bool> playersReadyStatus = new List<bool>();
    public List<bool> playersFinished = new List<bool>();
    public WeatherController weatherController;
    public delegate void EndGenerate();

    
    List<WorldManager.TileConfig> fullWorld = new List<WorldManager.TileConfig>();

    /// <summary>
    /// Splits at Length / 2 using integer division, so 5 configs give 2 in the first half and 3 in
    /// the second. An empty array gives two empty arrays.
    /// </summary>
    public List<WorldManager.TileConfig[]> SplitArray(WorldManager.TileConfig[] fullArray){
        List<WorldManager.TileConfig[]> result = new List<WorldManager.TileConfig[]>(); 
        List<WorldManager.TileConfig> firstHalf = new List<WorldManager.TileConfig>();
        List<WorldManager.TileConfig> secondHalf = new List<WorldManager.TileConfig>();

        for (int i = 0; i < fullArray.Length; i++)
        {
            if(i < fullArray.Length / 2)
                firstHalf.Add(fullArray[i]);   
            else
                secondHalf.Add(fullArray[i]);
        }

        result.Add(firstHalf.ToArray());
        result.Add(secondHalf.ToArray());
        return result;
    }


    void Awake()
    {
        instance = this;
    }
	void OnEnable() {
		instance = this;
	}
    // Use this for initialization
    void Start () {
        weatherController = GameObject.FindObjectOfType<WeatherController>();
        if(!isServer){
            worldManager.worldInitCommand = WorldManager.WorldInitCommand.MpGenerateWorld;
        }
        else {
            // Starts polling before generation, so the world is sent as soon as generation
            // finishes and all players are ready.
            StartCoroutine(WaitGenerationWorld());
            worldManager.GenerateWorld();
            worldManager.StartDraw();
            MultiplayerWindow.instance.playersTransport[MultiplayerWindow.instance.LocalGamePlayer.netId].CallCmd_playerFinished();
        }
    }

    IEnumerator WaitGenerationWorld(){
        // Loops once per frame with no time limit until both conditions hold.
        while(playersReadyStatus.Count < MultiplayerWindow.instance.PlayersCount || worldManager.gameWorld == null)
            yield return new WaitForEndOfFrame();
        MultiplayerWindow.instance.playersTransport[MultiplayerWindow.instance.LocalGamePlayer.netId].CallCmd_SendWorld(worldManager.GetTilesConfig(), worldManager.GetMultiplayerGameworldBounds());
    }

    public void AddPlayerReady() {
        playersReadyStatus.Add(true);
    }
    /// <summary>
    /// The == check fires the end-of-loading command once, when the count reaches the player count.
    /// Later additions do not trigger it again.
    /// </summary>
    public void AddPlayerFinished() {
        playersFinished.Add(true);
        if (playersFinished.Count == MultiplayerWindow.instance.PlayersCount)
            MultiplayerWindow.instance.playersTransport[MultiplayerWindow.instance.LocalGamePlayer.netId].CallCmd_CallEndLoading();
    }

    [ClientRpc]
    public void Rpc_ChangeWeather(int inGameHour, float duration){
        // The server's own player returns here, so only the other clients start the storm.
        if(MultiplayerWindow.instance.LocalGamePlayer.isServer)
            return;
        weatherController.CommandActiveStorm(inGameHour, duration);
    }
    [ClientRpc]
    public void Rpc_EndLoading() {
        MultiplayerWindow.instance.LocalGamePlayer.GetComponent<PlayerPicker>().RegenStats();
        MultiplayerWindow.instance.loadingController.EndLoading();
    }

    public void SendAction(){
        MultiplayerWindow.instance.playersTransport[MultiplayerWindow.instance.LocalGamePlayer.netId].CallCmd_SendWorld(worldManager.GetTilesConfig(), worldManager.GetMultiplayerGameworldBounds());
    }
        
    [ClientRpc]
    public void Rpc_AcceptWorld(int part, WorldManager.TileConfig[] tileConfig, Vector2i worldBounds){
        if(isServer){
            return;
        }

        fullWorld.AddRange(tileConfig);

        if(part == 2){
            worldManager.SetMultiplayerGameworld(worldBounds.x, worldBounds.y, fullWorld.ToArray(), GenerateEnded);
        }
    }
    void GenerateEnded(){
        MultiplayerWindow.instance.playersTransport[MultiplayerWindow.instance.LocalGamePlayer.netId].CallCmd_playerFinished();
    }

    [ClientRpc]
    public void Rpc_ChangeObjectStat(NetworkInstanceId sender, string objectName, string statName, float statValue, Vector2i pos){
        // The client that sent the change skips it.
        if (sender == MultiplayerWindow.instance.LocalGamePlayer.netId ) {
			return;
		}

		// If the tile has no loaded world object, the change is stored in the tile's data.
		// Otherwise it goes to the pooled object with that name, and it is dropped if no such
		// object exists.
		if (!AdapterWorldManager.GetInstance().gameWorld [pos.x, pos.y].worldTile) {
			AdapterWorldManager.GetInstance().gameWorld [pos.x, pos.y].ChangeStat (objectName, statName, statValue);
		} else {
			UnityPoolObject prefabObject = AdapterWorldManager.GetInstance ().gameWorld [pos.x, pos.y].worldTile.GetPoolObject (objectName);

			if (prefabObject) {
                MainLogic mLogic = (MainLogic)prefabObject;
				mLogic.Stat.GetStat (statName).Value = statValue;
			}
		}
    }

}
