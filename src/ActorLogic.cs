/*
 * Drives an actor's behaviour on top of the shared logic base: it finds and caches the actor's
 * equipment and control components, forwards AttackSpeed changes to the controller, and handles
 * death, damage, item dropping and the return to life in OnPush. Attack requests go out through
 * Communication as "Attack" commands. The AttackSpeed and Speed stats are loaded from the scene
 * object data for ActorID on init and in OnPush. They are also read from and written to the
 * "Stats" section of BSON data alongside the base class's fields.
 */
using UnityEngine;
using System.Collections;
using static ItemSystem;
using System.Collections.Generic;
using Bson;

public class ActorLogic : MainLogic, IDamagable {
	private MainEquipment equipment;
    /// <summary>
    /// Looks for the component on this object first, then anywhere under the parent (siblings and
    /// their children included), or else in this object's own children. When nothing is found it
    /// logs an error and returns null, and because the field stays null the search runs again on
    /// the next access.
    /// </summary>
    public MainEquipment GetEquipment{
        get{
            if (equipment == null) {
                equipment = GetComponent<MainEquipment>();
                if(equipment == null){
                    if(transform.parent != null)
                        equipment = transform.parent.GetComponentInChildren<MainEquipment>();
                    else
                        equipment = GetComponentInChildren<MainEquipment>();

                    if (equipment == null) {
                        Debug.LogError(gameObject.name + " don't have MainEquipment");
                    }
                }
            }
            return equipment;
        }
    }
	private ControlController control;
    /// <summary>
    /// Uses the same lookup order and null behaviour as GetEquipment, applied to the controller.
    /// </summary>
    public ControlController Control{
        get{
            if (control == null) {
                control = GetComponent<ControlController>();
                if(control == null){
                    if(transform.parent != null)
                        control = transform.parent.GetComponentInChildren<ControlController>();
                    else
                        control = GetComponentInChildren<ControlController>();

                    if (control == null) {
                        Debug.LogError(gameObject.name + " don't have ControlController");
                    }
                }
            }
            return control;
        }
    }


	/// <summary>
	/// Fills both caches early, so Start and later callers reuse the found components instead of
	/// searching again.
	/// </summary>
	protected override void Awake () {
        base.Awake();
        equipment = GetEquipment;
        control = Control;
	}

    protected override void Start()
    {
        base.Start();
        // Every change to AttackSpeed is passed to the controller from now on. This needs Control
        // to resolve, and it needs the stat to already exist after base.Start.
        this.Stat.GetStat("AttackSpeed").changedEvent += new Stat.LifeStatChangeDelegate(Control.AttackChanged);
    }

	/// <summary>
	/// The isDead check stops a second call from repeating the shutdown, ragdoll and death sound.
	/// base.Died runs last, after control is turned off.
	/// </summary>
	public override void Died() {
        if(isDead)
            return;
        Debug.Log(this.gameObject.name + " died");
        Control.SetEnable(false);
		control.enabled = false;
		if (GetComponent<RagdollEnabler> () != null) {
			GetComponent<RagdollEnabler> ().ActivateRagdoll ();
		}
		GetMainSound.PlaySound (MainSound.SoundType.Death, true);

        base.Died();
	}

    /// <summary>
    /// Undoes what Died did: it turns the ragdoll off if one exists and turns control back on both
    /// ways.
    /// </summary>
    public override void OnPush(){
        base.OnPush();
		RagdollEnabler rd = GetComponent<RagdollEnabler> ();
		if (rd != null) {
			rd.DisableRagdoll ();
		}
		Control.enabled = true;
		Control.SetEnable (true);
		// Reloading from the data drops any changes AttackSpeed or Speed picked up before.
		ResetStats ();
    }
    /// <summary>
    /// Does nothing when there is no Communication.
    /// </summary>
    public virtual void Attack(MainLogic target) {
		if (Communication != null) {
            Communication.SendCommand("Attack", target);
		}
	}
    /// <summary>
    /// Returns null without a Communication, so callers must check the result.
    /// </summary>
    public virtual Message MessageAttack(MainLogic target) {
		if (Communication != null) {
			return Communication.MessageSendCommand("Attack", target);
		}
        return null;
	}

