/*
 * Turns three local MainLogic events (build, drop and pickup) into UNet commands, and the server
 * replays each one to every client through a ClientRpc. The handlers are subscribed in Start and
 * removed in OnDestroy, so logic must be assigned before Start runs. Only builds become
 * server-spawned network objects, owned by the requesting client. Dropped items and pickups are
 * not spawned on the server; each client creates or removes its own local copy.
 */
using UnityEngine;
using UnityEngine.Networking;

public class SpawnItem : NetworkBehaviour {
    [SerializeField] private MainLogic logic;
    [SerializeField] private GameObject throwItem;

    private void Start() {
        logic.BuildEvent += SpawnBuild;
        logic.DropEvent += SpawnDropItem;
        logic.PickupEvent += DestroyObject;
    }

    private void OnDestroy() {
        logic.BuildEvent -= SpawnBuild;
        logic.DropEvent -= SpawnDropItem;
        logic.PickupEvent -= DestroyObject;
    }

    private void SpawnBuild(GameObject obj, Vector3 pos, Vector3 rot, string id, int level) {
        // IndexOf returns -1 when obj is not a registered spawn prefab, and Cmd_SpawnBuild then
        // ignores the request.
        int index = NetworkManager.singleton.spawnPrefabs.IndexOf(obj);
        Cmd_SpawnBuild(this.netId, index, pos, rot, id, level);
    }

    private void SpawnDropItem(MainLogic.DropProperties props) {
        Cmd_SpawnDropItem(props, this.netId);
    }

    private void DestroyObject(GameObject obj) {
        WorldGeneration.TileSeed ts = obj.GetComponent<UnityPoolObject>().tileSeed;
        // Only the object's name and tile position are sent, and each client finds its own copy in
        // that tile.
        Cmd_DestroyObject(obj.name, ts.Pos);
    }

    [Command]
    private void Cmd_SpawnBuild(NetworkInstanceId clientId, int prefabIndex, Vector3 pos, Vector3 rot, string id, int level) {
        var prefabs = NetworkManager.singleton.spawnPrefabs;
        // Rejects indices sent by the client that are outside the list, including -1, as well as
        // null slots.
        if (prefabIndex < 0 || prefabIndex >= prefabs.Count || prefabs[prefabIndex] == null)
            return;
        GameObject go = Instantiate(prefabs[prefabIndex], pos, Quaternion.Euler(rot));
        NetworkServer.SpawnWithClientAuthority(go, connectionToClient);
        // The server instance already has its rotation from Instantiate; the RPC applies it on
        // clients and records the owner, build id and level.
        Rpc_Rotate(clientId, go.GetComponent<NetworkIdentity>().netId, rot, id, level);
    }

    [Command]
    private void Cmd_SpawnDropItem(MainLogic.DropProperties props, NetworkInstanceId clientId) {
        Rpc_SpawnDropItem(clientId, props);
    }

    [Command]
    private void Cmd_DestroyObject(string objectName, WorldGeneration.Vector2i tilePos) {
        // The sender is taken from the connection's first player controller, so Rpc_DestroyObject
        // can let the requesting client skip the removal.
        Rpc_DestroyObject(connectionToClient.playerControllers[0].unetView.netId, objectName, tilePos);
    }

    [ClientRpc]
    private void Rpc_DestroyObject(NetworkInstanceId sender, string objectName, WorldGeneration.Vector2i tilePos) {
        if (sender == MultiplayerWindow.instance.LocalGamePlayer.netId)
            return;
        Singleton<AdapterWorldManager>.GetInstance().gameWorld[tilePos.x, tilePos.y].RemoveTileObject(objectName);
    }

    [ClientRpc]
    private void Rpc_Rotate(NetworkInstanceId clientId, NetworkInstanceId id, Vector3 rot, string buildId, int level) {
        GameObject go = ClientScene.FindLocalObject(id);
        go.transform.rotation = Quaternion.Euler(rot);

        LocalBuildCheck lbc = go.GetComponent<LocalBuildCheck>();
        if(lbc)
            lbc.SetOwner(clientId, buildId, level);
    }

    [ClientRpc]
    private void Rpc_SpawnDropItem(NetworkInstanceId clientId, MainLogic.DropProperties props) {
        var poolObj = Singleton<UnityPoolManager>.GetInstance().PopOrCreate<UnityPoolObject>(throwItem.GetComponent<UnityPoolObject>());

        ThrowItemController instance = poolObj.GetComponent<ThrowItemController>();

        instance.transform.position = props.InstantiatePosition;
        instance.transform.rotation = Quaternion.identity;
        // The suffix joins the dropping player's netId and props.InstanceID, for example "_5_12".
        instance.name += "_" + clientId + "_" + props.InstanceID;

        GameObject go = ClientScene.FindLocalObject(clientId);

        instance.transform.rotation = Quaternion.Euler(Vector3.right * 90);
        instance.count = props.ItemCount;
        instance.transform.LookAt(instance.transform.position + props.LookAtVector * 2);
        ItemObject item = Singleton<ItemSystem>.GetInstance().CreateObject(props.ItemID);

        // With WithForce set, the item is pushed along its facing direction; otherwise ForceVector
        // and ForceCoeff are used.
        if(props.WithForce) {
            instance.SetItem(item, instance.transform.forward);
        } else {
            instance.SetItem(item, props.ForceVector);
            instance.SetForceCoeff(props.ForceCoeff);
        }
        // go is the dropping player's object, found by clientId, and its MainLogic is passed on.
        instance.GenerateMessage(go.GetComponent<MainLogic>(), props.WithForce);
    }
}
