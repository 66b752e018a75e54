using UnityEngine;
using System.Globalization;
using WorldGeneration;

/// <summary>
/// Takes "Attack" and "Throw" hits on an actor: damages it, applies the effects the hit carries,
/// tells a creature's AI it was hit and shows the critical punch.
/// </summary>
public class CommunicationAttackReceiver : ICommunicationReceiver
{
    private BaseCommunicationComponent owner;

    public CommunicationAttackReceiver(BaseCommunicationComponent owner)
    {
        this.owner = owner;
    }

    public void ReceiveCommand(Message message)
    {
        AttackMessage attack = (AttackMessage)message;
        ActorLogic logic = (ActorLogic)owner.Logic;
        logic.GetDamage(attack.Sender, float.Parse(attack.Value, CultureInfo.InvariantCulture), attack.WeaponType);
        if (attack.ContainedEffects != null)
        {
            foreach (Effect effect in attack.ContainedEffects)
            {
                logic.Stat.effectsController.AddEffect(attack.Sender.gameObject, effect);
            }
        }
        AIBase ai = logic.GetComponent<AIBase>();
        if (ai != null)
        {
            ai.GetHit(attack);
        }
        if (attack.IsCrit)
        {
            PunchEffect punch = Singleton<UnityPoolManager>.GetInstance().PopOrCreate<UnityPoolObject>(Singleton<WorldEnvironmentSystem>.GetInstance().GetPrefabObject("Punch")) as PunchEffect;
            punch.myTransform.position = logic.transform.position + Vector3.up;
            punch.myTransform.rotation = Quaternion.identity;
            punch.PlayPunch(PunchEffect.PunchType.Crit);
        }
    }
}
