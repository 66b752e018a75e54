/*
 * Holds per-player commands through which a client asks the server to act on the shared world
 * bridge, which then broadcasts RPCs to the clients. In Start, the local player registers itself
 * in a lookup keyed by its netId and reports ready. On the server, the ready command waits until
 * the bridge exists. World data goes out as two numbered parts.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using WorldGeneration;

public class Transport : NetworkBehaviour {

	void Start ()
	{
		if (isLocalPlayer)
		{
			MultiplayerWindow.instance.playersTransport.Add(netId, this); //Allowing transport to just find the transport from orher players by its network ID.
			// Ready is reported only from the local player's own object.
			Cmd_PlayerReady();
		}
	}

	[Command]
	public void Cmd_CallEndLoading()
	{
		WorldBridge.instance.Rpc_EndLoading();
	}
	
	[Command]
	public void Cmd_playerFinished()
	{
		WorldBridge.instance.AddPlayerFinished();
	}

	[Command]
	public void Cmd_SendWorld(WorldManager.TileConfig[] tileConfig, Vector2i worldBounds)
	{
		// Only split[0] and split[1] are read, so SplitArray must yield at least two parts, and
		// they are sent as messages 1 and 2.
		List<WorldManager.TileConfig[]> split = WorldBridge.instance.SplitArray(tileConfig);

		WorldBridge.instance.Rpc_AcceptWorld(1, split[0], worldBounds);
		WorldBridge.instance.Rpc_AcceptWorld(2, split[1], worldBounds);
	}

	[Command]
	public void Cmd_PlayerReady()
	{
		StartCoroutine(WaitWorldBridge());
	}

	IEnumerator WaitWorldBridge()
	{
		// The bridge may not exist yet when a player connects, so the coroutine polls at each
		// frame end until it does.
		while (!WorldBridge.instance)
		{
			yield return new WaitForEndOfFrame();
		}

		WorldBridge.instance.AddPlayerReady();
	}
	
	[Command]
	public void Cmd_ChangeObjectStat(string objectName, string statName, float value, Vector2i pos)
	{
		// Tags the change with the net id of the first player controller on the connection that
		// sent the command.
		WorldBridge.instance.Rpc_ChangeObjectStat(connectionToClient.playerControllers[0].unetView.netId, objectName, statName, value, pos);
	}

	[Command]
	public void Cmd_ServerWeatherChanged(int inGameHour, float duration)
	{
		WorldBridge.instance.Rpc_ChangeWeather(inGameHour, duration);
	}

	// The senders that the network code generator writes for each command; in a one-process host session they run the body.
	public void CallCmd_CallEndLoading() { Cmd_CallEndLoading(); }
	public void CallCmd_playerFinished() { Cmd_playerFinished(); }
	public void CallCmd_SendWorld(WorldManager.TileConfig[] tileConfig, Vector2i worldBounds) { Cmd_SendWorld(tileConfig, worldBounds); }
	public void CallCmd_ChangeObjectStat(string objectName, string statName, float value, Vector2i pos) { Cmd_ChangeObjectStat(objectName, statName, value, pos); }
}
