/*
 * The four resource kinds: wood, stone, leather and iron.
 */
using UnityEngine;

public enum ResourceTypes
{
    Wood,
    Stone,
    Leather,
    Iron
}
