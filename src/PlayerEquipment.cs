/*
 * Serializable player variant of MainEquipment that adds no members.
 */
using UnityEngine;
using System;
[System.Serializable]
public class PlayerEquipment : MainEquipment
{
    public PlayerEquipment()
    { 
    
    }
}
