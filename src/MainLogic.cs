/*
 * Base behaviour for an actor in the world. It finds and caches its MainStats, communication
 * component and MainInventory, either on itself or among siblings or children. It then loads
 * starting health and inventory from SceneObjectSystem data keyed by ActorID. Health changes are
 * watched to mark death and to report the new value through tileSeed. Dropping an item either
 * spawns a pooled throw object locally or, in multiplayer, raises a drop event on the local
 * player. GetData and SetData add health and inventory to the pooled object's saved data, and
 * OnPush restores the starting state when the object returns to the pool.
 */
using UnityEngine;
using WorldGeneration;

public class MainLogic : UnityPoolObject
{
    protected bool isDead = false;

    /// <param name="properties">struct
    /// public string ItemID;
    /// public Vector3 InstantiatePosition;
    /// public bool WithForce;
    /// public int InstanceID;
    /// public int ItemCount;
    /// public Vector3 LookAtVector;
    /// public Vector3 ForceVector;
    /// public float ForceCoeff;
    /// public string AdditionalInfo;
    /// 
    /// </param>
    public delegate void DropDelegate(DropProperties properties);
    /// <summary>
    /// Describes one dropped item for DropEvent listeners.
    /// </summary>
    public struct DropProperties
    {
        public string ItemID;
        public Vector3 InstantiatePosition;
        public bool WithForce;
        public int InstanceID;
        public int ItemCount;
        public Vector3 LookAtVector;
        public Vector3 ForceVector;
        public float ForceCoeff;
        public string AdditionalInfo;
    }
    public event DropDelegate DropEvent;
    /// <summary>
    /// Each Call* method raises its event only when at least one listener is attached.
    /// </summary>
    public void CallDropEvent(DropProperties properties)
    {
        if (DropEvent != null)
        {
            DropEvent(properties);
        }
    }

    public delegate void BuildDelegate(GameObject obj, Vector3 pos, Vector3 rot, string id, int level);
    public event BuildDelegate BuildEvent;
    public void CallBuildEvent(GameObject obj, Vector3 pos, Vector3 rot, string id, int level)
    {
        if (BuildEvent != null)
        {
            BuildEvent(obj, pos, rot, id, level);
        }
    }

    public delegate void PickupDelegate(GameObject obj);
    public event PickupDelegate PickupEvent;
    public void CallPickupEvent(GameObject obj)
    {
        if (PickupEvent != null)
        {
            PickupEvent(obj);
        }
    }

    public bool IsDead
    {
        get
        {
            return isDead;
        }
    }

    private MainStats stat;
    [SerializeField]
    private string actorID = string.Empty;

    /// <summary>
    /// Looks on this object first. Failing that, it searches the parent's hierarchy, which includes
    /// siblings, or, with no parent, this object's children. A warning is logged if nothing is
    /// found.
    /// </summary>
    public MainStats Stat
    {
        get
        {
            if (stat == null)
            {
                stat = GetComponent<MainStats>();
                if (stat == null)
                {
                    if (transform.parent != null)
                    {
                        stat = transform.parent.GetComponentInChildren<MainStats>();
                    }
                    else
                    {
                        stat = GetComponentInChildren<MainStats>();
                    }
                }
                if (stat == null)
                {
                    Debug.LogWarning(gameObject.name + " don't have MainStats");
                }
            }
            return stat;
        }
    }
    private BaseCommunicationComponent communication;
    /// <summary>
    /// Uses the same lookup order as Stat, but a missing component is logged as an error rather
    /// than a warning.
    /// </summary>
    public BaseCommunicationComponent Communication
    {
        get
        {
            if (communication == null)
            {
                communication = GetComponent<BaseCommunicationComponent>();
                if (communication == null)
                {
                    if (transform.parent != null)
                    {
                        communication = transform.parent.GetComponentInChildren<BaseCommunicationComponent>();
                    }
                    else
                    {
                        communication = GetComponentInChildren<BaseCommunicationComponent>();
                    }
                }
                if (communication == null)
                {
                    Debug.LogError(gameObject.name + " don't have CommunicationComponent");
                }
            }
            return communication;
        }
    }
    private MainInventory inventory;
    public MainInventory Inventory
    {
        get
        {
            if (inventory == null)
            {
                inventory = GetComponent<MainInventory>();
            }
            return inventory;
        }
    }
    public string ActorID
    {
        get
        {
            return actorID;
        }
    }
    /// <summary>
    /// Subscribes to health changes. OnDestroy removes the same handler, so both look up the
    /// "Health" stat, which must exist.
    /// </summary>
    protected virtual void Start()
    {
        this.Stat.GetStat("Health").changedEvent += HealtValueChanged;
    }

