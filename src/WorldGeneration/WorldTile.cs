/*
 * Spawns, tracks and returns to the pool the objects of one world tile, described by a BSON object
 * whose entries carry "PrefabID" and "GameObjectName". SetData reads generateOption and either
 * spawns every entry at once, or runs a coroutine that waits m_GenerationDelay after every
 * m_PoolingCapacity spawns, or fills only missing or null slots. Each spawned object is stored in
 * m_TileObjects under its name, parented under m_DynamicObjects and given this tile's tileSeed.
 * StartPush hands them back to the pool in the same paced batches and holds pushing true while it
 * runs. The coroutines walk m_WorldObjectKeys, a key snapshot that SetData and StartPush replace.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;
using Bson;

namespace WorldGeneration
{
    public class WorldTile :  UnityPoolObject {

        public enum GenerateOption{Fast, Slow, Reload};
        /// <summary>
        /// With 0.03 s and a batch of 2, ten objects in the Slow path cause five waits (after
        /// objects 2, 4, 6, 8 and 10), about 0.15 s in all.
        /// </summary>
        private const float m_GenerationDelay = 0.03f;
        private const int   m_PoolingCapacity = 2;

        [SerializeField]
        private Transform m_DynamicObjects;

        /// <summary>
        /// A null value marks an object that SlowPush has already pushed; if that coroutine is
        /// stopped before its final Clear, the nulls stay and ReloadTileObjects refills them.
        /// </summary>
        private Dictionary<string, UnityPoolObject> m_TileObjects;

        private GenerateOption m_GenerateOption = GenerateOption.Slow;

        private BSONObject m_Data;

        //My Readonly data cache
        private List<string> m_WorldObjectKeys;

       
    //--------------------------  Getter & Setter region -------------------------------------------
      
    public GenerateOption generateOption{
        get{return m_GenerateOption;}
        set{m_GenerateOption = value;}
    }

    public bool pushing{get;set;}

     // -------------------------End Getter & Setter --------------------------------------------------

    protected override void Awake(){
        base.Awake();
        m_TileObjects = new Dictionary<string, UnityPoolObject>();
    }

    public override void SetData(BSONObject p_Data){
        m_WorldObjectKeys = new List<string>(p_Data.Keys);
        // Stops a running generation or push so two coroutines never fill or empty m_TileObjects
        // at once.
        StopAllCoroutines();

        switch (m_GenerateOption){

            case GenerateOption.Fast:
                m_Data = p_Data;
                foreach (string key in p_Data.Keys){
                    // The per-key try lets one malformed entry (missing PrefabID, failed cast) log
                    // and be skipped while the rest still spawn.
                    try{
                        string l_PrefabID = (string)p_Data[key]["PrefabID"];
                        UnityPoolObject l_NewObject = null;

                        try{
                            l_NewObject = Singleton<UnityPoolManager>.GetInstance().PopOrCreate<UnityPoolObject>(WorldEnvironmentSystem.GetInstance().GetPrefabObject(l_PrefabID));
                        }
                        catch{Debug.LogError("Cannot pop from pool object: " + l_PrefabID);}

                        if (l_NewObject == null){ Debug.LogError("NULL object in Pool"); continue;}
                        InitTileObject(l_NewObject, (BSONObject)p_Data[key]);
                    } catch {Debug.LogError("Cannot fast SetData for object: " + key + " for tile: " + ID);}
                }
            break;

            case GenerateOption.Slow:
                // Unity runs the coroutine up to its first yield inside StartCoroutine, so m_Data
                // is set before SetData returns.
                StartCoroutine(GenerateTileObjects(p_Data));
            break;

            case GenerateOption.Reload:
                StartCoroutine(ReloadTileObjects(p_Data));
            break;
        }
    }

    IEnumerator<WaitForSeconds> GenerateTileObjects(BSONObject p_Data){
        m_Data = p_Data;
        int l_PoolingCapacityCounter = 0;
        // Unlike the Fast path there is no try here, so a malformed entry throws and ends the
        // coroutine, leaving later keys unspawned.
        foreach (string key in m_WorldObjectKeys){
            string l_PrefabID = (string)p_Data[key]["PrefabID"];
            UnityPoolObject l_NewObject = PopFromPool(l_PrefabID);
            if (l_NewObject == null) continue;

            InitTileObject(l_NewObject, (BSONObject)p_Data[key]);

            l_PoolingCapacityCounter ++;
            if (l_PoolingCapacityCounter >= m_PoolingCapacity){
                yield return new WaitForSeconds(m_GenerationDelay);
                l_PoolingCapacityCounter = 0;
            }
        }
         tileSeed.generateOption = WorldTile.GenerateOption.Slow;
    }

    public void StartPush(){
        StopAllCoroutines();
        pushing = true;
        // The loop writes null into m_TileObjects, so it walks a copy of the keys rather than the
        // dictionary itself.
        m_WorldObjectKeys = new List<string>(m_TileObjects.Keys);
        StartCoroutine(SlowPush());
    }

    IEnumerator<WaitForSeconds> SlowPush(){
        int l_PoolingCapacityCounter = 0;
        foreach (string key in m_WorldObjectKeys){
            if (m_TileObjects.ContainsKey(key) && m_TileObjects[key] != null){
                // The seed receives the object's current state before Push hands the object back
                // to the pool.
                tileSeed.RefreshData(m_TileObjects[key]);
                m_TileObjects[key].Push();

                // Nulled rather than removed, so the key survives until Clear and a later Reload
                // can tell which objects are gone.
                m_TileObjects[key] = null;

                l_PoolingCapacityCounter ++;
                if (l_PoolingCapacityCounter >= m_PoolingCapacity){
                    yield return new WaitForSeconds(m_GenerationDelay);
                    l_PoolingCapacityCounter = 0;
                }
                }
            }
        m_TileObjects.Clear();
        pushing = false;
    }

    /// <summary>
    /// Absent keys go through InitTileObject, which adds the dictionary entry; null slots go
    /// through ReloadTileObject, which does not, so the slot is assigned afterwards. Live objects
    /// are left as they are.
    /// </summary>
    IEnumerator<WaitForSeconds> ReloadTileObjects(BSONObject p_Data){
        foreach (string key in m_WorldObjectKeys){
            if (!m_TileObjects.ContainsKey(key)){
                string l_PrefabID = (string)p_Data[key]["PrefabID"];
                UnityPoolObject l_NewObject = PopFromPool(l_PrefabID);
                if (l_NewObject == null) continue;
                InitTileObject(l_NewObject, (BSONObject)p_Data[key]);
            } else if (m_TileObjects[key] == null){
                string l_PrefabID = (string)p_Data[key]["PrefabID"];
                UnityPoolObject l_NewObject = PopFromPool(l_PrefabID);
                if (l_NewObject == null) continue;
                ReloadTileObject(l_NewObject, (BSONObject)p_Data[key]);
                m_TileObjects[key] = l_NewObject;
            }

            // Waits after every key, even skipped ones: three keys with one live object still take
            // about 0.09 s.
            yield return new WaitForSeconds(m_GenerationDelay);
        }
         tileSeed.generateOption = WorldTile.GenerateOption.Slow;
         generateOption = WorldTile.GenerateOption.Slow;
    }

    /// <summary>
    /// Returns null after logging when the prefab lookup or pool call throws or yields nothing;
    /// callers skip that key.
    /// </summary>
    private UnityPoolObject PopFromPool(string p_PrefabId){
        UnityPoolObject l_NewObject = null;
        try{
            l_NewObject = Singleton<UnityPoolManager>.GetInstance().PopOrCreate<UnityPoolObject>(WorldEnvironmentSystem.GetInstance().GetPrefabObject(p_PrefabId));
         }
         catch{Debug.LogError("Cannot pop from pool object: " + p_PrefabId);}

        if (l_NewObject == null){ Debug.LogError("NULL object in Pool"); return null;}

        return l_NewObject;
    }

    //---------------------- DATA REGION ------------------------------------

    public override BSONObject GetData(){
        return m_Data;
    }

    public void SetDirection(Region.Direction direction){
        // Yaw is the enum value times 90 degrees, e.g. a value of 2 gives 180; x and z rotation
        // are kept, and NONE leaves the rotation untouched.
        if (direction != Region.Direction.NONE) transform.rotation = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, (int)direction*90, transform.rotation.eulerAngles.z));
    }

    private void InitTileObject(UnityPoolObject p_NewTileObject, BSONObject p_Data){
            // Dictionary.Add throws on a repeated name; the object is then still parented and
            // initialized but not tracked, so Push and lookups never reach it.
            try{m_TileObjects.Add((string)p_Data["GameObjectName"], p_NewTileObject);}
            catch{Debug.LogError("Dublicate World Object, name: " + (string)p_Data["GameObjectName"] + ",tile id: " + ID + ", tile pos: " + tileSeed.Pos);}
            p_NewTileObject.myTransform.SetParent(m_DynamicObjects);
            p_NewTileObject.tileSeed = tileSeed;
            p_NewTileObject.SetData(p_Data);
        }

    private void ReloadTileObject(UnityPoolObject p_NewTileObject, BSONObject p_Data){
            p_NewTileObject.myTransform.SetParent(m_DynamicObjects);
            p_NewTileObject.tileSeed = tileSeed;
            p_NewTileObject.SetData(p_Data);
        }

    public void AddNewTileObject(UnityPoolObject p_NewTileObject){
        if (NetworkManager.singleton != null){
            // Outside networking the instance ID is appended to make the key unique, e.g. "Rock"
            // becomes "Rock_" plus that ID.
            p_NewTileObject.name = p_NewTileObject.name;
        }
        else{
            p_NewTileObject.name = p_NewTileObject.name + "_" + p_NewTileObject.GetInstanceID();
        }

        try{m_TileObjects.Add(p_NewTileObject.name, p_NewTileObject);}
        catch{Debug.LogError("Dublicate World Object, name: " + p_NewTileObject.name + ",tile id: " + ID + ", tile pos: " + tileSeed.Pos);}
        p_NewTileObject.myTransform.SetParent(m_DynamicObjects);
        p_NewTileObject.tileSeed = tileSeed;

        // Mirrors the new object into m_Data under the same key, so SetData must have assigned
        // m_Data first.
        m_Data.Add(p_NewTileObject.name, p_NewTileObject.GetData());
    }

    public void RemoveTileObject(string p_TileObjectName){
        try{
            UnityPoolObject l_TileObject = m_TileObjects[p_TileObjectName];
            // A missing name makes the indexer throw before Push, and only the log runs.
            l_TileObject.Push();
            m_TileObjects.Remove(p_TileObjectName);
        }
        catch{Debug.LogError("Cannot find World Object for remove: " + p_TileObjectName);}
    }

    public UnityPoolObject PopTileObject(string p_TileObjectName){
        try{
            UnityPoolObject l_Object = m_TileObjects[p_TileObjectName];
            m_TileObjects.Remove(p_TileObjectName);
            // The object is detached to the scene root and no longer belongs to this tile;
            // MovingTileObject is how another tile takes it in, re-keyed by its name.
            l_Object.myTransform.SetParent(null);
            return l_Object;
        }
        catch{Debug.LogError("Cannot pop World Object, name: " + p_TileObjectName + ", tile id: " + ID + ", tile pos: " + tileSeed.Pos); return null;}
    }

    public void MovingTileObject(UnityPoolObject p_TileObject){
        try{m_TileObjects.Add(p_TileObject.name, p_TileObject);}
        catch{Debug.LogError("Dublicate World Object, name: " + p_TileObject.name + ",tile id: " + ID + ", tile pos: " + tileSeed.Pos);}
        p_TileObject.myTransform.SetParent(m_DynamicObjects);
    }

    public UnityPoolObject GetPoolObject(string name){
        try{return m_TileObjects[name];}
        catch{Debug.LogError("Cannot find World Object, name:" + name); return null;}
    }

    public override void OnPush(){
        base.OnPush();
        // Any child still under m_DynamicObjects after the base push means an object was not
        // pushed with its tile, e.g. one whose duplicate name kept it out of m_TileObjects.
        if (m_DynamicObjects.transform.childCount > 0){
            Debug.LogError("Not all children going to pool, id: " + ID);
        }
    }
    
    public void RefreshAllObjectsData(){
        // Null slots left by an interrupted push are skipped.
        foreach (UnityPoolObject l_Object in m_TileObjects.Values){
            if (l_Object != null){
                tileSeed.RefreshData(l_Object);
            }
        }
    }

    [ContextMenu("AutoFill")]
    public void AutoFill(){
        // Editor helper: if several children are named DynamicObjects, the last one found wins.
        for(int i =0; i < gameObject.transform.childCount; i++){
            if (gameObject.transform.GetChild(i).name == "DynamicObjects"){
                m_DynamicObjects = gameObject.transform.GetChild(i);
            }
        }
        ID = gameObject.name;
        gameObject.tag = "Floor";
    }
}
}