    public virtual void GetDamage(MainLogic sender, float damage)
    {
        
    }
    /// <summary>
    /// Takes the full damage off Health, with no reduction here. A hit sound keyed by the weapon
    /// type's enum name plays unless the type is NONE.
    /// </summary>
    public virtual void GetDamage(MainLogic sender, float damage, WeaponType weaponType) {
        Stat healthStat = Stat.GetStat("Health");

		healthStat.Value -= damage;

		if (weaponType != WeaponType.NONE) {
			GetMainSound.PlaySound (weaponType.ToString ());
		}

	}

	/// <summary>
	/// The actor's own stats are loaded before base.InitData runs.
	/// </summary>
	protected override void InitData () {
		Stat.GetStat("AttackSpeed").Init(SceneObjectSystem.GetInstance().GetData[ActorID]["Stats"]["AttackSpeed"]);
		Stat.GetStat ("Speed").Init (SceneObjectSystem.GetInstance ().GetData [ActorID] ["Stats"] ["Speed"]);
        base.InitData();
	}

	/// <summary>
	/// Does the same loading as InitData but without the base call, so only these two stats are
	/// reset.
	/// </summary>
	void ResetStats () {
		Stat.GetStat("AttackSpeed").Init(SceneObjectSystem.GetInstance().GetData[ActorID]["Stats"]["AttackSpeed"]);
		Stat.GetStat ("Speed").Init (SceneObjectSystem.GetInstance ().GetData [ActorID] ["Stats"] ["Speed"]);
	}

    /// <summary>
    /// Empties the caller's list from the front, dropping one item every 0.2 s. Each drop gets a
    /// random horizontal push of 0 to 0.25 on x and z, an upward push of 1, and a force of 1500.
    /// With 3 items, about 0.6 s pass before the final step adds DestroyNetworkBehaviour, and that
    /// step happens only while a NetworkManager exists.
    /// </summary>
    protected IEnumerator DropAllItems(List<ItemObject> items)
    {
        if(items.Count > 0) {
            while (items.Count != 0) {
                Vector3 forceVector = new Vector3(UnityEngine.Random.Range(0f, 0.25f), Vector3.up.y, UnityEngine.Random.Range(0f, 0.25f));
                DropItem(items[0], forceVector, 1500f);
                items.RemoveAt(0);
                yield return new WaitForSeconds(0.2f);
            }
        }

        if (UnityEngine.Networking.NetworkManager.singleton != null) {
            DestroyNetworkBehaviour dnb = this.gameObject.AddComponent<DestroyNetworkBehaviour>();
            dnb.DestroyBehaviours();
        }

        
    }

	/// <summary>
	/// Expects p_NewData to have a "Stats" entry with both keys. These are read before the base
	/// class reads its own fields.
	/// </summary>
	public override void SetData(BSONObject p_NewData){
		Stat.GetStat("AttackSpeed").InitBsonData(p_NewData["Stats"]["AttackSpeed"]);
		Stat.GetStat ("Speed").InitBsonData (p_NewData ["Stats"] ["Speed"]);
		base.SetData(p_NewData);
	}
	/// <summary>
	/// base.GetData must already have produced a "Stats" object, because the two entries are added
	/// into it.
	/// </summary>
	public override BSONObject GetData(){
		BSONObject result = base.GetData ();

		result ["Stats"].Add ("AttackSpeed", Stat.GetStat("AttackSpeed").GetBSONObject());
		result ["Stats"].Add ("Speed", Stat.GetStat("Speed").GetBSONObject());

		return result;
	}
}
