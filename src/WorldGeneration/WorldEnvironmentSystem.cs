/*
 * When the singleton is built, loads a JSON list of environment objects and maps each id to a
 * prefab loaded from its path, and optionally to an icon path and a text id. An entry that fails
 * is logged and skipped. Maps already filled for that id keep what was added before the failure.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WorldGeneration
{
	public class WorldEnvironmentSystem : Singleton<WorldEnvironmentSystem>
	{
		private const string pathFile = "Data/WorldGeneration/EnvironmentPrefabs";

		private Dictionary<string, UnityPoolObject> prefabs = new Dictionary<string, UnityPoolObject>();

		private Dictionary<string, string> iconsPath = new Dictionary<string, string>();

		private Dictionary<string, string> m_TextIds = new Dictionary<string, string>();
	
		public WorldEnvironmentSystem()
		{
			Parse();
		}

		public void Parse()
		{
			string text = string.Empty;
		   
			try
			{
				TextAsset textAsset = (TextAsset)Resources.Load(pathFile);
			   
				text = textAsset.ToString();
			}
			catch
			{
				Debug.LogError("CANNOT READ WorldTileBalance.json");
			}
		    
			JSONObject jSONObject = new JSONObject(text, -2, false, false);
			for (int i = 0; i < jSONObject.Count; i++)
			{
                string id = string.Empty;

				try
				{
					id = jSONObject[i].GetField("id").str;
					UnityPoolObject prefab = Resources.Load<UnityPoolObject>(jSONObject[i].GetField("path").str);

					prefabs.Add(id, prefab);

					if (jSONObject[i].HasField("icon"))
						iconsPath.Add(id, jSONObject[i].GetField("icon").str);

					if(jSONObject[i].HasField("text"))
						m_TextIds.Add(id, jSONObject[i].GetField("text").str);
				}
				catch
				{
					Debug.LogError("Parse error. Id: " + id);
				}
			}
		}

		/// <summary>
		/// A missing id logs an error and gives null, while GetTextId gives null without logging.
		/// </summary>
		public string GetPathIcon(string id)
		{
			if (iconsPath.ContainsKey(id))
				return iconsPath[id];

			Debug.LogError("Cannot find prefab: " + id);
			return null;
		}

		public string GetTextId(string prefabId)
		{
			if(m_TextIds.ContainsKey(prefabId))
				return m_TextIds[prefabId];

			return null;
		}

		/// <summary>
		/// TileSeed.GenerateCreatures looks creature prefabs up here; an unknown id logs and gives
		/// null.
		/// </summary>
		public UnityPoolObject GetPrefabObject(string id)
		{
			if( prefabs.ContainsKey(id) )
				return prefabs[id];

			Debug.LogError("Cannot find prefab: " + id);
			return null;
		}
	}
}
