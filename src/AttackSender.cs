/*
 * Turns trigger hits from an actor's attack collider into attacks. A target must have one of the
 * listed tags, must have a MainLogic above it, and must not be the attacker itself. Each target is
 * hit at most once per activation. The hit's health is then sent over the network, and a punch
 * effect plays at the collider. SetLogic must run before SetColliderActive or any trigger, because
 * both fields start out null.
 */
using UnityEngine;
using System.Collections.Generic;
using WorldGeneration;

public class AttackSender : MonoBehaviour {

    public List<string> attackableTags = new List<string>();
	ActorLogic actorLogic;

	Collider hitCollider;

	List<MainLogic> hitedLogic = new List<MainLogic>();

	public void SetLogic(ActorLogic actorLogic) {
		this.actorLogic = actorLogic;
		hitCollider = GetComponent<Collider> ();
	}
	public void SetColliderActive(bool value) {
		hitCollider.enabled = value;
		// Clearing the hit list lets the same targets be struck again on the next activation.
		hitedLogic.Clear ();
	}

	void OnTriggerEnter (Collider other) {
        if (!attackableTags.Contains(other.tag))
            return;
		MainLogic otherLogic = other.GetComponentInParent<MainLogic>();
		
		if (otherLogic == null || hitedLogic.Contains(otherLogic) || otherLogic == actorLogic) {
			return;
		}
		hitedLogic.Add (otherLogic);
		actorLogic.Attack (otherLogic);

        // Health on player targets is synced through the attacker's StatSynchronization. For any
        // other object, the stat goes through the local player's transport, together with the
        // object's name and tile position.
        if(otherLogic is PlayerLogic){
            StatSynchronization statSync = actorLogic.GetComponent<StatSynchronization>();
            if(statSync) {
                Stat health = otherLogic.Stat.GetStat("Health");
                statSync.ForcedStatChanged(health, otherLogic);
            }
        }
        else {
            MultiplayerWindow mWindow = MultiplayerWindow.instance;
            if(mWindow) {
                mWindow.playersTransport[mWindow.LocalGamePlayer.netId].CallCmd_ChangeObjectStat(otherLogic.name, "Health", otherLogic.Stat.GetStat("Health").Value, otherLogic.tileSeed.Pos);
            }
        }

		PunchEffect punch = Singleton<UnityPoolManager>.GetInstance().PopOrCreate<UnityPoolObject> (Singleton<WorldEnvironmentSystem>.GetInstance ().GetPrefabObject ("Punch")) as PunchEffect;
		punch.myTransform.position = transform.position;
		punch.myTransform.rotation = Quaternion.identity;

		punch.PlayPunch (PunchEffect.PunchType.Default);

        // Without a weapon, or with a weapon whose balance is not a zone attack, the collider
        // turns off after the first target. Zone weapons keep hitting until deactivated.
        if (actorLogic.GetEquipment.GetItemObject(ItemSystem.ItemType.Weapon) == null || Singleton<WeaponSystem>.GetInstance().GetBalance(actorLogic.GetEquipment.GetItemObject(ItemSystem.ItemType.Weapon).Id).zoneAttack == false) {
            hitCollider.enabled = false;
		}
	}
    public void OnCollisionEnter(Collision collision) {
        Debug.Log(collision.relativeVelocity);
    }

}
