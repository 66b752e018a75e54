/*
 * Runs the player character: item use, throwing, dropping, damage, sleep and wake, death, and save
 * or load of player state. Item actions read the active slot and item id from the PlayerInventory
 * held in Inventory, then route by the target's tag to eating, building, equipping, roasting or
 * quest use, and finally tell registered observers. Cold or Hunger falling to zero drives Shuteye
 * through stat handlers subscribed in Start, and WakeUp reverses it using the rotation Shuteye
 * stored. Died collects the inventory contents before clearing it, and GetData and SetData write
 * and read the same Stats, AchievedSkills, Equipment and BuildedBuilds keys.
 */
using UnityEngine;
using System.Collections.Generic;
using Bson;
using System;
using UnityEngine.Networking;
using Pathfinding;

/// <summary>
/// Главный класс логики игрока.
/// </summary>
public class PlayerLogic : ActorLogic, IObservable
{
	/// <summary>
	/// Делегат попадания в домик.
	/// </summary>
	/// <param name="buildID">Айди домика.</param>
	/// <param name="enter">Флаг получения информации о домике.</param>
	public delegate void EnterInShelter(string buildID, bool enter);
	/// <summary>
	/// Событие заходы в домик.
	/// </summary>
	public event EnterInShelter EnterOnShelterEvent;

	/// <summary>
	/// Делегат смерти.
	/// </summary>
	public delegate void PlayerDeath();
	/// <summary>
	/// Событие смерти игрока.
	/// </summary>
	public event PlayerDeath PlayerDeathEvent;

	/// <summary>
	/// Вызывает EnterOnShelterEvent.
	/// </summary>
	/// <param name="buildId">Id постройки.</param>
	/// <param name="enter">Если true то игрок попал в домик, false - вышел.</param>
	public void ShelterAppear(string buildId, bool enter)
	{
		if (EnterOnShelterEvent != null)
		{
			EnterOnShelterEvent(buildId,enter);
		}
	}

	/// <summary>
	/// Добаляет делегат в событие EnterOnShelterEvent, только если делегат не был добавлен ранее.
	/// </summary>
	/// <param name="del">Делегат.</param>
	public void AddingDelegate(EnterInShelter del)
	{
		// Delegates are compared by equality, so the same method on the same target is never
		// subscribed twice, while a different target's method still gets added.
		bool exist = false;
		if (EnterOnShelterEvent != null)
		{
			foreach (EnterInShelter curDel in EnterOnShelterEvent.GetInvocationList())
			{
				if (curDel == del)
					exist = true;
			}
		}
		if (exist == false)
			EnterOnShelterEvent += del;
	}

	/// <summary>
	/// Селектор предметов.
	/// </summary>
	[SerializeField]
	private SelecterController selector;

	/// <summary>
	/// Селектор предметов.
	/// </summary>
	public SelecterController Selector
	{
		get
		{
			return selector;
		}
	}

	/// <summary>
	/// Постройка обьекта.
	/// </summary>
	private BuildConstruct m_BuildConstruct = null;

	/// <summary>
	/// Постройка обьекта.
	/// </summary>
	public BuildConstruct buildConstruct
	{
		get
		{
			// Cached lazily: the first read fetches the BuildConstruct component and stores it,
			// and later reads reuse the stored reference.
			if(m_BuildConstruct == null)
			{
				return m_BuildConstruct = GetComponent<BuildConstruct>();
			}
			else
			{
				return m_BuildConstruct;
			}
		}
	}

