using System.Collections.Generic;

/// <summary>
/// Communication of players and creatures: sends "Attack" messages and takes "Attack" and "Throw"
/// hits through a CommunicationAttackReceiver.
/// </summary>
public class ActorCommunicationComponent : BaseCommunicationComponent
{
    public ActorCommunicationComponent()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        MessageSystems.Add(AttackMessageSystem.MessageName, new AttackMessageSystem(Logic));
        CommunicationAttackReceiver receiver = new CommunicationAttackReceiver(this);
        CommunicationRecievers.Add(AttackMessageSystem.MessageName, new List<ICommunicationReceiver>());
        CommunicationRecievers[AttackMessageSystem.MessageName].Add(receiver);
        CommunicationRecievers.Add(ThrowMessageSystem.MessageName, new List<ICommunicationReceiver>());
        CommunicationRecievers[ThrowMessageSystem.MessageName].Add(receiver);
    }
}