    protected JSONObject balance;
    private MainSound mainSound;
    /// <summary>
    /// The sound component is added and initialised with the actor id on first use; later reads
    /// return the cached one.
    /// </summary>
    public MainSound GetMainSound
    {
        get
        {
            if (mainSound == null)
            {
                mainSound = gameObject.AddComponent<MainSound>();
                mainSound.Init(actorID);
            }
            return mainSound;
        }
    }
    /// <summary>
    /// Forces the lazy lookups to run while the object wakes, and loads balance data only when
    /// m_BalanceLoaded is false.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        stat = Stat;
        communication = Communication;
        inventory = Inventory;

		if (!m_BalanceLoaded)
		{
			InitData ();
		}

        m_ThrowItemPrefab = ThrowItemPrefab;
    }
    /// <summary>
    /// Death is flagged before ChangeStatBalance runs, and ChangeStatBalance skips dead actors. As
    /// a result the change that drops health to 0 or below is not forwarded.
    /// </summary>
    protected virtual void HealtValueChanged(Stat health, float value)
    {
        if (value <= 0f)
        {
            Died();
        }
        ChangeStatBalance(health.name);
    }
    public virtual void Died()
    {
        isDead = true;
    }
    protected virtual void OnDestroy()
    {
        this.Stat.GetStat("Health").changedEvent -= HealtValueChanged;
    }

    private ThrowItemController m_ThrowItemPrefab;
    public ThrowItemController ThrowItemPrefab
    {
        get
        {
            return Singleton<WorldEnvironmentSystem>.GetInstance().GetPrefabObject("ThrowItem") as ThrowItemController;
        }
    }
    public virtual GameObject DropItem(string p_ItemId, Vector3 p_ForceVector, float p_Coeff = 2000)
    {
        ItemObject newItemObj = Singleton<ItemSystem>.GetInstance().CreateObject(p_ItemId);
        return DropItem(newItemObj, p_ForceVector, p_Coeff);
    }
    /// <summary>
    /// In multiplayer, a pooled throw object is taken only to obtain an instance id and spawn
    /// positions. It is described in DropProperties, sent through the local player's DropEvent, and
    /// destroyed, and the method returns null. Offline, the object is placed one unit above the
    /// actor and turned to face the actor's forward direction. It is given the item, force vector
    /// and coefficient, and the drop sound plays.
    /// </summary>
    public virtual GameObject DropItem(ItemObject itemObj, Vector3 forceVector, float coeff = 2000)
    {
        if (MultiplayerWindow.instance)
        {
            var newObj = Singleton<UnityPoolManager>.GetInstance().PopOrCreate<UnityPoolObject>(ThrowItemPrefab.GetComponent<UnityPoolObject>());
            var throwObj = newObj.GetComponent<ThrowItemController>();
            throwObj.transform.position = transform.position + transform.up;
            throwObj.transform.rotation = Quaternion.Euler(Vector3.right * 90);

            MainLogic.DropProperties properties;
            properties.AdditionalInfo = string.Empty;
            properties.ForceCoeff = coeff;
            properties.ForceVector = forceVector;
            properties.InstanceID = throwObj.gameObject.GetInstanceID();
            properties.InstantiatePosition = transform.position + transform.up;
            properties.ItemCount = itemObj.currentCount;
            properties.ItemID = itemObj.Id;
            properties.LookAtVector = throwObj.transform.position + transform.forward * 2f;
            properties.WithForce = false;

            MultiplayerWindow.instance.LocalGamePlayer.GetComponent<PlayerLogic>().CallDropEvent(properties);
            Destroy(throwObj.gameObject);
            return null;
        }

        var pooledObject = Singleton<UnityPoolManager>.GetInstance().PopOrCreate<UnityPoolObject>(ThrowItemPrefab.GetComponent<UnityPoolObject>());
        var thrownItem = pooledObject.GetComponent<ThrowItemController>();
        thrownItem.transform.position = transform.position + transform.up;
        thrownItem.transform.rotation = Quaternion.Euler(Vector3.right * 90);
        thrownItem.transform.LookAt(thrownItem.transform.position + transform.forward * 2f);

        thrownItem.SetItem(itemObj, forceVector);
        thrownItem.SetForceCoeff(coeff);
        thrownItem.GenerateMessage(this, false);

        GetMainSound.PlaySound(MainSound.SoundType.Drop, true);
        return thrownItem.gameObject;
    }

    /// <summary>
    /// Reads the actor's entry in SceneObjectSystem data. Without it, neither health nor inventory
    /// is initialised and only an error is logged.
    /// </summary>
    protected virtual void InitData()
    {
        if (Singleton<SceneObjectSystem>.GetInstance().GetData.ContainsKey(ActorID))
        {
            Stat.GetStat("Health").Init(Singleton<SceneObjectSystem>.GetInstance().GetData[ActorID]["Stats"]["Health"]);
            InitInventory();
        }
        else
        {
            Debug.LogError("Cannot find balance for actor: " + ActorID);
        }
    }
    /// <summary>
    /// Grows the inventory to at least the number of listed entries, then adds each entry by id and
    /// count through AddItem. Entries therefore merge into existing stacks and do not map one to
    /// one onto slots.
    /// </summary>
    void InitInventory()
    {
        if (Singleton<SceneObjectSystem>.GetInstance().GetData.ContainsKey(ActorID) && Singleton<SceneObjectSystem>.GetInstance().GetData[ActorID].HasField("Inventory"))
        {
            var inv = Singleton<SceneObjectSystem>.GetInstance().GetData[ActorID]["Inventory"].list;
            if (Inventory.slotCount < inv.Count)
            {
                Inventory.slotCount = inv.Count;
            }
            for (int i = 0; i < inv.Count; i++)
            {
                Inventory.AddItem(inv[i]["Item"].str, (int)inv[i]["Count"].n);
            }
        }
    }
    /// <summary>
    /// After Clear the slot count is 0, so InitInventory recreates as many slots as the data lists.
    /// If the data has no inventory, the slot list stays empty.
    /// </summary>
    void ResetInventory()
    {
        if (Inventory)
        {
            Inventory.Clear();
            InitInventory();
        }
    }
    void ResetStats()
    {
        if (Singleton<SceneObjectSystem>.GetInstance().GetData.ContainsKey(ActorID))
        {
            Stat.GetStat("Health").Init(Singleton<SceneObjectSystem>.GetInstance().GetData[ActorID]["Stats"]["Health"]);
        }
    }

    /// <summary>
    /// Extends the base data with "Stats" holding the health stat and, when an inventory exists,
    /// "Inventory" in MainInventory's slot format.
    /// </summary>
    public override Bson.BSONObject GetData()
    {
        Bson.BSONObject data = base.GetData();
        data["Stats"] = new Bson.BSONObject();
        data["Stats"].Add("Health", Stat.GetStat("Health").GetBSONObject());
        if (Inventory)
        {
            data.Add("Inventory", Inventory.GetBsonData());
        }
        return data;
    }
    public override void SetData(Bson.BSONObject p_NewData)
    {
        base.SetData(p_NewData);
        if (p_NewData.ContainsKey("Stats"))
        {
            Stat.GetStat("Health").InitBsonData(p_NewData["Stats"]["Health"]);
        }
        if (p_NewData.ContainsKey("Inventory") && Inventory != null)
        {
            Inventory.SetBsonData((Bson.BSONObject)p_NewData["Inventory"]);
        }
    }
    /// <summary>
    /// Reports a stat's current value under the object's name, but only when tileSeed is set and
    /// the actor is alive.
    /// </summary>
    public void ChangeStatBalance(string p_StatName)
    {
        if (tileSeed != null && !IsDead)
            tileSeed.ChangeStat(gameObject.name, p_StatName, Stat.GetStat(p_StatName).Value);
    }

    /// <summary>
    /// When the object goes back to the pool, its death flag, health and inventory return to the
    /// values from the scene data, so a reused instance starts fresh.
    /// </summary>
    public override void OnPush()
    {
        base.OnPush();
        isDead = false;
        ResetStats();
        ResetInventory();
    }
}
