/// <summary>
/// Takes the resources that a mined node sends to its hitter and puts them in the hitter's inventory as items ("Item:Wood").
/// </summary>
public class CommunicationResourceReciever : ICommunicationReceiver
{
    private BaseCommunicationComponent owner;

    public CommunicationResourceReciever(BaseCommunicationComponent owner)
    {
        this.owner = owner;
    }

    public void ReceiveCommand(Message message)
    {
        ResourceMessage resources = (ResourceMessage)message;
        if (resources.Count > 0)
            owner.Logic.Inventory.AddItem("Item:" + resources.ResourceName, resources.Count);
    }
}
