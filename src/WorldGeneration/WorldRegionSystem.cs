/*
 * Reads every text asset in the regions folder as JSON and keeps it under the asset's name, which
 * serves as the region id. One failure stops the rest from loading.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WorldGeneration
{
	public class WorldRegionSystem : Singleton<WorldRegionSystem>
	{
		private const string pathFile = "Data/WorldGeneration/Regions";
		
		private Dictionary<string, JSONObject> m_Data = new Dictionary<string, JSONObject>();
		
		public WorldRegionSystem()
		{
			Parse();
		}

		private void Parse()
		{
			try
			{
				TextAsset[] l_TextAssets = Resources.LoadAll<TextAsset>(pathFile);

				for(int i = 0; i < l_TextAssets.Length; i++)
				{
					string l_Text = l_TextAssets[i].text;
					JSONObject l_JsonObject = new JSONObject(l_Text, -2, false, false);
					m_Data.Add(l_TextAssets[i].name, l_JsonObject);
				}
			}
			catch
			{
				Debug.LogError("Cannot parse regions");
			}
		}

		/// <summary>
		/// An unknown id throws KeyNotFoundException.
		/// </summary>
		public JSONObject GetRegionData(string p_RegionId)
		{
			return m_Data[p_RegionId];
		}

		/// <summary>
		/// Returns the live map, not a copy.
		/// </summary>
		public Dictionary<string, JSONObject> GetData()
		{
			return m_Data;
		}
	}
}
