using UnityEngine;

/// <summary>
/// Данные игрока.
/// </summary>
public class PlayerStats : ActorStats
{
	/// <summary>
	/// Название стата выносливости.
	/// </summary>
	public const string StaminaStatName = "Stamina";

	/// <summary>
	/// Название стата холода.
	/// </summary>
	public const string ColdStatName = "Cold";

	/// <summary>
	/// Название стата голода.
	/// </summary>
	public const string HungerStatName = "Hunger";
	
	/// <summary>
	/// Название стата шанса крита.
	/// </summary>
	public const string CritChanceStatName = "CritChance";
	
	/// <summary>
	/// Название стата коеффициента крита.
	/// </summary>
	public const string CritModifierStatName = "CritModifier";

	/// <summary>
	/// Стата выносливости.
	/// </summary>
	[SerializeField]
	private Stat stamina = new Stat(StaminaStatName);

	/// <summary>
	/// Стата холода.
	/// </summary>
	[SerializeField]
	private Stat cold = new Stat(ColdStatName);

	/// <summary>
	/// Стата голода.
	/// </summary>
	[SerializeField]
	private Stat hunger = new Stat(HungerStatName);
	
	/// <summary>
	/// Стата критического шанса.
	/// </summary>
	[SerializeField]
	private Stat critChance = new Stat(CritChanceStatName);
	
	/// <summary>
	/// Стата критического коеффициента.
	/// </summary>
	[SerializeField]
	private Stat critModifier = new Stat(CritModifierStatName);
	
	/// <summary>
	/// Инициализация.
	/// </summary>
	public PlayerStats()
	{
		Stats.Add(StaminaStatName, stamina);
		Stats.Add(ColdStatName, cold);
		Stats.Add(HungerStatName, hunger);
		Stats.Add(CritChanceStatName, critChance);
		Stats.Add(CritModifierStatName, critModifier);
	}

	/// <summary>
	/// Стата выносливости.
	/// </summary>
	public Stat Stamina
	{
		get
		{
			return stamina;
		}
	}

	/// <summary>
	/// Стата холода.
	/// </summary>
	public Stat Cold
	{
		get
		{
			return cold;
		}
	}

	/// <summary>
	/// Стата голода.
	/// </summary>
	public Stat Hunger
	{
		get
		{
			return hunger;
		}
	}

	/// <summary>
	/// Стата крит шанса.
	/// </summary>
	public Stat CritChance
	{
		get
		{
			return critChance;
		}
	}
	
	/// <summary>
	/// Стата крит эффективности.
	/// </summary>
	public Stat CritModifier
	{
		get
		{
			return critModifier;
		}
	}
	
	/// <summary>
	/// Выставляет максимальные значения здоровья, холода и голода.
	/// </summary>
	public void TGM()
	{
		Health.MaxValue = 999999;
		Health.Value = 999999;
		Cold.MaxValue = 999999;
		Cold.Value = 999999;
		Hunger.MaxValue = 999999;
		Hunger.Value = 999999;
	}

	/// <summary>
	/// Awake.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		// loading the serialized fields replaced the stats the constructor registered
		Stats[StaminaStatName] = stamina;
		Stats[ColdStatName] = cold;
		Stats[HungerStatName] = hunger;
		Stats[CritChanceStatName] = critChance;
		Stats[CritModifierStatName] = critModifier;
		Speed.Value = Speed.Value;
	}
}
