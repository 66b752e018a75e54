/*
 * Base class for message builders: it stores a message name and the sending logic. Subclasses
 * override GetGeneratedMessage to build a Message for a target.
 */
using UnityEngine;

public class BaseMessageSystem
{
    private string name;
    private MainLogic senderLogic;
    public BaseMessageSystem(string name,MainLogic senderLogic)
    {
        this.senderLogic = senderLogic;
        this.name = name;
    }

    public string Name
    {
        get
        {
            return name;
        }
    }
    public MainLogic SenderLogic
    {
        get
        {
            return senderLogic;
        }
    }

    /// <summary>
    /// The default returns null. Subclasses replace it to fill a message from the sender's state.
    /// </summary>
    public virtual Message GetGeneratedMessage(MainLogic target)
    {
        return null;
    }
}
