/// <summary>
/// A hit: Value is the damage as text; carries the weapon type and whether the hit is critical.
/// </summary>
public class AttackMessage : Message
{
    private ItemSystem.WeaponType weaponType;
    private bool isCrit;

    public AttackMessage(string value, MainLogic sender, MainLogic target) : this(AttackMessageSystem.MessageName, value, sender, target)
    {
    }

    protected AttackMessage(string name, string value, MainLogic sender, MainLogic target) : base(name, value, sender, target)
    {
    }

    public ItemSystem.WeaponType WeaponType
    {
        get { return weaponType; }
        set { weaponType = value; }
    }
    public bool IsCrit
    {
        get { return isCrit; }
        set { isCrit = value; }
    }
}
