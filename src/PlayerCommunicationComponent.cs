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
        CommunicationResourceReciever poolReciever = new CommunicationResourceReciever(this);
        CommunicationRecievers[ResourceMessageSystem.MessageName].Add(poolReciever);
    }
}
