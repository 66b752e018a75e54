/*
 * On Awake, registers every direct child's UnityPoolObject with the shared UnityPoolManager under
 * this object's name, so a pool is filled by placing instances under a named parent.
 */
using UnityEngine;

/// <summary>
/// Добавляем объекты в пул
/// </summary>
public class AddingObjectsToPool : MonoBehaviour {

    private void Awake()
    {
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            try
            {
                var poolObject = gameObject.transform.GetChild(i).GetComponent<UnityPoolObject>();
                // The child's parent is this object, so every child gets this object's name as its
                // pool ID.
                var poolId = poolObject.transform.parent.name;                
                poolObject.ID = poolId;
                poolObject.parentTransform = gameObject.transform;
                Singleton<UnityPoolManager>.GetInstance().Push(poolId, poolObject);
            }
            catch
            {
                // A child without the component fails here and is logged; the loop goes on with
                // the next child.
                Debug.LogError("Cannot to add to pool, id: " + gameObject.name);
            }
        }
    }

}
