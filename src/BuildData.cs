/*
 * Data for one placed build: id, position, owner name, seed tile coordinates and world tile
 * position.
 */
using UnityEngine;

public struct BuildData
{
    public string id;
    public Vector3 position;
    public string ownerName;
    public WorldGeneration.Vector2i tileSeedPos;
    public Vector3 worldTilePos;
}
