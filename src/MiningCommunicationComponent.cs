/*
 * Sets up the messages for a minable object: it sends "Resource" messages and handles incoming
 * "Attack" messages with a CommunicationResourceSender. The Shaker component, if there is one,
 * gets the same sender and is then initialized.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiningCommunicationComponent : BaseCommunicationComponent
{
    public MiningCommunicationComponent()
    {
    }

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
        // Stored under the "Resource" name.
        ResourceMessageSystem messageSystem = new ResourceMessageSystem(Logic);
        MessageSystems.Add(ResourceMessageSystem.MessageName, messageSystem);
        CommunicationResourceSender sender = new CommunicationResourceSender(this);
        // Attack messages that reach this object go to the resource sender.
        CommunicationRecievers.Add(AttackMessageSystem.MessageName, new List<ICommunicationReceiver>());
        CommunicationRecievers[AttackMessageSystem.MessageName].Add(sender);
        Shaker shaker = gameObject.GetComponent<Shaker>();
        if (shaker != null)
        {
            shaker.MyComResSender = sender;
            shaker.Init();
        }
    }
}
