/*
 * Game logic for a creature: tile tracking, death and loot, damage display and reset when the
 * object is pushed back. The control controller writes currentTilePos every frame, and a tile
 * change moves the pooled object between world tiles and pushes the creature when the new tile is
 * missing or being pushed. Died drops loot, stops the AI, changes the layer, removes the creature
 * from its tile seed and reports a kill quest event before base death. SetData puts the creature
 * on the Enemy layer and sets its starting tile indices.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Bson;
using WorldGeneration;
using MindClasses;

public class CreatureLogic : ActorLogic
{
    private ProgressBarTransparent m_ProgressBar;
    private CreatureEnabler m_CreatureEnabler;
    private AIBase m_AiBase;

    private Vector2i m_PrevTilePos = Vector2i.zero;

    public Vector2i prevTilePos
    {
        get
        {
            return m_PrevTilePos;
        }
        set
        {
            m_PrevTilePos = value;
        }
    }
    private Vector2i m_CurrentTilePos = Vector2i.zero;

    public Vector2i currentTilePos
    {
        get
        {
            return m_CurrentTilePos;
        }
        set
        {
            m_CurrentTilePos = value;
            // The tile move only happens when the indices changed; the previous position is then
            // updated either way.
            if (m_PrevTilePos != m_CurrentTilePos)
            {
                int prevX = m_PrevTilePos.x;
                int prevY = m_PrevTilePos.y;

                int currentX = m_CurrentTilePos.x;
                int currentY = m_CurrentTilePos.y;

                // The pooled object is found by the GameObject name, so the name must match the
                // one used when it was registered on the old tile.
                UnityPoolObject unityPoolObject = Singleton<AdapterWorldManager>.GetInstance().gameWorld[prevX, prevY].PopTileObject(gameObject.name);
                Singleton<AdapterWorldManager>.GetInstance().gameWorld[currentX, currentY].MovingTileObject(unityPoolObject);

                WorldTile currentTile = Singleton<AdapterWorldManager>.GetInstance().gameWorld[currentX, currentY].worldTile;
                // Leaving for a tile with no WorldTile or one that is being pushed sends the
                // creature back through Push.
                if (!currentTile || currentTile.pushing)
                {
                    Push();
                }
            }
            m_PrevTilePos = m_CurrentTilePos;
        }
    }

    public AIBase aiBase
    {
        get
        {
            if (m_AiBase == null)
            {
                return m_AiBase = GetComponent<AIBase>();
            }

            return m_AiBase;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        m_AiBase = aiBase;
    }

    protected override void Start()
    {
        base.Start();
    }

    public string CreatureID
    {
        get
        {
            // Combines the object name and its start tile, so creatures with the same name on
            // different start tiles get different IDs.
            return gameObject.name + "!" + startTilePos.ToString();
        }
    }

    public override void OnPush()
    {
        base.OnPush();

        if (CreatureManager.GetManager() != null)
        {
            // The manager is told the creature was disabled only if its AI was running, and then
            // the creature is removed from it.
            if (aiBase.IsEnabled)
                CreatureManager.GetManager().CreatureDisabled(CreatureID);
            CreatureManager.GetManager().RemoveCreature(CreatureID);
        }

        Control.SetCansValue(true);
        // The AI component is left enabled but marked as not running, ready for the object's next
        // use.
        aiBase.enabled = true;
        aiBase.IsEnabled = false;
    }

    public override void Died()
    {
        List<ItemObject> items = null;
        // Only inventories that are a CreatureInventory or a subclass of it drop loot.
        if (Inventory.GetType() == typeof(CreatureInventory) || Inventory.GetType().IsSubclassOf(typeof(CreatureInventory)))
        {
            items = ((CreatureInventory)Inventory).Drop();
            // Items are spawned only while the AI is still marked running, which is checked before
            // it is turned off below.
            if (items != null && aiBase.IsEnabled)
            {
                StartCoroutine(DropAllItems(items));
            }
        }

        aiBase.OnDie();
        aiBase.IsEnabled = false;
        aiBase.enabled = false;

        // The layer changes before base.Died so the body stops being touched as an enemy.
        ChangeLayer("Untouchable");
        tileSeed.RemoveDataObject(gameObject.name);

        QuestSystem.GetInstance().NotifyEvent(QuestDependency.DependencyType.Kill, ActorID);
        base.Died();
    }

    public override void GetDamage(MainLogic sender, float damage, ItemSystem.WeaponType weaponType)
    {
        // Must run before base.GetDamage, because ChangeHealth subtracts the damage from the
        // current health itself.
        ShowProgressBarHealth(damage);
        base.GetDamage(sender, damage, weaponType);
        bool canShowMind = MindSystem.GetInstance().CanShow("Onepunchman");
        if (canShowMind)
        {
            // The mind message is shown only when the player hits without a weapon in the weapon
            // slot.
            if (sender.name == "PlayerPrefab" && ((PlayerLogic)sender).GetEquipment.equipments[ItemSystem.ItemType.Weapon] == null)
            {
                MindSystem.GetInstance().ShowMind("Onepunchman", true, 100, 4f);
            }
        }
    }

    void ShowProgressBarHealth(float damage)
    {
        if (IsDead)
            return;
        StartCoroutine(ChangeHealth(damage));
    }

    IEnumerator ChangeHealth(float damage)
    {
        Stat health = Stat.GetStat("Health");
        // For example health 80 of 100 with 30 damage animates the bar from 0.8 to 0.5, and damage
        // of 90 or more ends at 0.
        float persent = health.Value / health.MaxValue;

        if (m_ProgressBar == null)
        {
            // The bar is made on first use and then reused. It follows this transform one unit
            // above it.
            m_ProgressBar = (new GameObject("Progress")).AddComponent<ProgressBarTransparent>();
            m_ProgressBar.followTransform = transform;
            m_ProgressBar.offsetPosition = new Vector3(0, 1, 0);
        }

        float progress = health.Value - damage;
        m_ProgressBar.SetFromAndProgress(persent, progress > 0 ? (progress / health.MaxValue) : 0);
        yield return null;
    }

    /// <summary>
    /// Sets the bar straight to the current health ratio, with no animation from an old value.
    /// </summary>
    void ShowProgressBarHealth()
    {
        Stat health = Stat.GetStat("Health");
        float persent = health.Value / health.MaxValue;
        Debug.Log("persent : " + persent);
        if (m_ProgressBar == null)
        {
            m_ProgressBar = (new GameObject("Progress")).AddComponent<ProgressBarTransparent>();
            m_ProgressBar.followTransform = transform;
            m_ProgressBar.offsetPosition = new Vector3(0, 1, 0);
        }
        m_ProgressBar.value = persent;
    }

    public override void SetData(BSONObject p_NewData)
    {
        base.SetData(p_NewData);

        ChangeLayer("Enemy");

        ((CreatureControlController)Control).InitTilePositions();
    }

    private void ChangeLayer(string p_LayerName)
    {
        gameObject.layer = LayerMask.NameToLayer(p_LayerName);
        // Enumerating a Transform gives only its direct children, so deeper descendants keep their
        // old layer.
        foreach (Transform transform in myTransform)
        {
            transform.gameObject.layer = LayerMask.NameToLayer(p_LayerName);
        }
    }
}
