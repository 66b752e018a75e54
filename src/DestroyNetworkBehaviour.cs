using UnityEngine;
using UnityEngine.Networking;


/// <summary>
/// Removes the network behaviours and the network identity in awake
/// when no network manager exists.
/// 
/// Attach to a gameobject with a networkIdentity  
/// </summary>
public class DestroyNetworkBehaviour : MonoBehaviour {

    void Awake()
    {

        if (NetworkManager.singleton == null)
        {
            DestroyBehaviours();
            Destroy(GetComponent<NetworkIdentity>());
            gameObject.SetActive(true);
        }
    }
    public void DestroyBehaviours()
    {
        foreach (NetworkBehaviour behaviour in GetComponents<NetworkBehaviour>())
        {
            Destroy(behaviour);
        }
    }
}
