using UnityEngine;
using Bson;
using WorldGeneration;

/// <summary>
/// A pooled scene object: UnityPoolManager hands it out by ID (Create) and takes it back (Push, OnPush).
/// Objects placed on a world tile carry that tile's seed and keep their record in it: GetData/SetData
/// write and read "PrefabID", "GameObjectName" and "Transform" (tile-local position and euler rotation).
/// </summary>
public class UnityPoolObject : MonoBehaviour, IPoolObject<string>
{
	[SerializeField]
	private string m_ID = string.Empty;
	[SerializeField]
	private bool m_ActiveInPool = false;

	private Transform m_MyTransform;
	private TileSeed m_TileSeed;
	private Vector2i m_StartTilePos = Vector2i.zero;
	private bool m_StartTileSet = false;

	protected bool m_BalanceLoaded = false;

	public string ID
	{
		get { return m_ID; }
		set { m_ID = value; }
	}

	/// <summary>Where the object goes when pushed back to the pool (null: the scene root).</summary>
	public Transform parentTransform { get; set; }

	/// <summary>When true, the object is not deactivated while it waits in the pool.</summary>
	public bool activeInPool
	{
		get { return m_ActiveInPool; }
		set { m_ActiveInPool = value; }
	}

	public Transform myTransform
	{
		get
		{
			if (m_MyTransform == null)
				m_MyTransform = transform;
			return m_MyTransform;
		}
	}

	/// <summary>The tile the object is registered on; null when it is on none (the player).</summary>
	public TileSeed tileSeed
	{
		get { return m_TileSeed; }
		set
		{
			m_TileSeed = value;
			if (value != null && !m_StartTileSet)
			{
				m_StartTilePos = value.Pos;
				m_StartTileSet = true;
			}
		}
	}

	/// <summary>The tile of the first placement since the last pop; kept while the object moves between tiles.</summary>
	public Vector2i startTilePos
	{
		get { return m_StartTilePos; }
	}

	protected virtual void Awake()
	{
		m_MyTransform = transform;
	}

	public virtual void Create()
	{
	}

	public virtual void OnPush()
	{
	}

	public virtual void Push()
	{
		UnityPoolManager.GetInstance().Push(ID, this);
		myTransform.SetParent(parentTransform);
		OnPush();
		m_StartTileSet = false;
	}

	public void FailedPush()
	{
		Destroy(gameObject);
	}

	public virtual BSONObject GetData()
	{
		BSONObject l_Transform = new BSONObject();
		l_Transform["Position"] = BSONTemplates.FromVector3(myTransform.localPosition);
		l_Transform["Rotation"] = BSONTemplates.FromVector3(myTransform.localEulerAngles);

		BSONObject l_Data = new BSONObject();
		l_Data["PrefabID"] = ID;
		l_Data["GameObjectName"] = name;
		l_Data["Transform"] = l_Transform;
		return l_Data;
	}

	public virtual void SetData(BSONObject p_Data)
	{
		gameObject.name = (string)p_Data["GameObjectName"];
		myTransform.localPosition = BSONTemplates.ToVector3(p_Data["Transform"]["Position"]);
		myTransform.localEulerAngles = BSONTemplates.ToVector3(p_Data["Transform"]["Rotation"]);
	}

	public void SetTransform(Vector3 p_Position, Quaternion p_Rotation)
	{
		myTransform.position = p_Position;
		myTransform.rotation = p_Rotation;
	}

	/// <summary>Removes the object and its record from its tile, or just pools it when it is on none.</summary>
	public void RemoveFromWorldTile()
	{
		if (tileSeed != null)
			tileSeed.RemoveTileObject(name);
		else
			Push();
	}
}
