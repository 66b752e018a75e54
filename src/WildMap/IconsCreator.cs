/*
 * Creates the player marker on the map and converts world positions into map positions. Awake
 * registers the component with Env. Start adds the player's TObject, with a background and the
 * player sprite, as the first entry of tObjects, and MapController then moves it every frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WildMap{
	public class IconsCreator : MonoBehaviour {

		[SerializeField] private GameObject iconsContainer;
		
		private List < TObject > m_TObjects = new List<  TObject >();
		
		public List<TObject> tObjects{
			
			get { return m_TObjects;}
		}
		
		
		// Use this for initialization
		void Awake(){
			
			Env l_Enviroment = Env.GetInstance();
			
			l_Enviroment.iconsCreator = this;
			
		}
		
		private void Start () {
			
			CreatePlayerIcons();
		
		}
		
		private Vector3 m_PlayerPos;
		
		public void CreatePlayerIcons() {
			
			
			Sprite l_PlayerSprite = MapSpritesData.GetInstance().playerSprite;
			
			
			Vector3 l_PlayerPos = GUICanvasSoul.Instance.PlayerObject.transform.position;
			
			TObject l_PlayerObject = new TObject("Player", GetMapPosition(l_PlayerPos), iconsContainer.transform);
			
			l_PlayerObject.AddBackground();
			l_PlayerObject.AddMapIcon(l_PlayerSprite);
			
			
			m_TObjects.Add(l_PlayerObject);
			
		}
		
		/// <summary>
		/// Scales the world x and z by the ratio of map size to world size, then subtracts half the
		/// map size so the map centre becomes zero. For a world of 10 tiles of width 10 and a map
		/// 1000 wide, x = 25 gives 250 - 500 = -250. Before CreateMap runs the map size is 0, so
		/// every point maps to zero.
		/// </summary>
		public Vector2 GetMapPosition(Vector3 position){
			
			AdapterWorldManager l_WorldManager = AdapterWorldManager.GetInstance();
			
			float l_WorldSizeHor = l_WorldManager.horizontalTileCount * l_WorldManager.tileWidth;
			float l_WorldSizeVert = l_WorldManager.verticalTileCount * l_WorldManager.tileHeight;
			
			MapCreator l_MapCreator = Env.GetInstance().mapCreator;
			float l_MapWidth = l_MapCreator.width;
			float l_MapHeight = l_MapCreator.height;
			
			Vector2 l_Vector2 = new Vector2((position.x / l_WorldSizeHor) * l_MapWidth,
												 (position.z / l_WorldSizeVert)* l_MapHeight);
			
			l_Vector2.x -= l_MapWidth/2;
			l_Vector2.y -= l_MapHeight/2;
			
			return l_Vector2;
		}
	}
}
