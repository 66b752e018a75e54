/*
 * Names the two ways a value can rank: higher is better, or lower is better.
 */
using UnityEngine;

public enum BetterOrientation
{
    moreBetter,
    lessBetter,
}
