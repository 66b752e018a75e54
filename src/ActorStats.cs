/*
 * Groups an actor's speed, attack speed, attack force and defense stats and registers each in the
 * inherited Stats dictionary by a fixed name, so lookups by name such as GetStat("Speed") find
 * them.
 */
using UnityEngine;

public class ActorStats : MainStats {

    /// <summary>
    /// These names must match the strings passed to the Stat constructors below and the names
    /// callers use with GetStat.
    /// </summary>
    public const string SpeedStatName = "Speed";
	public const string AttackSpeedStatName = "AttackSpeed";
	public const string AttackForceStatName = "AttackForce";
	public const string DefenseStatName = "Defense";

	[SerializeField] private Stat speed = new Stat("Speed");

	[SerializeField] private Stat attackSpeed = new Stat("AttackSpeed");
	[SerializeField] private Stat attackForce = new Stat("AttackForce");

	[SerializeField] private Stat defense = new Stat ("Defense");


    /// <summary>
    /// Add throws if the base class has already put any of these names into Stats.
    /// </summary>
    public ActorStats() {
		Stats.Add (SpeedStatName, speed);
		Stats.Add (AttackSpeedStatName, attackSpeed);
		Stats.Add(AttackForceStatName, attackForce);
		Stats.Add (DefenseStatName, defense);
	}

	public Stat Speed{
		get{ return speed;}
	}

	public Stat AttackSpeed{
		get{ return attackSpeed;}
	}
	public Stat AttackForce{
		get{ return attackForce;}
	}
	public Stat Defense{
		get{ return defense;}
	}

	protected override void Awake () {
		base.Awake ();
		// loading the serialized fields replaced the stats the constructor registered
		Stats [SpeedStatName] = speed;
		Stats [AttackSpeedStatName] = attackSpeed;
		Stats [AttackForceStatName] = attackForce;
		Stats [DefenseStatName] = defense;
	}

}
