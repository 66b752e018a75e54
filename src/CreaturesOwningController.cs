/*
 * Server-side relay for creature state: each command, called by a client on its player object,
 * runs on the server, takes the sending connection's player netId and forwards the call as an Rpc
 * through the CreatureManager singleton. Position, rotation and animator trigger or float changes
 * pass straight through. Ownership requests are collected per creature name in CreatureManager's
 * PretendetsForMobs lists, and the first id in a list is announced as owner.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

/// <summary>
/// controlls and redirects creatures
/// </summary>
public class CreaturesOwningController : NetworkBehaviour
{
    private Dictionary<NetworkInstanceId, CreatureTransform> _ownedCreatures;
    private Dictionary<NetworkInstanceId, CreatureTransform> ownedCreatures
    {
        get
        {
            if (_ownedCreatures == null)
                _ownedCreatures = new Dictionary<NetworkInstanceId, CreatureTransform>();

            return _ownedCreatures;
        }
    }

    [Command]
    public void Cmd_SetRotation(string name, float angle, NetworkInstanceId sender)
    {
        // The sender argument from the client is overwritten with the connection's own player id,
        // so the value a client passes is never forwarded; the other relay commands do the same.
        sender = ConnectionPlayerId();
        CreatureManager.GetManager().Rpc_SetRotation(name, angle, sender);
    }

    [Command]
    public void Cmd_SetPosition(string name, Vector3 pos, NetworkInstanceId senderId, WorldGeneration.Vector2i tilePos)
    {
        senderId = ConnectionPlayerId();
        CreatureManager.GetManager().Rpc_SetPosition(name, pos, senderId, tilePos);
    }

    [Command]
    public void Cmd_SetAnTr(string name, string trigger, NetworkInstanceId sender)
    {
        sender = ConnectionPlayerId();
        CreatureManager.GetManager().Rpc_SetAnTr(name, trigger, sender);
    }

    [Command]
    public void Cmd_SetAnFl(string name, string param, float val, NetworkInstanceId sender)
    {
        sender = ConnectionPlayerId();
        CreatureManager.GetManager().Rpc_SetAnFl(name, param, val, sender);
    }
    [Command]
    public void Cmd_ResetAnTr(string name, string trigger, NetworkInstanceId sender)
    {
        sender = ConnectionPlayerId();
        CreatureManager.GetManager().Rpc_ResetAnTr(name, trigger, sender);
    }

    /// <summary>
    /// Id of the first player controller on the connection that issued the command;
    /// connectionToClient is only meaningful inside a command.
    /// </summary>
    private NetworkInstanceId ConnectionPlayerId()
    {
        return connectionToClient.playerControllers[0].unetView.netId;
    }

    [Command]
    public void Cmd_TryOwnCreature(string name)
    {
        var sender = connectionToClient.playerControllers[0].unetView.netId;
        
        if (!CreatureManager.GetManager().PretendetsForMobs.ContainsKey(name))
        {
            CreatureManager.GetManager().PretendetsForMobs.Add(name, new List<NetworkInstanceId>());
        }

        if (!CreatureManager.GetManager().PretendetsForMobs[name].Contains(sender))
        {
            CreatureManager.GetManager().PretendetsForMobs[name].Add(sender);
        }
        
        // The earliest claimant still listed is announced, not necessarily this sender: if A
        // claims first and B second, the list is [A, B] and both calls announce A; after A
        // disowns, the list is [B] and B's next claim announces B.
        CreatureManager.GetManager().Rpc_CheckOwning(name, CreatureManager.GetManager().PretendetsForMobs[name][0]);
    }

    [Command]
    public void Cmd_DisownCreature(string name)
    {
        var sender = connectionToClient.playerControllers[0].unetView.netId;

        if (CreatureManager.GetManager().PretendetsForMobs[name].Contains(sender))
        {
            CreatureManager.GetManager().PretendetsForMobs[name].Remove(sender);
            // An emptied list is dropped, so the next claim for this name starts a fresh list.
            if (CreatureManager.GetManager().PretendetsForMobs[name].Count == 0)
                CreatureManager.GetManager().PretendetsForMobs.Remove(name);
        }
    }

    [Command]
    public void Cmd_CreatureGetHit(string name, string[] containedEffects, string damage, WorldGeneration.Vector2i tilePos)
    {
        CreatureManager.GetManager().Rpc_CreatureGetHit(name, containedEffects, damage, connectionToClient.playerControllers[0].unetView.netId, tilePos);
    }
}