	/// <summary>
	/// Awake.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		// Reading the property here fills the cache during Awake, so later reads skip
		// GetComponent.
		m_BuildConstruct = buildConstruct;
	}

	/// <summary>
	/// Start.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		// Subscribed after base.Start so the Cold and Hunger stats already exist; their handlers
		// put the player to sleep when either value reaches zero.
		Stat.GetStat("Cold").changedEvent += ColdValueChanged;
		Stat.GetStat("Hunger").changedEvent += HungerValueChanged;
	}

	/// <summary>
	/// Stopped in Died.
	/// </summary>
	[SerializeField] private ParticleSystem breatheParticle;

	/// <summary>
	/// Смерть игрока.
	/// </summary>
	public override void Died()
	{
		// The guard makes a second Died call do nothing.
		if(isDead)
			return;
		breatheParticle.Stop();
		tag = "DeadPlayer";
		Control.Attack(false);
		if (PlayerDeathEvent != null)
			PlayerDeathEvent();
		// DropItems hands back the first object of each non-empty slot with currentCount set to
		// the stack size, for example a slot of 6 stones gives one object with currentCount 6; it
		// must run before RemoveItemsAll below empties the slots.
		List<ItemObject> droppedItems = (Inventory as PlayerInventory).DropItems();
		NetworkIdentity networkID = GetComponent<NetworkIdentity>();
		// Position and rotation serializers are removed only on a networked player.
		if (networkID)
		{
			Destroy(GetComponent<PlayerPositionSerializer>());
			Destroy(GetComponent<PlayerRotationSerializer>());
		}
		AstarPath.active.astarData.gridGraph.Width = 1;
		AstarPath.active.astarData.gridGraph.Depth = 1;
		// The collected items are spawned over time by a coroutine rather than all at once in this
		// frame.
		if(droppedItems != null)
		{
			StartCoroutine(DropAllItems(droppedItems));
		}
		// The save named "Save1" is deleted whenever the save system singleton exists.
		if(Singleton<GameSaveSystem.SaveSystem>.GetInstance() != null)
		{
			GameSaveSystem.SaveManager.GetInstance().Deleting("Save1");
		}
		Inventory.RemoveItemsAll();
		base.Died();
	}

	/// <summary>
	/// Перевод игрока в состояние сна.
	/// </summary>
	public void Shuteye()
	{
		if(isDead)
			return;
		transform.tag = "ShuteyePlayer";
		RagdollEnabler ragdoll = GetComponent<RagdollEnabler>();
		// With a ragdoll the controller is switched off and the body keeps the last movement: the
		// velocity just before the switch, times 500, is applied as a force.
		if(ragdoll)
		{
			Control.SetEnable(false);
			Vector3 lastVectorVelocity = Control.CharController.velocity;
			ragdoll.ActivateRagdoll();
			GetComponent<Rigidbody>().AddForce(lastVectorVelocity * 500.0f);
			Debug.Log("enable ragdoll");
			Control.standed = false;
		}
		if (OnShuteye != null)
			OnShuteye();
		// Stored here and restored by WakeUp.
		anglesBeforeShuteye = transform.rotation;
		// The sleep screen, opened through the death GUI call, is shown only when no
		// NetworkManager is running.
		if(!isDead && !NetworkManager.singleton)
			GUICanvasSoul.Instance.GUICanvasPlayerLogic.Died();
	}


	/// <summary>
	/// Пробуждение игрока.
	/// </summary>
	public void WakeUp()
	{
		if(isDead)
			return;
		transform.tag = "Player";
		transform.rotation = anglesBeforeShuteye;
		RagdollEnabler ragdoll = GetComponent<RagdollEnabler>();
		if(ragdoll)
		{
			Control.SetEnable(true);
			ragdoll.DisableRagdoll();
			Debug.Log("enable disable");
		}
		// Lifts the player by half the CharacterController height so the body does not start
		// inside the ground after the ragdoll.
		transform.position = new Vector3(transform.position.x,transform.position.y + GetComponent<CharacterController>().bounds.extents.y, transform.position.z);
		// Replays the StandingUp state from its first frame.
		GetComponentInChildren<Animator>().Play("StandingUp", -1, 0f);
	}

	/// <summary>
	/// Использование объекта.
	/// </summary>
	/// <param name="usableObject">У объекта, на который указал инструмент, этот скрипт присутствует.</param>
	public void UseThisObject(GameObject usableObject)
	{
		if(usableObject.GetComponent<Usable>() != null)
		{
			usableObject.GetComponent<Usable>().Use(this);
		}
	}

	/// <summary>
	/// Использование предмета из активного слота.
	/// </summary>
	public void UseItemFromHotKey()
	{
		if (GUICanvasSoul.Instance.InDrag) return;
		string activeItemId = ((PlayerInventory)Inventory).ActiveItemId;
		// Narrows what the selector may pick to targets that suit the active item; with an empty
		// slot the previous tags stay.
		if (activeItemId != string.Empty)
			selector.SetSelectableTags(activeItemId);
		GameObject target = selector.SelectPointedTarget();
		// With nothing pointed at, the player's own object becomes the target, so eating, building
		// and equipping go through the "Player" case when the player carries that tag.
		ReturnedObjectFromSelector(target != null ? target : gameObject);
	}

	/// <summary>
	/// Использование предмета из активного слота.
	/// </summary>
	/// <param name="target">Цель.</param>
	public void ReturnedObjectFromSelector(GameObject target)
	{
		selector.ClearTarget();
		PlayerInventory curInventory = (PlayerInventory)Inventory;
		// Nothing happens, and observers are not notified, when the active slot is empty, no item
		// id is active, or the item's balance is not marked useful.
		if (curInventory.items[curInventory.ActiveSlot].Count == 0 || curInventory.ActiveItemId == string.Empty ||
			!Singleton<ItemSystem>.GetInstance().GetBalance(curInventory.ActiveItemId).useful)
		{
			return;
		}
		if (target != null)
		{
			switch(target.tag)
			{
			case "Player":
				ItemObject activeItem = curInventory.GetPeekItem(curInventory.ActiveSlot);
				if (activeItem.Type == ItemSystem.ItemType.Food)
				{
					foreach (Effect effect in activeItem.EffectList)
					{
						Stat.effectsController.AddEffectFromItem(gameObject, effect, activeItem.Id);
					}
					GetMainSound.PlaySound(MainSound.SoundType.Eat);
					Control.Eating();
					curInventory.PopItem(curInventory.ActiveSlot);
				}
				else if(activeItem.Type == ItemSystem.ItemType.Build)
				{
					// Build items carry their level in additionInfo; a stored "Inventory" entry,
					// if present, is passed on so the building gets its saved contents back.
					int buildLevel = activeItem.additionInfo["BuildLevel"].int32Value;
					if(activeItem.additionInfo.ContainsKey("Inventory"))
					{
						BSONObject inventory = (BSONObject)activeItem.additionInfo["Inventory"];
						buildConstruct.BuildObject(activeItem.Id.Replace("Item:", string.Empty),buildLevel, this,inventory,activeItem);
					}
					else
					{
						buildConstruct.BuildObject(activeItem.Id.Replace("Item:", string.Empty),buildLevel, this,null,activeItem);
					}
				}
				// IsEquipment returns -1 for items that are not equipment; equipping also needs
				// Control.CanAttack.
				if(Singleton<ItemSystem>.GetInstance().IsEquipment(activeItem.Id) != -1 && Control.CanAttack)
				{
					curInventory.PopItem(curInventory.ActiveSlot);
					// Whatever was equipped in the same slot type is taken off and, when present,
					// moved into the now free active slot, so equipping swaps the two items.
					ItemObject old = GetEquipment.PopItemObject(Singleton<ItemSystem>.GetInstance().GetBalance(activeItem.Id).type);
					GetEquipment.EquiptItem(activeItem);
					if(old != null)
					{
						curInventory.MoveItem(old,curInventory.ActiveSlot);
					}
					// Reassigning the same value runs the ActiveSlot setter, which reloads the
					// active item id from the slot content after the swap; the click sound plays
					// only when the value changes, so it is silent here.
					curInventory.ActiveSlot = curInventory.ActiveSlot;
				}
				Singleton<QuestSystem>.GetInstance().NotifyEvent(QuestDependency.DependencyType.Use, activeItem.Id);
				break;
			case "Bonfire":
				if(Singleton<ItemSystem>.GetInstance().GetBalance(curInventory.ActiveItemId).fireusable)
				{
					// A stick cannot be roasted until the Torch craft item is unlocked.
					if(curInventory.ActiveItemId == "Item:Stick" && !Stat.UnlockedCraftItems.ContainsKey("Item:Torch"))
						break;
					// The item is taken from the slot only when Roast reports success.
					if(target.GetComponent<BonfireLogic>().Roast(curInventory.ActiveItemId))
					{
						curInventory.PopItem(curInventory.ActiveSlot);
					}
				}
				break;
			case "QuestUsable":
				target.GetComponent<Usable>().Use(this, curInventory.ActiveItemId);
				break;
			}
		}
		NotifyObservers();
	}

	/// <summary>
	/// Бросить предмет в цель.
	/// </summary>
	/// <param name="target">Цель, в которую нужно выбросить предмет.</param>
	public void ShootItem(Vector3 target)
	{
		PlayerInventory curInventory = (PlayerInventory)Inventory;
		ItemObject selectedItem = curInventory.GetPeekItem(curInventory.ActiveSlot);
		// Only an item whose ParentId equals the equipped weapon's balance id can be thrown, such
		// as ammunition for that weapon.
		if (selectedItem == null || selectedItem.ParentId != GetEquipment.GetWeaponBalance().id)
		{
			return;
		}
		curInventory.PopItem(curInventory.ActiveSlot);
		magn = (target - transform.position).magnitude;
		UnityPoolObject pooledObject = Singleton<UnityPoolManager>.GetInstance().PopOrCreate<UnityPoolObject>(ThrowItemPrefab.GetComponent<UnityPoolObject>());
		ThrowItemController targetObject = pooledObject.GetComponent<ThrowItemController>();
		targetObject.transform.position = GetEquipment.Palm1.transform.position + Vector3.up / 2;
		targetObject.transform.rotation = transform.rotation;
		targetObject.transform.LookAt(target);
		// Tilts the throw upward by half the distance in degrees: a target 10 units away gives a 5
		// degree pitch.
		Vector3 newRotation = new Vector3(-(magn / 2), 0, 0);
		targetObject.transform.Rotate(newRotation);
		// Every throw adds a fresh AmmoFlight and MessageDeliverer to the pooled object; the
		// deliverer carries the ThrowMessage built for the selected item.
		AmmoFlight bullet = targetObject.gameObject.AddComponent<AmmoFlight>();
		bullet.SetTarget(target, this);
		targetObject.SetItem(selectedItem, targetObject.transform.forward * 3);
		MessageDeliverer deliverer = targetObject.gameObject.AddComponent<MessageDeliverer>();
		ThrowMessageSystem messageSystem = new ThrowMessageSystem(this);
		ThrowMessage message = (ThrowMessage)messageSystem.GetGeneratedMessage(null, selectedItem);
		deliverer.SetMessage(message, this);
	}

	/// <summary>
	/// Отображает модельку выкинутого предмета.
	/// </summary>
	/// <param name="withForce">Bool param</param>
	public virtual void DropItem(bool withForce)
	{
		ItemObject droppedItem = null;
		// Counts the objects to spawn: one for the popped item plus whatever more is removed
		// below.
		int counCreatingItem = 1;
		if (Inventory != null)
		{
			PlayerInventory newInv = (PlayerInventory)Inventory;
			droppedItem = newInv.PopItem(newInv.ActiveSlot);
			if(droppedItem != null)
			{
				if(droppedItem.Type == ItemSystem.ItemType.Resources)
					counCreatingItem += newInv.RemoveItem(newInv.ActiveItemId, 7, true);
			}
		}
		if (droppedItem != null)
		{
			// When a NetworkManager is running, the drop is sent as DropProperties through
			// CallDropEvent and the local pooled object only supplies the position and direction
			// before it is destroyed.
			if(NetworkManager.singleton)
			{
				UnityPoolObject pooledObject = Singleton<UnityPoolManager>.GetInstance().PopOrCreate<UnityPoolObject>(ThrowItemPrefab.GetComponent<UnityPoolObject>());
				ThrowItemController droppedObject = pooledObject.GetComponent<ThrowItemController>();
				droppedObject.transform.position = GetEquipment.Palm2.transform.position;
				droppedObject.transform.rotation = Quaternion.Euler(Vector3.right * 90f);
				MainLogic.DropProperties dropEvent;
				dropEvent.AdditionalInfo = string.Empty;
				dropEvent.ForceCoeff = 2000.0f;
				dropEvent.ForceVector = droppedObject.transform.forward;
				dropEvent.InstanceID = droppedObject.gameObject.GetInstanceID();
				dropEvent.InstantiatePosition = GetEquipment.Palm2.transform.position;
				dropEvent.ItemCount = counCreatingItem;
				dropEvent.ItemID = droppedItem.Id;
				dropEvent.LookAtVector = transform.forward;
				dropEvent.WithForce = withForce;
				CallDropEvent(dropEvent);
				Destroy(droppedObject.gameObject);
			}
			else
			{
				ThrowItemController droppedObject = Singleton<UnityPoolManager>.GetInstance().PopOrCreate<ThrowItemController>(ThrowItemPrefab);
				droppedObject.transform.position = GetEquipment.Palm2.transform.position;
				droppedObject.transform.rotation = Quaternion.Euler(Vector3.right * 90f);
				droppedObject.transform.LookAt(droppedObject.transform.position + transform.forward * 2);
				// Offline, a single pooled object carries the whole dropped amount through
				// currentCount.
				droppedItem.currentCount= counCreatingItem;
				droppedObject.SetItem(droppedItem, droppedObject.transform.forward);
				GetMainSound.PlaySound(MainSound.SoundType.Drop);
				// A message is generated only for a forceful drop.
				if(withForce)
					droppedObject.GenerateMessage(this, withForce);
				Singleton<QuestSystem>.GetInstance().NotifyEvent(QuestDependency.DependencyType.Drop, droppedItem.Id);
			}
		}
	}

	/// <summary>
	/// Получение повреждений.
	/// </summary>
	/// <param name="sender">Отправитель.</param>
	/// <param name="damage">Урон.</param>
	/// <param name="weaponType">Оружие.</param>
	public override void GetDamage(MainLogic sender, float damage, ItemSystem.WeaponType weaponType)
	{
		ItemObject item = GetEquipment.GetItemObject(ItemSystem.ItemType.Body);
		if(item != null)
		{
			// Body armor loses durability equal to its resist share of the hit: 20 damage with
			// DamageResist 25 costs 5 durability, and at zero or below the armor is unequipped;
			// base.GetDamage then receives the damage value unchanged.
			float armorDamage = damage * (item.DamageResist / 100);
			item.Durability -= armorDamage;
			if(item.Durability <= 0)
			{
				GetEquipment.PopItemObject(ItemSystem.ItemType.Body);
				Debug.Log("Armor crash");
			}
		}
		base.GetDamage(sender, damage, weaponType);
		// The battle ambient starts when health is at or below the critical fraction of its
		// maximum and the attacker is still alive.
		if(Stat.Health.Value <= Stat.Health.MaxValue * Stat.Health.criticalPercent && !sender.IsDead)
		{
			BackgroundSound.instance.PlayBattleAmbient(sender.gameObject.name);
		}
	}

	/// <summary>
	/// Обработчик события изменения холода.
	/// </summary>
	/// <param name="health">Стат холода.</param>
	/// <param name="value">Новое значение.</param>
	protected virtual void ColdValueChanged(Stat health, float value)
	{
		if (value <= 0)
		{
			Shuteye();
		}
	}

	/// <summary>
	/// Обработчик события изменения голода.
	/// </summary>
	/// <param name="health">Стат голода.</param>
	/// <param name="value">Новое значение.</param>
	protected virtual void HungerValueChanged(Stat health, float value)
	{
		if (value <= 0)
		{
			Shuteye();
		}
	}

	/// <summary>
	/// Инициализация данных игрока.
	/// </summary>
	protected override void InitData()
	{
		base.InitData();
		// Speed, Cold, Hunger, CritChance and CritModifier start from the scene data stored under
		// this actor's id.
		Stat.GetStat("Speed").Init(Singleton<SceneObjectSystem>.GetInstance().GetData[ActorID]["Stats"]["Speed"]);
		Stat.GetStat("Cold").Init(Singleton<SceneObjectSystem>.GetInstance().GetData[ActorID]["Stats"]["Cold"]);
		Stat.GetStat("Hunger").Init(Singleton<SceneObjectSystem>.GetInstance().GetData[ActorID]["Stats"]["Hunger"]);
		Stat.GetStat("CritChance").Init(Singleton<SceneObjectSystem>.GetInstance().GetData[ActorID]["Stats"]["CritChance"]);
		Stat.GetStat("CritModifier").Init(Singleton<SceneObjectSystem>.GetInstance().GetData[ActorID]["Stats"]["CritModifier"]);
		// Every effect listed under Player.BaseStartEffects in the profile is created and applied
		// at start.
		List<JSONObject> jsonEffectsList = Singleton<Profile>.GetInstance().Data.GetField("Player").GetField("BaseStartEffects").list;
		foreach (JSONObject effectName in jsonEffectsList)
		{
			Stat.effectsController.AddEffect(gameObject, Singleton<EffectsSystem>.GetInstance().CreateEffect(effectName.str) );
		}
		// When no selector was assigned, the first SelecterController found in the scene is used.
		if(!selector)
			selector = FindObjectOfType<SelecterController>();
	}

	/// <summary>
	/// Выставить новые данные.
	/// </summary>
	/// <param name="p_NewData">Новые данные.</param>
	public override void SetData(BSONObject p_NewData)
	{
		base.SetData(p_NewData);
		Stat.GetStat("Cold").InitBsonData(p_NewData["Stats"]["Cold"]);
		Stat.GetStat("Hunger").InitBsonData(p_NewData["Stats"]["Hunger"]);
		// AchievedSkills and BuildedBuilds are optional in loaded data, while Stats and Equipment
		// are read directly.
		if(p_NewData.ContainsKey("AchievedSkills"))
			Stat.SetBsonAchievedSkills((BSONObject)p_NewData["AchievedSkills"]);
		GetEquipment.SetBsonData((BSONObject)p_NewData["Equipment"]);
		if(p_NewData.ContainsKey("BuildedBuilds"))
			buildConstruct.SetData((BSONArray)p_NewData["BuildedBuilds"]);
	}

	/// <summary>
	/// Получить данные для сохраниния.
	/// </summary>
	/// <returns>Данные для сохраниния.</returns>
	public override BSONObject GetData()
	{
		// Writes under the same keys SetData reads, adding Cold and Hunger to the Stats object the
		// base class fills.
		BSONObject returnObject = base.GetData();
		returnObject["Stats"].Add("Cold", Stat.GetStat("Cold").GetBSONObject()); ;
		returnObject["Stats"].Add("Hunger", Stat.GetStat("Hunger").GetBSONObject());
		returnObject.Add("AchievedSkills", Stat.GetBsonAchievedSkills());
		returnObject.Add("Equipment", GetEquipment.GetBsonData());
		returnObject.Add("BuildedBuilds", buildConstruct.GetData());
		return returnObject;
	}

	/// <summary>
	/// Observers are kept in a plain list, so adding one twice makes it notified twice.
	/// </summary>
	public void AddObserver(IObserver observer)
	{
		m_Observers.Add(observer);
	}
	
	public void RemoveObserver(IObserver observer)
	{
		m_Observers.Remove(observer);
	}
	
	/// <summary>
	/// Called at the end of every item use that passes the early checks, whether or not anything
	/// changed.
	/// </summary>
	public void NotifyObservers()
	{
		foreach (IObserver observer in m_Observers)
		{
			observer.UpdateObserver();
		}
	}

	/// <summary>
	/// Делегат для проигрывания сна игрока.
	/// </summary>
	public delegate void ShuteyeHandler();

	/// <summary>
	/// Событие проигрывания сна игрока.
	/// </summary>
	public ShuteyeHandler OnShuteye;
	
	/// <summary>
	/// Магнитуда вектора.
	/// </summary>
	[SerializeField]
	private float magn = 1.0f;
	
	/// <summary>
	/// Holds the rotation taken in Shuteye for WakeUp to restore.
	/// </summary>
	private Quaternion anglesBeforeShuteye = new Quaternion();

	/// <summary>
	/// Массив наблюдателей.
	/// </summary>
	private List<IObserver> m_Observers = new List<IObserver>();

}
