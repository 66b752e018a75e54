/*
 * Relays the local player's stat and equipment changes to the other copies of the same player
 * object. The owning client subscribes to each stat's change event and to the equipment event.
 * Each handler sends a command to the server, and the server broadcasts an RPC that the copies
 * apply. A separate forced path lets a client set a stat on another player's object, chosen by its
 * network id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(sendInterval = 1 / 2f, channel = 1)] //sendInterval changes how often update is called for most synchronizations
public class StatSynchronization : NetworkBehaviour
{
	[SerializeField] MainStats stats;
	[SerializeField] MainEquipment equipment;

	static Dictionary<string, int> statIds;

	void Start()
	{
		// Only the owning client subscribes, so each change is reported once, by its owner, rather
		// than by every copy.
		if (!isLocalPlayer) //Do not register for non-localplayers
			return;

		foreach (Stat s in stats.Stats.Values)
		{
			s.changedEvent += statChanged; //Upon change value, call statChanged
		}

		equipment.ItemEquippedEvent += itemEquiped; //When item is equiped, call itemEquiped
	}

	void OnDestroy()
	{
		// Unity's implicit bool check is false for a destroyed or unassigned component, so
		// unsubscribing is skipped then.
		if (stats) //If statsheet exists
		{
			foreach (Stat s in stats.Stats.Values)
			{
				s.changedEvent -= statChanged;
			}
		}

		if (equipment)
		{
			equipment.ItemEquippedEvent -= itemEquiped;
		}
	}

	void statChanged(Stat stat, float value)
	{
		switch (stat.name)
		{
			case "Cold":
			case "Hunger":
				//If stat reaches 0, notify the player GUI that the player died.
				if (value <= 0)
				{
					GUICanvasSoul.Instance.GUICanvasPlayerLogic.Died();
				}
				break;
		}
		// Every stat is sent on, including Cold and Hunger after the death check.
		Cmd_SetStat(stat.name, value);
	}

	[Command]
	void Cmd_SetStat(string statName, float value)
	{
		Rpc_SetStat(statName, value);
	}

	[ClientRpc]
	void Rpc_SetStat(string statName, float value)
	{
		// The owner already holds the new value, so only remote copies apply it.
		if (!isLocalPlayer)
		{
			Stat stat = stats.GetStat(statName);
			stat.Value = value;
		}
	}


	public void ForcedStatChanged(Stat stat, MainLogic target)
	{
		NetworkInstanceId id = target.GetComponent<NetworkIdentity>().netId;

		// Sends the stat's current name and value along with the target's network id, so the
		// server can reach the target's own component.
		Cmd_ForcedStatChanged(stat.name, stat.Value, id);
	}

	[Command]
	void Cmd_ForcedStatChanged(string name, float value, NetworkInstanceId target)
	{
		ClientScene.objects[target].GetComponent<StatSynchronization>().Rpc_ForcedStatChanged(name, value, target);
	}

	[ClientRpc]
	void Rpc_ForcedStatChanged(string name, float value, NetworkInstanceId target)
	{
		// Every client gets this RPC, and the id check applies the value only on the object whose
		// netId matches the target.
		if (netId == target)
		{
			Stat stat = stats.GetStat(name);
			stat.Value = value;
		}
	}

	void itemEquiped(string id)
	{
		Cmd_Equip(id);
	}

	[Command]
	void Cmd_Equip(string id)
	{
		Rpc_Equip(id);
	}

	[ClientRpc]
	void Rpc_Equip(string id)
	{
		// Runs on every client, the equipping owner included.
		equipment.EquipItemWithoutEffects(id);
	}
}
