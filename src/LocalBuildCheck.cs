/*
 * Sets up a networked build object on each client and relays its upgrades. SetOwner registers the
 * object with the local player's BuildConstruct only when instId is that player's netId; otherwise
 * it moves the object to the Default layer and leaves it untagged. Upgrade goes from a client
 * command to the server and then to an Rpc on every client. SetOwner must run first on each
 * client, since only it assigns buildObject.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// checks if build for local build object
/// </summary>
public class LocalBuildCheck : NetworkBehaviour
{
    BuildObject buildObject;

    public void SetOwner(NetworkInstanceId instId, string id, int level)
    {
        buildObject = GetComponent<BuildObject>();
        buildObject.Clear();

        if (NetworkManager.singleton.client.connection.playerControllers[0].unetView.netId == instId)
        {
            BuildConstruct buildConstruct = NetworkManager.singleton.client.connection.playerControllers[0].gameObject.GetComponent<BuildConstruct>();
            buildObject.BuildID = id;
            buildObject.BuildLevel = level;

            buildConstruct.AddBuild(buildObject.BuildID, buildObject);
            GetComponent<BuildLogic>().Constructed();
        }
        else
        {
            this.gameObject.layer = LayerMask.NameToLayer("Default");
            this.gameObject.tag = "Untagged";
        }
    }

    public void Upgrade()
    {
        Cmd_Upgrade();
    }
    [Command]
    void Cmd_Upgrade()
    {
        Rpc_Upgrade();
    }
    [ClientRpc]
    void Rpc_Upgrade()
    {
        // Child index is the level minus one: at level 1, child 0 is hidden, child 1 is shown, and
        // the level becomes 2.
        transform.GetChild(buildObject.BuildLevel - 1).gameObject.SetActive(false);
        transform.GetChild(buildObject.BuildLevel).gameObject.SetActive(true);
        buildObject.BuildLevel++;
    }
}
