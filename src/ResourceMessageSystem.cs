/*
 * Builds the "Resource" message a mining object sends to a target, with the resource name from the
 * sender's MiningStats and a random amount.
 */
using UnityEngine;

public class ResourceMessageSystem : BaseMessageSystem
{
    public const string MessageName = "Resource";

    public ResourceMessageSystem(MainLogic senderLogic) : base(MessageName, senderLogic)
    {
    }
    /// <summary>
    /// Static, so it holds the last amount rolled by any instance.
    /// </summary>
    public static int sendValue = 10;
    public override Message GetGeneratedMessage(MainLogic target)
    {
        return new ResourceMessage(GetResourceName(), GetResourceCount().ToString(), SenderLogic, target);
    }

    private string GetResourceName()
    {
        string resName = string.Empty;
        if (SenderLogic != null && SenderLogic.Stat !=null)
        {
            // Requires the sender's Stat to be a MiningStats, or the cast throws.
            MiningStats miningStats = (MiningStats)SenderLogic.Stat;
            resName = miningStats.MiningResName;
        }
        return resName;
    }

    private int GetResourceCount()
    {
        int value = 0;
        if (SenderLogic != null &&  SenderLogic.Stat!=null && SenderLogic.Stat.Health.Value>0)
        {
            // The int Random.Range leaves out the maximum, so the amount is 3 or 4. It is 0 when
            // the sender's health is 0 or less.
            value = sendValue = Random.Range(3, 5);
        }
        return value;
    }
}
