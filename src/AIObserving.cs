/*
 * Networked component that, on Start, caches the sibling AIBase and NetworkIdentity components,
 * and through SetEnables records the identity of the local client's first player controller.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;


public class AIObserving : NetworkBehaviour
{
    public AIBase AiBase
    {
        get
        {
            return aiBase;
        }
    }
    
    private AIBase aiBase;

    private NetworkIdentity netIdentity;

    public string owner;

    private bool haveOwner;

    private NetworkIdentity localPlayerId;
    private List<NetworkInstanceId> _pretendents;
    /// <summary>
    /// Created lazily, so readers never get null unless a caller assigns null through the setter.
    /// </summary>
    public List<NetworkInstanceId> Pretendents
    {
        get
        {
            if (_pretendents == null)
            {
                _pretendents = new List<NetworkInstanceId>();
            }
            return _pretendents;
        }
        set { _pretendents = value; }
    }

    void Start()
    {
        aiBase = GetComponent<AIBase>();
        netIdentity = GetComponent<NetworkIdentity>();
    }
    
    public void SetEnables(bool state)
    {
		// When the client has no player controllers yet, localPlayerId keeps whatever it held
		// before.
		if (NetworkManager.singleton.client.connection.playerControllers.Count > 0)
        {
            localPlayerId = NetworkManager.singleton.client.connection.playerControllers[0].unetView;
        }
    }
}
