/*
 * Creature behaviour whose start-up is exactly CreatureLogic's, with no logic of its own.
 */
using UnityEngine;

public class WolfLogic : CreatureLogic
{
    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }
}
