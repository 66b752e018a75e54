/*
 * A creature record pairs an id with a position and a rotation, both held as Vector3.
 * CreaturesType splits simple creatures from special ones.
 */
using UnityEngine;

namespace WorldGeneration
{
    public struct Creature
    {
        public string id;
        public CreaturePos pos;
    }

    public struct CreaturePos
    {
        public Vector3 m_Position;
        public Vector3 m_Rotation;
    }

    public enum CreaturesType
    {
        Simple,
        Special
    }
}
