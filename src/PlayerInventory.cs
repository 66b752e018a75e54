using Bson;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Инвентарь игрока.
/// </summary>
public class PlayerInventory : MainInventory
{
	/// <summary>
	/// Делегат события перемещения предмета.
	/// </summary>
	/// <param name="p_SlotId">Номер слота.</param>
	public delegate void DeselectSlotHandler(int p_SlotId);

	/// <summary>
	/// Делегат события изменения состава выпадающим инвентарем.
	/// </summary>
	public delegate void InventoryChanged();

	/// <summary>
	/// Событие изменения ячеек выпадающего инвентаря.
	/// </summary>
	public event InventoryChanged inventoryChangedEvent;

	/// <summary>
	/// Событие изменения слота.
	/// </summary>
	public DeselectSlotHandler OnDeselectSlot;

	/// <summary>
	/// Размер инвентаря.
	/// </summary>
	[SerializeField]
	private int inventorySlotSize;

	/// <summary>
	/// Размер инвентаря.
	/// </summary>
	public int InventorySlotSize
	{
		get
		{
			return inventorySlotSize;
		}

		set
		{
			inventorySlotSize = value;
		}
	}

	/// <summary>
	/// Активный слот.
	/// </summary>
	[SerializeField]
	private int activeSlot;

	/// <summary>
	/// Активный слот выбранный игроком.
	/// </summary>
	public int ActiveSlot
	{
		get
		{
			return activeSlot;
		}
		set
		{
			if (activeSlot != value)
			{
				BackgroundSound.instance.PlaySound("MouseClick", 0f);
			}
			activeSlot = value;
			if (m_Items[activeSlot].Count > 0)
			{
				activeItemId = m_Items[activeSlot][0].Id;
			}
			else
			{
				activeItemId = string.Empty;
			}
		}
	}

	/// <summary>
	/// Id активного предмета.
	/// </summary>
	[SerializeField]
	private string activeItemId = string.Empty;

	/// <summary>
	/// Id активного предмета.
	/// </summary>
	public string ActiveItemId
	{
		get
		{
			return activeItemId;
		}
	}

	/// <summary>
	/// Флаг, который отвечает за активацию квеста выживания.
	/// </summary>
	private bool tutorialIsOver = false;

	/// <summary>
	/// Awake.
	/// </summary>
	private void Awake()
	{
		slotCount = InventorySlotSize;
	}

	/// <summary>
	/// Вызывается при смерти игрока. Инициируется так, чтобы вещи были доступны.
	/// </summary>
	/// <returns>Список оставшихся вещей.</returns>
	public List<ItemObject> DropItems()
	{
		List<ItemObject> droppedItems = new List<ItemObject>();
		for (int i = 0; i < m_Items.Count; ++i)
		{
			if (m_Items[i].Count >= 1)
			{
				m_Items[i][0].currentCount = m_Items[i].Count;
				droppedItems.Add(m_Items[i][0]);
			}
		}
		return droppedItems;
	}

	/// <summary>
	/// Обновляет активный itemId в соотвествии с одним из видимых слотов (0 - 3)
	/// </summary>
	private void RefreshActiveItemId()
	{
		if (m_Items[activeSlot].Count == 0)
		{
			activeItemId = string.Empty;
		}
		else
		{
			activeItemId = m_Items[activeSlot][0].Id;
		}
	}

	/// <summary>
	/// Осключения предмета без связи с инвентарем.
	/// </summary>
	/// <param name="itemID">Id exluded item.</param>
	/// <returns>Excluded Itemobject.</returns>
	public ItemObject PopItem(string itemID)
	{
		ItemObject result = null;
		for (int i = 0; i < m_Items.Count; ++i)
		{
			if (m_Items[i].Count > 0 && m_Items[i][0].Id == itemID)
			{
				result = PopItem(i);
				break;
			}
		}
		RefreshActiveItemId();
		return result;
	}

