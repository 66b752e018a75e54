/*
 * Holds a fixed grid of MapTile references, indexed by horizontal column then vertical row, with
 * every cell starting as null. Out-of-range reads and writes are caught and logged, and such a
 * read yields null.
 */
using System.Collections.Generic;
using UnityEngine;


namespace WildMap{
	public class GameMap {
		private int horizontalCount;
		private int verticalCount;
		private List< List<MapTile> > m_MapTiles;

		public GameMap (int horizontalCount, int verticalCount) {
			this.horizontalCount = horizontalCount;
			this.verticalCount = verticalCount;
			m_MapTiles = new List<List<MapTile>>();
			for (int i = 0; i < horizontalCount; i++) {
					m_MapTiles.Add(new List<MapTile>());
					for (int j = 0; j < verticalCount; j++) {
						m_MapTiles[i].Add(null);
					}
			}
		}
		
		public int HorizontalCount {
			get { return horizontalCount; }
		}


		public int VerticalCount {
			get { return verticalCount; }
		}
		
		

		/// <summary>
		/// For a 3 by 2 map, this[2, 1] is the last cell, while this[3, 0] logs the error and
		/// returns null.
		/// </summary>
		public MapTile this[int i, int j] { 
			get { 
				try {
				return m_MapTiles[i][j]; 
				} catch {
				Debug.LogError("GameMap Index Error");
				return null;
				}
			}
			set {
				try {
				m_MapTiles[i][j] = value;
				} catch {
				Debug.LogError("GameMap Index Error");
				}
			}
		}
	}
}
