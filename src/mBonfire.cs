/*
 * Relays bonfire lighting and fuelling over the network. Each request goes to the server as a
 * command, and the server sends it to all clients as an RPC that changes the local BonfireLogic.
 */
using UnityEngine;
using Bson;
using UnityEngine.Networking;

public class mBonfire : NetworkBehaviour {

	private BonfireLogic selfLogic;
	private NetworkInstanceId lastSender;

	void Awake () {
		selfLogic = GetComponent<BonfireLogic> ();
	}
	void Start () {

	}

	public void LightFireRequest(){
		CallCmd_LightFire ();
	}


	public void FurnaceFire(MainLogic sender) {
		// Stored locally before the command is sent, so Rpc_Furnace on this client can recognise
		// its own request.
		lastSender = sender.GetComponent<NetworkIdentity>().netId;

		CallCmd_Furnace(lastSender);
	}

	[Command]
	void Cmd_Furnace(NetworkInstanceId id) {
		CallRpc_Furnace (id);
	}

	[ClientRpc]
	void Rpc_Furnace(NetworkInstanceId id) {
		// Adds 5 health only on clients whose stored lastSender differs from id. The client that
		// sent the request matches, so it skips the increase.
		if (lastSender != id) {
			selfLogic.Stat.Health.Value +=5;
		}
	}

	[Command]
	void Cmd_LightFire() {
		CallRpc_LightFire();
	}

	[ClientRpc]
	void Rpc_LightFire() {
	    // A fire that is already burning ignores the request.
	    if (!selfLogic.isBurning) {
			selfLogic.LightFire();
		}
	}

	// The senders that the network code generator writes for each command and RPC; in a one-process host session they run the body.
	public void CallCmd_Furnace(NetworkInstanceId id) { Cmd_Furnace(id); }
	public void CallRpc_Furnace(NetworkInstanceId id) { Rpc_Furnace(id); }
	public void CallCmd_LightFire() { Cmd_LightFire(); }
	public void CallRpc_LightFire() { Rpc_LightFire(); }
}
