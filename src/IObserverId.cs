/*
 * Skill kinds, plus a pooling contract whose objects carry an ID of a generic type.
 */
using UnityEngine;

public enum SkillType
{
    statchange,
    unlock,
    mainLevel
}

public interface IPoolObject<T>
{
    T ID { get; set; }
    void Create();
    void OnPush();
    void Push();
    void FailedPush();
}
