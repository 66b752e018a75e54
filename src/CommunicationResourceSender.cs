using System.Globalization;

/// <summary>
/// Takes "Attack" hits on a mining node: the node loses Health and the hitter gets a "Resource"
/// message (nothing once the node is down); raises OnShakeEvent for the node's Shaker.
/// </summary>
public class CommunicationResourceSender : ICommunicationReceiver
{
    public delegate void ShakeDelegate();
    public event ShakeDelegate OnShakeEvent;

    private BaseCommunicationComponent owner;

    public CommunicationResourceSender(BaseCommunicationComponent owner)
    {
        this.owner = owner;
    }

    public void ReceiveCommand(Message message)
    {
        MainLogic node = owner.Logic;
        MainLogic attacker = message.Sender;
        float damage = float.Parse(message.Value, CultureInfo.InvariantCulture);
        ((IDamagable)node).GetDamage(attacker, damage);
        // Generated before the hit lands, so the blow that fells the node still yields resources.
        Message resource = owner.MessageSystems[ResourceMessageSystem.MessageName].GetGeneratedMessage(attacker);
        node.Stat.Health.Value -= damage;
        attacker.Communication.ReceiveCommand(resource);
        if (OnShakeEvent != null)
        {
            OnShakeEvent();
        }
    }
}
