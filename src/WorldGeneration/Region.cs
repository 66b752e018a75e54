/*
 * A region is a group of tiles, described by JSON or restored from BSON, that is pasted onto the
 * GameWorld grid as one unit. Paste tries each allowed rotation and checks every rotated, shifted
 * tile with CanPlaceTile. On the first rotation where all tiles fit, PlaceTiles stores them in the
 * grid and marks the cells around them. CLOSED marks block every region, and type marks block
 * regions of that type. After pasting, each tile's Pos is its grid position, which GetData saves
 * and SetData looks up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Bson;

namespace WorldGeneration
{
	public class Region
	{
		public enum RegionType
		{
			NONE = -1,
			Quest = 0,
			Storage = 1,
			WirelesTower = 2,
			Anomaly = 3,
			Simple = 4,
			CLOSED = 5
		}

        public enum Direction
        {
            NONE = -1,
            Right = 0,
            Up = 1,
            Left = 2,
            Down = 3
        }

		protected string m_Id; 
		protected RegionType m_RegionType;
		protected Vector2i m_RegionPosition;
		/// <summary>
		/// Half-width of the square around each placed tile that MarkingTiles sets to CLOSED.
		/// </summary>
		protected int m_DistanceBetweenOtherType; 
		/// <summary>
		/// Half-width of the square around each placed tile that is marked with this region's type.
		/// It is written after the CLOSED square, so it wins where the two overlap.
		/// </summary>
		protected int m_DistanceBetweenEqualType;
		private GameWorld m_GameWorld;
		private bool m_IsPasted = false;

        /// <summary>
        /// Rotation order Paste tries when no fixed direction is set. Once a fixed direction is
        /// used, this becomes a one-entry array.
        /// </summary>
        private Direction[] m_RandomDirections = new Direction[4]
        { Direction.Right, Direction.Up, Direction.Left, Direction.Down };
        private Direction m_Direction = Direction.NONE;
		protected List<TileSeed> m_Tiles = new List<TileSeed>();

		public Region (JSONObject jsonObject, GameWorld p_GameWorld)
		{
			Parse(jsonObject);
			m_GameWorld = p_GameWorld;
		}

		/// <summary>
		/// The world is set first because SetData looks the saved tile positions up in it.
		/// </summary>
		public Region (BSONObject p_Data, GameWorld p_GameWorld)
		{
			m_GameWorld = p_GameWorld;
			SetData(p_Data);
		}

		#region Properties
		public bool isPasted
		{
			get{return m_IsPasted;}
			set{m_IsPasted = value;}
		}

		public string id
		{
			get {return m_Id;}
		}

		public RegionType regionType
		{
			get {return m_RegionType;}
		}

		public Vector2i position
		{
			get{return m_RegionPosition;}
		}

        public Direction direction
        {
            get{return m_Direction;}
        }

        public TileSeed this [int i]
        {
            get {	try{
                    return m_Tiles[i];
                }catch {
                    Debug.LogError("GameWorld Index Error");
                    return null;
                }}
            set {	try{
                    m_Tiles[i] = value;
                }catch{
                    Debug.LogError("GameWorld Index Error");
                }}
        }
        #endregion
		/// <summary>
		/// "type" and "Direction" hold enum names such as "Storage" or "Left", and Enum.Parse
		/// throws on any other name. Without "Direction" the region keeps NONE and may be turned
		/// any way.
		/// </summary>
		protected virtual void Parse(JSONObject jsonObject)
		{
			m_Id = jsonObject.GetField("id").str;
			m_RegionType = (RegionType)Enum.Parse(typeof(RegionType), jsonObject.GetField("type").str);

			int x = (int)(jsonObject.GetField("pos").GetField("x").f);
			int y = (int)(jsonObject.GetField("pos").GetField("y").f);

			m_RegionPosition = new Vector2i(x, y);
			ParseTiles(jsonObject);

			m_DistanceBetweenOtherType = (int)jsonObject.GetField("DistanceBetweenOtherType").f;	
			m_DistanceBetweenEqualType = (int)jsonObject.GetField("DistanceBetweenEqualType").f;

            if(jsonObject.HasField("Direction"))
            {
                m_Direction = (Direction)Enum.Parse(typeof(Direction), jsonObject.GetField("Direction").str);
            }
		}

		/// <summary>
		/// Each entry gives a tile id, a position relative to the region, and optionally its own
		/// direction and quest id. The tile's object data is fetched from WorldTileSystem by that
		/// id.
		/// </summary>
		private void ParseTiles(JSONObject p_JsonObject)
		{
			int l_Count = p_JsonObject.GetField("tiles").Count;
			JSONObject l_Tiles = p_JsonObject.GetField("tiles");
			for(int i = 0; i < l_Count; i++)
			{
				string l_Id = l_Tiles[i].GetField("id").str;
				Vector2i pos = new Vector2i(l_Tiles[i].GetField("pos").GetField("x").f, l_Tiles[i].GetField("pos").GetField("y").f);

				BSONObject l_Data = Singleton<WorldTileSystem>.GetInstance().GetData(l_Id);

                Direction l_TileDirection = Direction.NONE;
                if(l_Tiles[i].HasField("Direction"))
                {
                    l_TileDirection = (Direction)Enum.Parse(typeof(Direction), l_Tiles[i].GetField("Direction").str);
                }

                TileSeed l_Seed = TileSeed.CreateTileSeed(l_Id, pos, l_Data, l_TileDirection);
				l_Seed.regionType = m_RegionType;
				l_Seed.currentRegion = this;

				if(l_Tiles[i].HasField("questId"))
					l_Seed.questId = l_Tiles[i].GetField("questId").str;

				m_Tiles.Add(l_Seed);
			}

		}

		/// <summary>
		/// A cell is refused when it lies outside the grid, already holds a tile, or is marked
		/// CLOSED or with this region's type. Cells marked with another type stay allowed.
		/// </summary>
		protected virtual bool CanPlaceTile(Vector2i pos)
		{
			int x = pos.x;
			int y = pos.y;

			// Проверяем на то, находится ли регион в пределах игрового мира
			bool l_CheckRegionBoundOut = x >= m_GameWorld.HorizontalCount || y >= m_GameWorld.VerticialCount || x < 0 || y < 0;
			// Занятые плитки тоже пропускаем 
			bool l_CheckTileBusy = !l_CheckRegionBoundOut && m_GameWorld[x, y] != null;

			if(l_CheckRegionBoundOut || l_CheckTileBusy)
				return false;

			// Проверяем на дистанцию между регионами, других и таких же типов
			bool l_CheckFarTypeRegion = m_GameWorld.GetMark(x, y) == m_RegionType || 
				m_GameWorld.GetMark(x, y) == RegionType.CLOSED;

			if(l_CheckFarTypeRegion)
				return false;

			return true;
		}

        /// <summary>
        /// Only the first and last entries are ever swapped, so the array is always either Right,
        /// Up, Left, Down or Down, Up, Left, Right.
        /// </summary>
        private void ShuffleDirection()
        {
            for (int i = 0; i < UnityEngine.Random.Range(0, 5); i++)
            {
                Direction l_Cache = m_RandomDirections[m_RandomDirections.Length - 1];
                m_RandomDirections[m_RandomDirections.Length - 1] = m_RandomDirections[0];
                m_RandomDirections[0] = l_Cache;
            }
        }

        /// <summary>
        /// All tiles are checked for a rotation before any is placed, so a failed attempt leaves
        /// the grid and marks as they were. The region's own marks never block it, since they are
        /// written only in PlaceTiles.
        /// </summary>
        public virtual bool Paste(Vector2i pos)
        {
            if(m_Direction == Direction.NONE)
            {
                ShuffleDirection();
            }
            else
            {
                m_RandomDirections = new Direction[] { m_Direction };
            }

            for(int i = 0; i < m_RandomDirections.Length; i++)
            {
                bool l_IsPastable = true;

                for(int j = 0; j < m_Tiles.Count; j++)
                {
                    // Чекаем по плитке от помера
                    Vector2i l_TilePos = GetTilePos(m_Tiles[j].Pos, m_RandomDirections[i]) + pos;

                    if( !CanPlaceTile(l_TilePos) )
                    {
                        l_IsPastable = false;
                        break;
                    }
                }

                if( l_IsPastable )
                {
                    PlaceTiles(pos, m_RandomDirections[i]);
                    return m_IsPasted = true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rotates a tile offset about the vertical axis by direction times 90 degrees, with y used
        /// as z. Right leaves (2,1) as it is, while Left turns it to about (-2,-1) before Vector2i
        /// takes the floats.
        /// </summary>
        protected Vector2i GetTilePos(Vector2i pos, Direction direction)
        {
            Quaternion l_Quaternion = Quaternion.Euler(0.0f, ((int)direction) * 90, 0.0f);
            Matrix4x4 l_Matrix4 = Matrix4x4.TRS(Vector3.zero, l_Quaternion, Vector3.one);

            Vector3 l_Vector =  l_Matrix4.MultiplyPoint3x4(new Vector3(pos.x, 0, pos.y));

            return new Vector2i(l_Vector.x, l_Vector.z);
        }

		/// <summary>
		/// Each tile's Pos is overwritten with its grid position, so a second call would rotate
		/// grid positions instead of offsets. A tile that already had its own direction keeps it.
		/// </summary>
		private void PlaceTiles(Vector2i p_Pos, Direction direction)
		{
            Debug.Log("Region: " + id + " direction: " + direction);
            m_Direction = direction;
            Debug.Log("Region: " + id + " start pos: " + p_Pos.ToString());
			m_RegionPosition = p_Pos;

			for(int i = 0; i < m_Tiles.Count; i++)
			{
                Vector2i l_TilePos = GetTilePos(m_Tiles[i].Pos, direction) + p_Pos;
				m_Tiles[i].Pos = l_TilePos;
                // Сохраняем направление поворота
                if( m_Tiles[i].direction == Direction.NONE )
                {
                    m_Tiles[i].direction = direction;
                }
                // Учитываем каждую плитку
				m_GameWorld[l_TilePos.x, l_TilePos.y] = m_Tiles[i];

				// Creatures are added before GenerateUniqNames, so their names also get the
				// position suffix; GenerateUniqNames runs only once per tile.
				m_Tiles[i].GenerateCreatures();
				m_Tiles[i].GenerateUniqNames();

				MarkingTiles(l_TilePos);

				Debug.Log("Region: " + id + ",  Tile: " + l_TilePos + ", pasted");
			}
		}

		/// <summary>
		/// Example with other-type distance 1 and equal-type distance 2 at (5,5): cells 4..6 on
		/// both axes become CLOSED, then cells 3..7 are set to this type, so no CLOSED cell is
		/// left. Cells past the grid edge are skipped.
		/// </summary>
		private void MarkingTiles(Vector2i pos)
		{
			// Создаем запретную область для плиток, чтобы туда не было запихнуто сразу несколько регионов
			for(int x = pos.x - m_DistanceBetweenOtherType; x <= pos.x + m_DistanceBetweenOtherType; x++)
			{
				for(int y = pos.y - m_DistanceBetweenOtherType; y <= pos.y + m_DistanceBetweenOtherType; y++)
				{
					if(x < 0 || y < 0 || 
						x >= m_GameWorld.HorizontalCount || y >= m_GameWorld.VerticialCount)
						continue;

					m_GameWorld.SetMark(x, y, RegionType.CLOSED);
				}
			}

			// Отмечаем ряд одних и тех же регионов, чтобы далее действовать согласно правилу
			for(int x = pos.x - m_DistanceBetweenEqualType; x <= pos.x + m_DistanceBetweenEqualType; x++)
			{
				for(int y = pos.y - m_DistanceBetweenEqualType; y <= pos.y + m_DistanceBetweenEqualType; y++)
				{
					if(x < 0 || y < 0 || 
						x >= m_GameWorld.HorizontalCount || y >= m_GameWorld.VerticialCount)
						continue;

					m_GameWorld.SetMark(x, y, m_RegionType);
				}
			}
		}

		/// <summary>
		/// The GameWorld must already hold tile seeds at the saved positions. Each seed is relinked
		/// to this region and given its type. The keys read here are the ones GetData writes.
		/// </summary>
		public virtual void SetData(BSONObject p_Data)
		{
			m_RegionType = (RegionType) p_Data["RegionType"].int32Value;
			for(int i = 0; i < ((BSONArray)p_Data["TilesPos"]).Count; i++)
			{
				Vector2i l_TilePos = BSONTemplates.ToVector2i(((BSONArray)p_Data["TilesPos"])[i]);

				m_Tiles.Add(m_GameWorld[l_TilePos.x, l_TilePos.y]);
				m_Tiles[i].currentRegion = this;
				m_Tiles[i].regionType = m_RegionType;
			}
			m_Direction = (Direction) p_Data["Direction"].int32Value;
			m_RegionPosition = BSONTemplates.ToVector2i((BSONObject)p_Data["Pos"]);
			m_Id = (string)p_Data["Id"];
			m_DistanceBetweenOtherType = (int)p_Data["DistanceBetweenOtherType"];
			m_DistanceBetweenEqualType = (int)p_Data["DistanceBetweenEqualType"];
		}

		public virtual BSONObject GetData()
		{
			BSONObject l_Data = new BSONObject();

			BSONArray l_BsonArray = new BSONArray();
			for(int i = 0; i < m_Tiles.Count; i++)
			{
				l_BsonArray.Add(BSONTemplates.FromVector2i(m_Tiles[i].Pos));
			}

			l_Data["TilesPos"] = l_BsonArray;
			l_Data["Direction"] = (int)m_Direction;
			l_Data["RegionType"] = (int)m_RegionType;
			l_Data["Id"] = m_Id;
			l_Data["Pos"] = BSONTemplates.FromVector2i(m_RegionPosition);
			l_Data["DistanceBetweenOtherType"] = m_DistanceBetweenOtherType;
			l_Data["DistanceBetweenEqualType"] = m_DistanceBetweenEqualType;

			return l_Data;
		}
	}
}
