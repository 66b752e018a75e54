/*
 * Kind of a tree link: a plain connection or a node modification.
 */
using UnityEngine;

public enum ConnectionType
{
    Connection,
    ModifyNode
}
