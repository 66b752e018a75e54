using System.Globalization;

/// <summary>
/// Resources mined from a node for the hitter: ResourceName (e.g. "Wood") and Count (also Value, as text).
/// </summary>
public class ResourceMessage : Message
{
    private string resourceName;

    public ResourceMessage(string resourceName, string count, MainLogic sender, MainLogic target) : base(ResourceMessageSystem.MessageName, count, sender, target)
    {
        this.resourceName = resourceName;
    }

    public string ResourceName
    {
        get { return resourceName; }
    }
    public int Count
    {
        get { return int.Parse(Value, CultureInfo.InvariantCulture); }
    }
}
