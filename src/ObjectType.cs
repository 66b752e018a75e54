/*
 * Categories of world object: a player, a mining target or a stat object.
 */
using UnityEngine;

public enum ObjectType
{
    Player,
    Mining,
    StatObject
}