	/// <summary>
	/// Проверет возможность сложить определенный предмет в инвентарь.
	/// </summary>
	/// <param name="itemID">Id item to mark.</param>
	/// <returns>Возвращает результат проверки.</returns>
	public bool CanPaste(string itemID)
	{
		ItemSystem.ItemBalance balance = Singleton<ItemSystem>.GetInstance().GetBalance (itemID);
		for (int i = 0; i < m_Items.Count; ++i)
		{
			if (m_Items[i].Count == 0 ||
			   (m_Items[i].Count > 0 && balance.id == m_Items[i][0].Id && balance.stackCount > m_Items[i].Count))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Добавдяет предмет в пустой слот.
	/// </summary>
	/// <param name="p_ItemNew">Новый обект.</param>
	/// <returns>Слот куда предмет был добавлен.</returns>
	protected override int AddItemToEmptySlot(ItemObject p_ItemNew)
	{
		int result = base.AddItemToEmptySlot(p_ItemNew);
		RefreshActiveItemId();
		return result;
	}

	/// <summary>
	/// Удаляет предмет из инвентаря.
	/// </summary>
	/// <param name="p_ItemID">Id предмета.</param>
	/// <param name="p_Count">Кол-во предмета.</param>
	/// <returns>Количество удаленных предметов.</returns>
	public override int RemoveItem(string p_ItemID, int p_Count, bool removeInCurrentSlot = false)
	{
		int result = base.RemoveItem(p_ItemID, p_Count, removeInCurrentSlot);
		InventoryChange();
		RefreshActiveItemId();
		return result;
	}

	/// <summary>
	/// Удаляет все предметы из инвнетаря.
	/// </summary>
	public override void RemoveItemsAll()
	{
		base.RemoveItemsAll();
		InventoryChange();
		RefreshActiveItemId();
	}

	/// <summary>
	/// Добавляет предмет в инвентарь.
	/// </summary>
	/// <param name="p_ItemId">Id предмета.</param>
	/// <param name="p_Count">Количество предмета.</param>
	/// <returns>Количество добавленных предметов.</returns>
	public override int AddItem(string p_ItemId, int p_Count)
	{
		int result = base.AddItem(p_ItemId, p_Count);
		InventoryChange();
		if(!tutorialIsOver)
			TutorialResourcesCheck();
		RefreshActiveItemId();
		return result;
	}

	/// <summary>
	/// Добавляет предмет в инвентарь.
	/// </summary>
	/// <param name="p_NewItemObject">Новый предмет.</param>
	/// <param name="p_Count">Количество добавленнных предметов.</param>
	/// <returns>Количество добавленных предметов.</returns>
	public override int AddItem(ItemObject p_NewItemObject, int p_Count = 1)
	{
		int result = base.AddItem(p_NewItemObject, p_Count);
		InventoryChange();
		if(!tutorialIsOver)
			TutorialResourcesCheck();
		RefreshActiveItemId();
		return result;
	}

	/// <summary>
	/// Составляет предмет из инвентаря.
	/// </summary>
	/// <param name="p_SlotID">Номер слота.</param>
	/// <returns>Предмет.</returns>
	public override ItemObject PopItem(int p_SlotID)
	{
		ItemObject result = base.PopItem(p_SlotID);
		RefreshActiveItemId();
		return result;
	}

	/// <summary>
	/// Проверяет, подготовился ли игрок к выживанию.
	/// </summary>
	public void TutorialResourcesCheck()
	{
		if (GetItemCount("Item:Wood") >= 15 && GetItemCount("Item:Stone") >= 5)
		{
			Singleton<QuestSystem>.GetInstance().NotifyEvent(QuestDependency.DependencyType.Collect, "tutorialResources");
			if(Singleton<TutorialSystem>.IsInstance() && Singleton<TutorialSystem>.GetInstance().currentStep == 3)
				Singleton<TutorialSystem>.GetInstance().NextStep(true);
			tutorialIsOver = true;
		}
	}

	/// <summary>
	/// Срабатывает при смене инвнетаря.
	/// </summary>
	private void InventoryChange()
	{
		if (inventoryChangedEvent != null)
		{
			inventoryChangedEvent();
		}
	}
}
