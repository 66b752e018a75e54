using UnityEngine;

public class DestroyObject : MonoBehaviour
{
    public void DestroyObj()
    {
        UnityPoolObject pair;
        pair = gameObject.GetComponent<UnityPoolObject>();
        if (pair != null)
            pair.RemoveFromWorldTile();
        else
            Destroy(gameObject);
    }
}
