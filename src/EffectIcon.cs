/*
 * Icon for one active effect. It finds its panel and animator on Start and sets the Animator's
 * Expiring flag on request.
 */
using UnityEngine;

public class EffectIcon : MonoBehaviour
{
    public EffectsPanelController EffectsPanel;
    public Effect MyEffect;
    public int CountActive;
    public bool Expiring;
    public string myname;
    private Animator thisAnimator;

    private void Start()
    {
        EffectsPanel = GetComponentInParent<EffectsPanelController>();
        thisAnimator = GetComponent<Animator>();
        myname = MyEffect.EffectName.ToString();
    }

    public void Expire(bool expiring)
    {
        if (expiring)
        {
            Expiring = true;
            thisAnimator.SetBool("Expiring", true);
        }
        else
        {
            Expiring = false;
            thisAnimator.SetBool("Expiring", false);
        }
    }

    public void Destroy()
    {
        // This method is itself named Destroy, so the Unity call is made explicitly through Object
        // to remove the icon's GameObject.
        Object.Destroy(gameObject);
    }
}
