/*
 * Rules for how several effects of one type coexist and which of them take effect.
 */
using UnityEngine;

public enum EffectOverlayType
{
    OneExistOneEffective,
    ManyExistOneEffective,
    ManyExistManyEffective,
    Stackable
}
