/// <summary>
/// A hit by a thrown item, dispatched as "Throw"; the target is unknown (null) until the item lands.
/// </summary>
public class ThrowMessage : AttackMessage
{
    public ThrowMessage(string value, MainLogic sender, MainLogic target) : base(ThrowMessageSystem.MessageName, value, sender, target)
    {
    }
}
