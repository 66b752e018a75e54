/*
 * Holds the world grid: one list per x of TileSeed slots, each null at start, beside a same-shaped
 * table of placement marks starting at NONE, plus the regions keyed by id. Regions fill the slots
 * and marks while pasting and read the marks to keep their spacing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace WorldGeneration
{
	public class GameWorld
	{
		private int horizontalCount;
		private int verticialCount;
		private List<List< TileSeed >> m_Tiles;
		private List<List<Region.RegionType>> m_Marks;
		private Dictionary<string, Region> m_Regions = new Dictionary<string, Region>();	

		public GameWorld(int horizontalCount, int verticialCount)
		{
			this.horizontalCount = horizontalCount;
			this.verticialCount = verticialCount;

			m_Tiles = new List<List<TileSeed>>();
			m_Marks = new List<List<Region.RegionType>>();
			for(int i = 0; i < horizontalCount; i++)
			{
				m_Tiles.Add(new List<TileSeed>());
				m_Marks.Add(new List<Region.RegionType>());
				for(int j = 0; j < verticialCount; j++)
				{
					m_Tiles[i].Add(null);
					m_Marks[i].Add(Region.RegionType.NONE);
				}
			}
		}

		public int HorizontalCount
		{
			get {return horizontalCount;}
		}

		public int VerticialCount
		{
			get {return verticialCount;}
		}

		/// <summary>
		/// An out-of-range index is caught: the getter logs and returns null, and the setter logs
		/// and changes nothing.
		/// </summary>
		public TileSeed this[int i, int j]
		{
			get	
			{	try{
					return m_Tiles[i][j];
				}catch {
					Debug.LogError("GameWorld Index Error");
					return null;
				}
			}
			set	
			{	try{
					m_Tiles[i][j] = value;
				}catch{
					Debug.LogError("GameWorld Index Error");
				}
			}
		}

		public Dictionary<string, Region> regions
		{
			get{return m_Regions;}
			set{m_Regions = value;}
		}

		/// <summary>
		/// Unlike the indexer, there is no range check here, so callers test the bounds first, as
		/// Region does.
		/// </summary>
		public Region.RegionType GetMark(int i, int j)
		{
			return m_Marks[i][j];
		}

		public void SetMark(int i, int j, Region.RegionType type)
		{
			m_Marks[i][j] = type;
		}

		public void AddRegion(string p_RegionId, Region p_Region)
		{
			regions.Add(p_RegionId, p_Region);
		}
	}
}
