/*
 * Represents one cell of the map. CreateMapTile makes an opaque black Image for the cell under the
 * given parent. InitMapTile later uncovers it by setting the sprite for the cell's id in the game
 * world, a rotation taken from the cell's direction, and a white tint. GetWorldPosition gives the
 * cell's offset from a top-left start point.
 */
using UnityEngine;
using UnityEngine.UI;

using WorldGeneration;

namespace WildMap{
	public class MapTile {
		
		private Vector2i m_Pos;
		private Image m_Image;
		
		private bool Is_Opened;
		
		public GameObject m_GameObject;
		
		Vector2 startPosition = new Vector2(50,-50);
		
		public MapTile(Vector2i pos) {
			
			m_Pos = pos;
			
		}
		
		public Vector2i Pos{
			set{m_Pos = value;}
			get {return m_Pos;}
		}
		
		public Image image{
			set{m_Image = value;}
			get {return m_Image;}
		}
		
		public bool is_Opened{
			set{Is_Opened = value;}
			get{return Is_Opened;}
		}
		
		

		
		public static MapTile CreateMapTile(Vector2i pos, Transform p_ParentTransform){
			
			MapTile l_MapTile = new MapTile(pos);
			
			MapCreator l_MapCreator = Env.GetInstance().mapCreator;
			float l_TileWidth = l_MapCreator.tileWidth;
			float l_TileHeight= l_MapCreator.tileHeight;
			
			
				l_MapTile.image = UITools.CreateImage(null, new Rect(0, 0, l_TileWidth, l_TileHeight));
				
				l_MapTile.image.transform.SetParent(p_ParentTransform);
				
				//create layout element for scrolling purpose
				l_MapTile.image.gameObject.AddComponent<LayoutElement>();
				
				// Resets position and scale, because SetParent kept the image's world position and
				// adjusted its local scale for the new parent.
				l_MapTile.image.rectTransform.position = Vector3.one;
				
				l_MapTile.image.rectTransform.anchoredPosition = Vector2.zero;
				
				l_MapTile.image.transform.localScale = Vector3.one;
				
				l_MapTile.image.color = new Color(0,0,0,1);
				
				l_MapTile.image.name = pos.x + " - " + pos.y;

			
			return l_MapTile;
		}
		
		public void InitMapTile(){
			
			GameWorld l_GameWorld = AdapterWorldManager.GetInstance().gameWorld;
			
			string l_ID = l_GameWorld[m_Pos.x, m_Pos.y].Id;
			
			Region.Direction l_Direction = l_GameWorld[m_Pos.x, m_Pos.y].direction;
			
			m_Image.sprite = MapSpritesData.GetInstance().tileSprite(l_ID);
			
			m_Image.transform.rotation = Quaternion.Euler (0, 0, DirectionToEuler(l_Direction));
			
			m_Image.color = new Color(1, 1, 1, 1);
			
		}
		
		/// <summary>
		/// Each direction step is a quarter turn clockwise, so a direction whose integer value is 2
		/// gives -180 degrees about z.
		/// </summary>
		private float DirectionToEuler(Region.Direction p_TileDirection){
			
			return -(int) p_TileDirection * 90;
		}
		
		public Vector2 GetWorldPosition() {
			MapCreator l_MapCreator = Env.GetInstance().mapCreator;
			float l_TileWidth = l_MapCreator.tileWidth;
			float l_TileHeight= l_MapCreator.tileHeight;
			
			// With 100-unit tiles, cell (2, 3) gives (50 + 200, -50 - 300) = (250, -350); y
			// decreases as the row number grows.
			Vector2 l_WorldPos = new Vector2(startPosition.x + m_Pos.x * l_TileWidth,
													  startPosition.y - m_Pos.y * l_TileHeight);
			
			return l_WorldPos;
		}
		
	}
}
