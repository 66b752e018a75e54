/*
 * Pooled hit effect that plays by firing the Animator trigger named after the requested PunchType,
 * so the controller needs triggers called Default and Crit.
 */
using UnityEngine;

public class PunchEffect : UnityPoolObject
{
    private Animator m_Animator;
    public enum PunchType
    {
        Default,
        Crit,
    }

    protected override void Awake()
    {
        base.Awake();
        m_Animator = GetComponent<Animator>();
    }

    public void PlayPunch(PunchType type)
    {
        m_Animator.SetTrigger(type.ToString());
    }
}
