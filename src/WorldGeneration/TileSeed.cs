/*
 * A TileSeed is the saved state of one grid cell: its tile id, grid position, rotation, quest id,
 * effects, and a BSON record of the objects on it keyed by name. The record lasts for the seed's
 * life. A pooled WorldTile shows it only while the cell is loaded; InitWorldTile creates that
 * WorldTile and ClearWorldTile hands it back. Object edits go to both while the tile is shown, and
 * only to the record otherwise, with positions in the tile's own frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using WorldObjects;
using Bson;

namespace WorldGeneration
{
	public class TileSeed
	{
		private string m_Id = string.Empty;
		private WorldTile m_WorldTile = null;
		private Vector2i m_Pos = Vector2i.zero;
		private Region.Direction m_Direction = Region.Direction.NONE;
		private Region.RegionType m_RegionType = Region.RegionType.Simple;
		private Region m_CurrentRegion = null;
		/// <summary>
		/// Object records keyed by object name, taken from the tile data's "WorldObjects" entry.
		/// </summary>
		private BSONObject m_ObjectsData = null;
		private string m_MapImagePath = string.Empty;
		private WorldTile.GenerateOption m_GenerateOption = WorldTile.GenerateOption.Slow;
		private Coroutine m_SlowPush = null;
		private bool m_UniqNameGenerated = false;
		private AnimalSeed m_AnimalSeed = null;
		List<string> m_EffectList = new List<string>();

		public TileSeed( string id, Vector2i pos )
		{
			m_Id = id;
			m_Pos = pos;
		}

		public string Id
		{
			get {return m_Id;}
		}

		public WorldTile worldTile
		{
			get {return m_WorldTile;}
			set {m_WorldTile = value;}
		}

		public Vector2i Pos
		{
			get {return m_Pos;}
			set {m_Pos = value;}
		}

        public Region.Direction direction
        {
            get{ return m_Direction; }
            set{ m_Direction = value; }
        }

		public Region.RegionType regionType
		{
			get{return m_RegionType;}
			set{m_RegionType = value;}
		}

		public Region currentRegion
		{
			get{return m_CurrentRegion;}
			set{m_CurrentRegion = value;}
		}

		public BSONObject objectsData
		{
			get{return m_ObjectsData;}
		}

		public string mapImagePath
		{
			get{return m_MapImagePath;}
		}

		public WorldTile.GenerateOption generateOption
		{
			get{ return m_GenerateOption;}
			set{ m_GenerateOption = value;}
		}

		public List<string> effectList
		{
			get{ return m_EffectList;}
			set{ m_EffectList = value;}
		}

		public string questId {get; set;}

        /// <summary>
        /// The id comes from the constructor and the direction from the caller, because SetData
        /// reads neither.
        /// </summary>
        public static TileSeed CreateTileSeed(string p_TileID, Vector2i p_Pos, BSONObject p_Data, Region.Direction p_TileDirection)
		{
			TileSeed l_Tile = new TileSeed(p_TileID, p_Pos);
            l_Tile.direction = p_TileDirection;
			l_Tile.SetData(p_Data);

			return l_Tile;
		}

		/// <summary>
		/// Any earlier push is stopped before a new one starts. The coroutine waits frame by frame
		/// until the WorldTile finishes pushing, then returns it and drops the reference. A
		/// WorldTile must exist when this is called.
		/// </summary>
		public void ClearWorldTile()
		{
			if(m_SlowPush != null)
				JobMaker.jobMaker.StopCoroutine(m_SlowPush);

			m_SlowPush = JobMaker.jobMaker.StartCoroutine(SlowPush());
		}

		private IEnumerator SlowPush()
		{
			m_WorldTile.StartPush();

			while(m_WorldTile.pushing == true)
				yield return new WaitForEndOfFrame();

			m_WorldTile.Push();
			m_WorldTile = null;
		}

		// Where the tile's WorldTile stands: the centre of its square
		private Vector3 worldCenter
		{
			// With a tile width of 10, grid x 3 gives 3 * 10 + 5 = 35.
			get
			{
				float l_TileWidth = AdapterWorldManager.GetInstance().tileWidth;
				float l_TileHeight = AdapterWorldManager.GetInstance().tileHeight;

				float l_TilePosX = (m_Pos.x) * l_TileWidth + l_TileWidth / 2.0f;
				float l_TilePosZ = (m_Pos.y) * l_TileHeight + l_TileHeight / 2.0f;
				return new Vector3(l_TilePosX, 0.0f, l_TilePosZ);
			}
		}

		/// <summary>
		/// With no WorldTile, one is taken from the pool or created from the prefab, placed at the
		/// cell centre under the parent, and filled from the record; a failure there is logged. If
		/// the old WorldTile is still being pushed, the push is cancelled and that same tile
		/// reloads the record. A shown tile that is not pushing is left as it is.
		/// </summary>
		public void InitWorldTile(string p_WorldTileId, Transform p_ParentTransform)
		{
			if(m_WorldTile == null)
			{
				WorldTile l_TilePrefab = WorldTileSystem.GetInstance().GetTilePrefab(p_WorldTileId);

				m_WorldTile = UnityPoolManager.GetInstance().PopOrCreate<WorldTile>(l_TilePrefab);

				try
                {
    				m_WorldTile.SetTransform(worldCenter, m_WorldTile.myTransform.rotation);
					m_WorldTile.myTransform.SetParent(p_ParentTransform);
					m_WorldTile.tileSeed = this;
					m_WorldTile.generateOption = m_GenerateOption;
					m_WorldTile.SetData(m_ObjectsData);
                    m_WorldTile.SetDirection(m_Direction);
				}
				catch
				{
					Debug.LogError("Cannot Initialize WorldTile, id: " + p_WorldTileId + ", pos: " + m_Pos);
				}
			}
			else if(m_WorldTile.pushing)
			{
				JobMaker.jobMaker.StopCoroutine(m_SlowPush);
				m_WorldTile.pushing = false;
				m_WorldTile.generateOption = WorldTile.GenerateOption.Reload;
				m_WorldTile.SetData(m_ObjectsData);
			}
		}

		/// <summary>
		/// Writes Id, MapImagePath, Direction as an int, WorldObjects and EffectList. QuestId is
		/// written only when it is set.
		/// </summary>
		public BSONObject GetData()
		{
			BSONObject l_Data = new BSONObject();

			l_Data["Id"] = m_Id;
			l_Data["MapImagePath"] = new BSONValue(m_MapImagePath);
            l_Data["Direction"] = new BSONValue(System.Convert.ToInt32(m_Direction) );

            l_Data["WorldObjects"] = m_ObjectsData;
			if(!string.IsNullOrEmpty(questId))
				l_Data["QuestId"] = questId;

			l_Data["EffectList"] = new BSONArray();
			for(int i = 0; i < m_EffectList.Count; i++)
			{
				((BSONArray)l_Data["EffectList"]).Add(new BSONValue(m_EffectList[i]));
			}

			return l_Data;
		}

		/// <summary>
		/// "WorldObjects" is required and the other keys are optional. Effects are appended, so
		/// loading twice repeats them.
		/// </summary>
		public void SetData(BSONObject p_NewData)
		{
			m_ObjectsData = (BSONObject)p_NewData["WorldObjects"];

			if(p_NewData.ContainsKey("MapImagePath"))
				m_MapImagePath = (string)p_NewData["MapImagePath"];

			if(p_NewData.ContainsKey("QuestId"))
				questId = (string)p_NewData["QuestId"];

			if(p_NewData.ContainsKey("EffectList"))
			{
				BSONArray l_Array = (BSONArray)p_NewData["EffectList"];
				
				for(int i = 0; i < l_Array.Count; i++)
				{
					m_EffectList.Add((string)l_Array[i]);
				}
			}
		}
		
		public void RefreshData(UnityPoolObject p_WorldObject)
		{
			try
			{
				m_ObjectsData[p_WorldObject.name] = p_WorldObject.GetData();
			}
			catch
			{
				Debug.LogError("Cannot refresh data for object: " + p_WorldObject.name);
			}
		}

		/// <summary>
		/// This and RemoveDataObject both drop the record and, when the tile is shown, take the
		/// object off the WorldTile: this one through RemoveTileObject, the other through
		/// PopTileObject.
		/// </summary>
		public void RemoveTileObject(string p_TileObjectName)
		{
			if(m_WorldTile)
				m_WorldTile.RemoveTileObject(p_TileObjectName);

			m_ObjectsData.Remove(p_TileObjectName);
		}

		public void RemoveDataObject(string p_ObjectName)
		{
			m_ObjectsData.Remove(p_ObjectName);
			if(m_WorldTile)
				m_WorldTile.PopTileObject(p_ObjectName);
		}

		/// <summary>
		/// Works only while the tile is shown; otherwise it logs, returns null and keeps the
		/// record.
		/// </summary>
		public UnityPoolObject PopTileObject(string p_TileObjectName)
		{
			if(m_WorldTile)
			{
				m_ObjectsData.Remove(p_TileObjectName);
				return m_WorldTile.PopTileObject(p_TileObjectName);
			}

			Debug.LogError("Cannot find pool object: " + p_TileObjectName);
			return null;
		}

		/// <summary>
		/// Adopts an object moved onto this tile: its record is added under the object's name, and
		/// a failed add is logged. Either way, the object's tileSeed then points here.
		/// </summary>
		public void MovingTileObject(UnityPoolObject p_TileObject)
		{
			if(m_WorldTile)
				m_WorldTile.MovingTileObject(p_TileObject);

			BSONObject l_Data = p_TileObject.GetData();
			if(!m_WorldTile)
			{
				// A tile not shown has no transform: the record holds the object's place in the tile's own frame, as SetData reads it
				Quaternion l_TileRotation = Quaternion.Inverse(Quaternion.Euler(0.0f, (int)m_Direction * 90, 0.0f));
				l_Data["Transform"]["Position"] = BSONTemplates.FromVector3(l_TileRotation * (p_TileObject.myTransform.position - worldCenter));
				l_Data["Transform"]["Rotation"] = BSONTemplates.FromVector3((l_TileRotation * p_TileObject.myTransform.rotation).eulerAngles);
			}

			try
			{
				m_ObjectsData.Add(p_TileObject.name, l_Data);
			}
			catch
			{
				Debug.LogError("Cannot add object to tile, id: " + p_TileObject.name);
			}

			p_TileObject.tileSeed = this;
		}

		public void AddNewObjectData(string p_TileObjectName, BSONObject p_NewTileData)
		{
			m_ObjectsData.Add(p_TileObjectName, p_NewTileData);
		}

		public void ChangeStat(string p_GameObjectName, string p_StatName, float p_Value)
		{
			m_ObjectsData[p_GameObjectName]["Stats"][p_StatName]["BaseValue"] = (double)p_Value;
			m_ObjectsData[p_GameObjectName]["Stats"][p_StatName]["AdditionalValue"] = 0.0;
		}

		public void UpdateTransform(string p_GameObjectName, Vector3 p_NewPosition)
		{
			try
			{
				m_ObjectsData[p_GameObjectName]["Transform"]["Position"] = BSONTemplates.FromVector3(p_NewPosition);
			}
			catch
			{
				Debug.LogError("Cannot update transform, id: " + p_GameObjectName);
			}
		}

		/// <summary>
		/// Each GameObjectName gets "_" plus the position's text, and the record is rekeyed by that
		/// new name. If two new names collide, only the first is kept and an error is logged. The
		/// flag stops a second renaming.
		/// </summary>
		public void GenerateUniqNames()
		{
			if(m_UniqNameGenerated == true)
				return;

			BSONObject l_NewDictionary = new BSONObject();

			// Добавляем постоянные уникальные имена для объектов
			foreach(string key in m_ObjectsData.Keys)
			{
				string l_NewName = (string)m_ObjectsData[key]["GameObjectName"] + "_" + m_Pos.ToString();

				m_ObjectsData[key]["GameObjectName"] = l_NewName;
				
				if(l_NewDictionary.ContainsKey(l_NewName) == false)
				{
					l_NewDictionary[l_NewName] = m_ObjectsData[key];
				}
				else
				{
					Debug.LogError("Dublicate Object");
				}
			}
		
			m_ObjectsData = l_NewDictionary;

			m_UniqNameGenerated = true;
		}

		public void RefreshAllObjectsData()
		{
			if(m_WorldTile)
				m_WorldTile.RefreshAllObjectsData();
		}

		/// <summary>
		/// Adds one record per generated creature, built from its prefab's data, named with the
		/// prefab ID, "_" and its index, and set to the creature's position and rotation.
		/// </summary>
		public void GenerateCreatures()
		{
			m_AnimalSeed = new AnimalSeed(m_Id, m_Pos);
			List<Creature> l_Creatures = m_AnimalSeed.Generate();
			for(int i = 0; i < l_Creatures.Count; i++)
			{
				Creature l_Creature = l_Creatures[i];
				UnityPoolObject l_PrefabObject = WorldEnvironmentSystem.GetInstance().GetPrefabObject(l_Creature.id);
				
				BSONObject l_Data = l_PrefabObject.GetData();
				l_Data["GameObjectName"] = l_PrefabObject.ID + "_" + i;
				l_Data["Transform"]["Position"] = BSONTemplates.FromVector3(l_Creature.pos.m_Position);
				l_Data["Transform"]["Rotation"] = BSONTemplates.FromVector3(l_Creature.pos.m_Rotation);

				m_ObjectsData.Add(l_Data["GameObjectName"].stringValue, l_Data);
			}
		}
	}
}
