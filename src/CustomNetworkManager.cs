/*
 * Network manager that keeps the default connection handling, calling each base callback first and
 * then logging a warning that names the callback, so each connection step shows up in the console.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class CustomNetworkManager : NetworkManager 
{

	public override void OnStartClient(NetworkClient client)
	{
		base.OnStartClient(client);
		Debug.LogWarning("OnStartClient");
	}

	public override void OnClientConnect(NetworkConnection conn)
	{
		base.OnClientConnect(conn);
		Debug.LogWarning("OnClientConnect");
	}
	public override void OnServerConnect(NetworkConnection conn)
	{
		base.OnServerConnect(conn);
		Debug.LogWarning("OnServerConnect");
	}
	public override void OnServerReady(NetworkConnection conn)
	{
		base.OnServerReady(conn);
		Debug.LogWarning("OnServerReady");
	}
}
