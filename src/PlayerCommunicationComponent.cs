/*
 * Adds a resource receiver for the player under the "Resource" message name, after the base actor
 * setup.
 */
using System.Collections.Generic;

public class PlayerCommunicationComponent : ActorCommunicationComponent
{
    public PlayerCommunicationComponent()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        CommunicationRecievers.Add(ResourceMessageSystem.MessageName, new List<ICommunicationReceiver>());
        CommunicationResourceReciever resourceReciever = new CommunicationResourceReciever(this);
        CommunicationRecievers[ResourceMessageSystem.MessageName].Add(resourceReciever);
    }
}
