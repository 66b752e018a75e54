/*
 * Returns pooled objects through RemoveFromWorldTile and destroys all others outright.
 */
using UnityEngine;

public class DestroyObject : MonoBehaviour
{
    public void DestroyObj()
    {
        UnityPoolObject poolObject = gameObject.GetComponent<UnityPoolObject>();
        if (poolObject != null)
            poolObject.RemoveFromWorldTile();
        else
            Destroy(gameObject);
    }
}
