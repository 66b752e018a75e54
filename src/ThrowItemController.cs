using UnityEngine;
using Bson;
using WorldGeneration;

/// <summary>
/// An item lying in (or flying through) the world: one ItemObject stack of `count` items. SetItem launches it
/// with force × coefficient at the next physics step and registers it on the tile below, so the tile saves it
/// ("Item", "Count", "Additional" beside the base record). GenerateMessage makes it a thrown hit (a Throw message
/// delivered to the first actor it touches) or a plain drop; either way it re-registers on the tile it lands on.
/// PickUp moves it into the picker's inventory.
/// </summary>
public class ThrowItemController : UnityPoolObject
{
	private const float m_DefaultForceCoeff = 2000f;

	public int count;

	private ItemObject m_Item;
	private Vector3 m_Force;
	private float m_ForceCoeff = m_DefaultForceCoeff;
	private bool m_ForcePending = false;
	private Rigidbody m_Rigidbody;
	private Collider m_Collider;
	private bool m_IsTrigger;

	protected override void Awake()
	{
		base.Awake();
		m_Rigidbody = GetComponent<Rigidbody>();
		m_Collider = GetComponent<Collider>();
		m_IsTrigger = m_Collider.isTrigger;
	}

	private void FixedUpdate()
	{
		if (m_ForcePending)
		{
			m_ForcePending = false;
			m_Rigidbody.AddForce(m_Force * m_ForceCoeff);
		}
	}

	/// <summary>Holds the item (its currentCount is the stack size unless `count` was set first) and launches it along force.</summary>
	public void SetItem(ItemObject p_Item, Vector3 p_Force)
	{
		m_Item = p_Item;
		if (count <= 0)
			count = p_Item.currentCount;
		m_Force = p_Force;
		m_ForcePending = true;

		if (tileSeed == null)
			PlaceOnTile();
	}

	public void SetForceCoeff(float p_Coeff)
	{
		m_ForceCoeff = p_Coeff;
	}

	/// <summary>With force the item hits the first actor it touches (not the sender) with a Throw message.</summary>
	public void GenerateMessage(MainLogic p_Sender, bool p_WithForce)
	{
		Message l_Message = null;
		if (p_WithForce)
			l_Message = new ThrowMessageSystem(p_Sender).GetGeneratedMessage(null, m_Item);

		gameObject.AddComponent<MessageDeliverer>().SetMessage(l_Message, p_Sender);
	}

	/// <summary>Adds the stack to the picker's inventory; what does not fit stays on the ground.</summary>
	public void PickUp(MainLogic p_Picker)
	{
		int l_Left = count == 1 ? p_Picker.Inventory.AddItem(m_Item) : p_Picker.Inventory.AddItem(m_Item.Id, count);
		if (l_Left == count)
			return;

		Singleton<QuestSystem>.GetInstance().NotifyEvent(QuestDependency.DependencyType.PickUp, m_Item.Id);
		if (l_Left > 0)
		{
			count = l_Left;
			return;
		}

		p_Picker.CallPickupEvent(gameObject);
		RemoveFromWorldTile();
	}

	private void PlaceOnTile()
	{
		AdapterWorldManager l_World = AdapterWorldManager.GetInstance();
		Vector3 l_Position = myTransform.position;
		TileSeed l_Tile = l_World.gameWorld[(int)(l_Position.x / l_World.tileWidth), (int)(l_Position.z / l_World.tileHeight)];
		if (l_Tile != null && l_Tile.worldTile)
			l_Tile.worldTile.AddNewTileObject(this);
	}

	public override void Create()
	{
		base.Create();
		name = ID;
	}

	public override void OnPush()
	{
		base.OnPush();
		tileSeed = null;
		m_Item = null;
		count = 0;
		m_ForceCoeff = m_DefaultForceCoeff;
		m_ForcePending = false;
		m_Rigidbody.isKinematic = false;
		m_Rigidbody.velocity = Vector3.zero;
		m_Collider.isTrigger = m_IsTrigger;
		Destroy(GetComponent<MessageDeliverer>());
		Destroy(GetComponent<AmmoFlight>());
	}

	public override BSONObject GetData()
	{
		BSONObject l_Data = base.GetData();
		l_Data["Item"] = m_Item.Id;
		l_Data["Count"] = count;
		l_Data["Additional"] = m_Item.additionInfo;
		return l_Data;
	}

	public override void SetData(BSONObject p_Data)
	{
		base.SetData(p_Data);
		m_Item = Singleton<ItemSystem>.GetInstance().CreateObject((string)p_Data["Item"]);
		m_Item.additionInfo = (BSONObject)p_Data["Additional"];
		count = p_Data["Count"].int32Value;
		m_Item.currentCount = count;
	}
}

/// <summary>
/// The pickup action of a world item: its Usable (layer "Usable", clicked by the player) performs it.
/// </summary>
public class ThrowItemPickUp : UsableBehaviors
{
	public override void Perform(MainLogic sender)
	{
		GetComponent<ThrowItemController>().PickUp(sender);
	}
}
