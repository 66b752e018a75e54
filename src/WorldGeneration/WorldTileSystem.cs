/*
 * Loads every tile asset in the BSON folder, keeping its raw bytes and the WorldTile prefab of the
 * same name under Prefabs/Tiles; a failure stops the loop. Region.ParseTiles reads tile data from
 * here, and TileSeed.InitWorldTile takes the prefab.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WorldGeneration
{
	public class WorldTileSystem : Singleton<WorldTileSystem>
	{
		private const string pathFile = "Data/WorldGeneration/Tiles/Bson";

		private Dictionary<string, WorldTile> tilePrefabs = new Dictionary<string, WorldTile>();

		private Dictionary<string, byte[]> m_CodedTiles = new Dictionary<string, byte[]>();

		public WorldTileSystem()
		{
			ReadInitTiles();
		}

		public WorldTile GetTilePrefab(string tileID)
		{
			return tilePrefabs[tileID];
		}
				
		public void ReadInitTiles()
		{
			try
			{
				TextAsset[] l_ArrayTextAsset = Resources.LoadAll<TextAsset>(pathFile);

				for(int i = 0; i < l_ArrayTextAsset.Length; i++)
				{
					string fileName =  l_ArrayTextAsset[i].name;
					    
					m_CodedTiles.Add(fileName, l_ArrayTextAsset[i].bytes);

					tilePrefabs.Add(fileName, Resources.Load<WorldTile>("Prefabs/Tiles/" + fileName));
			    }
			}
			catch
			{
				Debug.LogError("Cannot parse template tiles");
			}
		}

		/// <summary>
		/// The bytes are decoded on every call. An unknown id or bad data is logged and gives null.
		/// </summary>
		public Bson.BSONObject GetData(string p_TileID)
		{
			try
			{
				return Bson.SimpleBSON.Load(m_CodedTiles[p_TileID]);
			}
			catch
			{
				Debug.LogError("Cannot parse tile: " + p_TileID);
				return null;
			}
		}		
	}
}
