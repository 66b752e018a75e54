/*
 * Keeps a registry of creatures and relays their AI ownership, movement, animation and hits over
 * UNET. Local calls go to the local player's CreaturesOwningController as commands. The matching
 * ClientRpc methods apply the result on each client and skip the client whose player netId matches
 * the sender. Rpc_CheckOwning enables a creature's AI only on the client whose player is the given
 * owner, so one client drives each creature and broadcasts its state. For creatures not registered
 * on a client, position and hit updates go to the world tile found by tilePos instead. Access goes
 * through the static instance returned by GetManager.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;
using WorldGeneration;

[NetworkSettings(channel = 1, sendInterval = 0.5f)]
public class CreatureManager : NetworkBehaviour
{
    public Dictionary<string, List<NetworkInstanceId>> PretendetsForMobs = new Dictionary<string, List<NetworkInstanceId>>( );
    private NetworkInstanceId _localPlayerId;
    /// <summary>
    /// Looked up again on every read from the first player controller of the client connection, so
    /// it needs a running client with a spawned player.
    /// </summary>
    private NetworkInstanceId localPlayerId
    {
        get 
        { 
            _localPlayerId = NetworkManager.singleton.client.connection.playerControllers [0].unetView.netId;
            return _localPlayerId;
        }
    }

    private CreaturesOwningController _crOwningControl;
    /// <summary>
    /// Cached after the first lookup; Unity's bool check on a destroyed component forces a new
    /// lookup. It stays false when the player object has no such component, so every caller checks
    /// it before sending.
    /// </summary>
    private CreaturesOwningController crOwningControl
    {
        get
        {
            if (!_crOwningControl)
            {
                _crOwningControl = NetworkManager.singleton.client.connection.playerControllers [0].gameObject.GetComponent<CreaturesOwningController>( );
            }
            return _crOwningControl;
        }
    }

    private static CreatureManager creatureManager;

    private Dictionary<string, CreatureTransform> creatures = new Dictionary<string, CreatureTransform>( );
    
    /// <summary>
    /// Falls back to a scene search while no instance is cached and may still return null, which
    /// CreatureTransform.WaitManager polls for.
    /// </summary>
    public static CreatureManager GetManager()
    {
        if ( !creatureManager )
        {
            creatureManager = FindObjectOfType<CreatureManager>( );
        }
        return creatureManager;
    }

    private void Awake()
    {
        creatureManager = this;
    }

    public Dictionary<string, CreatureTransform> Creatures
    {
        get
        {
            return creatures;
        }
    }

    /// <summary>
    /// The key joins the name and the start tile's ToString text with '!', so the same creature
    /// name at two start tiles gives two entries; the RPCs split at '!' to get the name back. A key
    /// that is already present keeps its first transform.
    /// </summary>
    public void AddCreature( string creatureName, CreatureTransform creatureTransform )
    {
        if ( Creatures.ContainsKey( creatureName + "!" + creatureTransform.AiBase.CreatureController.actorLogic.startTilePos.ToString( ) ) )
            return;
        Creatures.Add( creatureName + "!" + creatureTransform.AiBase.CreatureController.actorLogic.startTilePos.ToString( ), creatureTransform );
    }

    public void RemoveCreature( string creatureName )
    {
        if ( !Creatures.ContainsKey( creatureName ) )
            return;
        Creatures.Remove( creatureName );
    }

    /// <summary>
    /// When the owning controller exists, the AI is not switched on here; only an ownership request
    /// is sent, and the AI state is set when Rpc_CheckOwning arrives. Without the controller the
    /// creature is enabled locally.
    /// </summary>
    public void CreatureEnabled( string name )
    {
        if ( NetworkManager.singleton != null )
        {
            if ( crOwningControl )
            {
                crOwningControl.Cmd_TryOwnCreature( name );
            }
            else
            {
                Creatures [name].AiBase.IsEnabled = true;
            }
        }
        
    }

    [ClientRpc]
    public void Rpc_CheckOwning( string name, NetworkInstanceId owner )
    {
        if ( !Creatures.ContainsKey( name ) )
            return;
        // Every client other than the owner turns the AI off, so two clients never both drive the
        // same creature.
        if ( owner == localPlayerId )
        {
            Creatures [name].AiBase.IsEnabled = true;
        }
        else
        {
            Creatures [name].AiBase.IsEnabled = false;
        }
    }

    public void CreatureDisabled( string name )
    {
        if ( NetworkManager.singleton != null )
        {
            if ( crOwningControl )
            {
                crOwningControl.Cmd_DisownCreature( name );
            }
            else
            {
                Creatures [name].AiBase.IsEnabled = false;
            }
        }
    }

    /// <summary>
    /// The local player id goes with the command so that receivers can skip the echo of their own
    /// update.
    /// </summary>
    public void SetPositions( string name, Vector3 pos, Vector2i tilePos )
    {
        if ( NetworkManager.singleton != null)
        {
            if ( crOwningControl )
            {
                crOwningControl.Cmd_SetPosition( name, pos, localPlayerId, tilePos );
            }
        }
    }

    [ClientRpc]
    public void Rpc_SetPosition( string name, Vector3 pos, NetworkInstanceId senderId, Vector2i tilePos )
    {
        if ( senderId != localPlayerId )
        {
            // The creature is not loaded here, so the first part of the key is used to update the
            // stored transform in the world tile data.
            if ( !Creatures.ContainsKey( name ) )
            {
                string [] nameParts = name.Split( '!' );
                Singleton<AdapterWorldManager>.GetInstance().gameWorld [tilePos.x, tilePos.y].UpdateTransform(nameParts[0], pos);
                return;
            }
            // Queued for the LerpingPositions coroutine in CreatureTransform rather than applied
            // at once.
            Creatures [name].Positions.Add( pos );
        }
    }


    public void SetRotation( string name, float angle )
    {
        if ( NetworkManager.singleton != null )
        {
            if ( crOwningControl )
            {
                crOwningControl.Cmd_SetRotation( name, angle, localPlayerId );
            }
        }
    }

    [ClientRpc]
    public void Rpc_SetRotation( string name, float angle, NetworkInstanceId sender)
    {
        if ( sender != localPlayerId )
        {
            if ( !Creatures.ContainsKey( name ) )
                return;
            // Rotation is applied at once around Y only, with no smoothing.
            Creatures [name].transform.rotation = Quaternion.Euler( new Vector3( 0, angle, 0 ) );
        }
    }

    public void SetAnimationTrigger( string name, string trigger )
    {
        // Sent only when this client runs the creature's AI, meaning it drives the creature; other
        // clients replay the animation through the RPCs below.
        if ( NetworkManager.singleton.isNetworkActive && Creatures.ContainsKey( name ) && Creatures [name].AiBase.IsEnabled )
        {
            if ( crOwningControl )
            {
                crOwningControl.Cmd_SetAnTr( name, trigger, localPlayerId );
            }
        }
    }

    public void SetAnimationFloat( string name, string param, float val )
    {
        if ( NetworkManager.singleton.isNetworkActive && Creatures.ContainsKey( name ) && Creatures [name].AiBase.IsEnabled )
        {
            if ( crOwningControl )
            {
                crOwningControl.Cmd_SetAnFl( name, param, val, localPlayerId );
            }
        }
    }

    public void ResetAnimationTrigger( string name, string trigger )
    {
        if ( NetworkManager.singleton.isNetworkActive && Creatures.ContainsKey( name ) && Creatures [name].AiBase.IsEnabled )
        {
            if ( crOwningControl )
            {
                crOwningControl.Cmd_ResetAnTr( name, trigger, localPlayerId );
            }
        }
    }

    [ClientRpc]
    public void Rpc_SetAnFl( string name, string param, float val, NetworkInstanceId sender )
    {
        if ( !Creatures.ContainsKey( name ) )
            return;
        // The sender has already played this animation locally.
        if ( sender != localPlayerId )
        {
            Creatures [name].AiBase.CreatureController.Anim.SetFloat( param, val );
        }
    }

    [ClientRpc]
    public void Rpc_SetAnTr( string name, string trigger, NetworkInstanceId sender )
    {
        if ( !Creatures.ContainsKey( name ) )
            return;
        if ( sender != localPlayerId )
        {
            Creatures [name].AiBase.CreatureController.Anim.SetTrigger( trigger );
        }
    }

    [ClientRpc]
    public void Rpc_ResetAnTr( string name, string trigger, NetworkInstanceId sender )
    {
        if ( !Creatures.ContainsKey( name ) )
            return;
        if ( sender != localPlayerId )
        {
            Creatures [name].AiBase.CreatureController.Anim.ResetTrigger( trigger );
        }
    }

    public void CreatureGetHit( string name,Message message )
    {
        if ( !NetworkManager.singleton)
            return;
        AttackMessage attack = ( AttackMessage )message;
        // Only hits whose attack sender is the local player's MainLogic are forwarded, so each hit
        // is reported once, by the attacking client.
        MainLogic localPlayerLogic = ClientScene.objects [localPlayerId].GetComponent<MainLogic>();
        if(localPlayerLogic != attack.Sender)
            return;
            

        // Effects cross the network as names and are rebuilt by name on the receiving side.
        List<string> effectsNames = new List<string>( );
        if ( attack.ContainedEffects != null )
        {
            foreach ( Effect containedEffect in attack.ContainedEffects )
            {
                effectsNames.Add( containedEffect.EffectName );
            }
        }
        string [] containedEffectsArray = effectsNames.ToArray( );
        if ( crOwningControl )
        {
            crOwningControl.Cmd_CreatureGetHit( name, containedEffectsArray, attack.Value, Creatures [name].AiBase.CreatureController.actorLogic.startTilePos);
        }

    }

    [ClientRpc]
    public void Rpc_CreatureGetHit( string name, string [] containedEffects, string damage, NetworkInstanceId sender, Vector2i tilePos )
    {
        float damageValue;
        // A damage string that does not parse drops the whole hit.
        if ( !float.TryParse( damage, out damageValue ) )
            return;
        // This runs before the sender check, so the attacking client also updates the tile data.
        // Health becomes BaseValue plus AdditionalValue minus damage, for example 100 + 20 - 30 =
        // 90.
        if ( !Creatures.ContainsKey( name ) )
        {
            string [] nameParts = name.Split( '!' );
            TileSeed tile = Singleton<AdapterWorldManager>.GetInstance().gameWorld [tilePos.x, tilePos.y];
            Bson.BSONValue health = tile.objectsData[nameParts[0]]["Stats"]["Health"];
            tile.ChangeStat(nameParts[0], "Health", (float)(health["BaseValue"].doubleValue + health["AdditionalValue"].doubleValue) - damageValue);
            return;
        }
        // The attacking client already applied this hit through its own attack.
        if ( localPlayerId == sender )
        {
            return;
        }
        NetworkIdentity shooterIdentity;
        if ( !ClientScene.objects.TryGetValue( sender, out shooterIdentity ) || shooterIdentity == null )
            return;
        ActorLogic actorShooter = shooterIdentity.GetComponent<ActorLogic>();
        // The hit is rebuilt from the shooter's ActorLogic so the creature receives it as if the
        // shot were local.
        AttackMessage attack = new AttackMessage(damage, actorShooter, Creatures[name].AiBase.CreatureController.actorLogic);
        
        List<Effect> containedEffectsList = new List<Effect>();
        foreach ( string containedEffectName in containedEffects )
        {
            Effect containedEffect = Singleton<EffectsSystem>.GetInstance().CreateEffect(containedEffectName);
            containedEffectsList.Add( containedEffect );
        }
        attack.ContainedEffects = containedEffectsList;
        ItemObject item = null;
        if ( actorShooter && actorShooter.GetEquipment )
        {
            item = actorShooter.GetEquipment.GetItemObject( ItemSystem.ItemType.Weapon );
        }
        // With no weapon equipped, or no equipment component, the attack counts as a Fist attack.
        if ( item != null )
        {
            attack.WeaponType = actorShooter.GetEquipment.GetItemObject( ItemSystem.ItemType.Weapon ).WeaponType;
        }
        else
        {
            attack.WeaponType = ItemSystem.WeaponType.Fist;
        }
        Creatures [name].AiBase.CreatureController.actorLogic.Communication.ReceiveCommand( attack );
    }
}
