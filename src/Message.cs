using System.Collections.Generic;

/// <summary>
/// A command passed between communication components. Name is the name of the message system that
/// generated it ("Attack", "Throw", "Resource") and picks the receivers; Value is its payload as text.
/// </summary>
public class Message
{
    private string name;
    private string value;
    private MainLogic sender;
    private MainLogic target;
    private List<Effect> containedEffects;

    public Message(string name, string value, MainLogic sender, MainLogic target)
    {
        this.name = name;
        this.value = value;
        this.sender = sender;
        this.target = target;
    }

    public string Name
    {
        get { return name; }
    }
    public string Value
    {
        get { return value; }
    }
    public MainLogic Sender
    {
        get { return sender; }
    }
    public MainLogic Target
    {
        get { return target; }
    }
    public List<Effect> ContainedEffects
    {
        get { return containedEffects; }
        set { containedEffects = value; }
    }

    public void AddEffect(Effect effect)
    {
        if (containedEffects == null)
        {
            containedEffects = new List<Effect>();
        }
        containedEffects.Add(effect);
    }
}
