using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Message hub of a world object: generates messages with its message systems and sends them to a
/// target's hub, and hands received messages to the receivers registered under the message's name.
/// Subclasses register systems and receivers in Awake after calling base.Awake.
/// </summary>
public class BaseCommunicationComponent : MonoBehaviour, ICommunicationReceiver
{
    private MainLogic logic;
    public Dictionary<string, BaseMessageSystem> MessageSystems;
    public Dictionary<string, List<ICommunicationReceiver>> CommunicationRecievers;

    public BaseCommunicationComponent()
    {
    }

    public MainLogic Logic
    {
        get
        {
            if (logic == null)
            {
                logic = GetComponent<MainLogic>();
                if (logic == null)
                {
                    if (transform.parent != null)
                    {
                        logic = transform.parent.GetComponentInChildren<MainLogic>();
                    }
                    else
                    {
                        logic = GetComponentInChildren<MainLogic>();
                    }
                }
            }
            return logic;
        }
    }

    protected virtual void Awake()
    {
        MessageSystems = new Dictionary<string, BaseMessageSystem>();
        CommunicationRecievers = new Dictionary<string, List<ICommunicationReceiver>>();
    }

    public void SendCommand(string messageName, MainLogic target)
    {
        Message message = MessageSendCommand(messageName, target);
        target.Communication.ReceiveCommand(message);
    }

    public Message MessageSendCommand(string messageName, MainLogic target)
    {
        return MessageSystems[messageName].GetGeneratedMessage(target);
    }

    /// <summary>
    /// A message nobody here listens to (e.g. a thrown item hitting a tree) is ignored.
    /// </summary>
    public void ReceiveCommand(Message message)
    {
        List<ICommunicationReceiver> receivers;
        if (CommunicationRecievers.TryGetValue(message.Name, out receivers))
        {
            foreach (ICommunicationReceiver receiver in receivers)
            {
                receiver.ReceiveCommand(message);
            }
        }
    }
}
