/*
 * Builds the darkened tile grid for the map. Awake registers the component with Env; Start reads
 * the tile counts from the world manager, makes a GameMap of that size and creates one MapTile
 * image per cell under tilesContainer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WildMap{
	public class MapCreator : MonoBehaviour {
		
		[SerializeField] private float m_TileWidth = 100;
		[SerializeField] private float m_TileHeight = 100;
		
		private int m_VerticalTileCount;
		private int m_HorizontalTileCount;
		
		[SerializeField] GameObject tilesContainer;
		private GameMap m_GameMap;
		
		public int verticalTileCount {
			get { return m_VerticalTileCount; }
		}
		
		public int horizontalTileCount {
			get { return m_HorizontalTileCount; }
		}
		
		public GameMap gameMap {
			get { return m_GameMap;}
		}
		
		public float tileWidth {
			get { return m_TileWidth;}
		}
		
		public float tileHeight {
			get {return m_TileHeight;}
		}
		
		/// <summary>
		/// Map size in map units: 8 tiles of width 100 give 800. It stays 0 until CreateMap sets
		/// the tile counts.
		/// </summary>
		public float width{
			
			get {return m_HorizontalTileCount * m_TileWidth;}
		}
		public float height{
			get {return m_VerticalTileCount * m_TileHeight;}
		}
		
		
		
		private void Awake(){
			
			Env l_Enviroment = Env.GetInstance();
			
			l_Enviroment.mapCreator = this;
			
		}
		
		
		private void Start () {
			
			CreateMap();
		
		}
		
		public void CreateMap() {
			AdapterWorldManager l_WorldManager = AdapterWorldManager.GetInstance();
			
			m_HorizontalTileCount = l_WorldManager.horizontalTileCount;
			m_VerticalTileCount = l_WorldManager.verticalTileCount;
			
			m_GameMap = new GameMap(m_HorizontalTileCount, m_VerticalTileCount);
			
			// Rows are created from the highest j down, each row left to right, so the tile images
			// become children in that order.
			for(int j = m_VerticalTileCount - 1; j >= 0; j--) {
				for(int i = 0; i < m_HorizontalTileCount ; i++) {
					if (m_GameMap[i, j] == null) {
						m_GameMap[i, j] = MapTile.CreateMapTile(new WorldGeneration.Vector2i(i, j), tilesContainer.transform);
					}
				}
			}
		}
	}
}
