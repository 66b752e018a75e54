using UnityEngine;

public class ResourceMessageSystem : BaseMessageSystem
{
    public const string MessageName = "Resource";

    public ResourceMessageSystem(MainLogic senderLogic) : base(MessageName, senderLogic)
    {
    }
    public static int sendValue = 10;
    public override Message GetGeneratedMessage(MainLogic target)
    {
        ResourceMessage resourceMassage = new ResourceMessage(GetResourceName(), GetResourceCount().ToString(), SenderLogic, target);
        return resourceMassage;
    }

    private string GetResourceName()
    {
        string resName = string.Empty;
        if (SenderLogic != null && SenderLogic.Stat !=null)
        {
            MiningStats res = (MiningStats)SenderLogic.Stat;
            resName = res.MiningResName;
        }
        return resName;
    }

    private int GetResourceCount()
    {
        int value = 0;
        if (SenderLogic != null &&  SenderLogic.Stat!=null && SenderLogic.Stat.Health.Value>0)
        {
            value = sendValue = Random.Range(3, 5);
        }
        return value;
    }
}
