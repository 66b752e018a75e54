/*
 * Each frame moves the player marker to the map position of the player's world position, then
 * uncovers the tile the world manager reports the player standing on. It depends on IconsCreator
 * and MapCreator having registered with Env, and on the player icon and the tile grid already
 * being built.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WildMap{
	public class MapController : MonoBehaviour {
		
		
		private Vector3 m_PlayerPos;


		// Use this for initialization
		void Start () {
		
		
		
		
		}
		
		// Update is called once per frame
		void Update () {

			GetCurrentPlayerPosition();
			ShowPlayersTile();

		}
		/// <summary>
		/// convert real player2d position to map icon position
		/// </summary>
		public void GetCurrentPlayerPosition(){
			
			IconsCreator l_IconsCreator = Env.GetInstance().iconsCreator;
			
			m_PlayerPos = GUICanvasSoul.Instance.PlayerObject.transform.position;
			
			// Takes the first icon as the player marker, which holds because CreatePlayerIcons adds
			// the player icon first.
			GameObject l_Player = l_IconsCreator.tObjects[0].mapObject;
			
			RectTransform l_RTransform = l_Player.GetComponent<RectTransform>();
			l_RTransform.transform.localPosition = l_IconsCreator.GetMapPosition(m_PlayerPos);

		}
		
		/// <summary>
		/// Shows the player's current location on the tile
		/// </summary>
		public void ShowPlayersTile() {
			
			AdapterWorldManager l_WorldManager = AdapterWorldManager.GetInstance();
			WorldGeneration.Vector2i l_CurrPos = l_WorldManager.playerCurrPos;
			

			MapCreator l_MapCreator = Env.GetInstance().mapCreator;
			GameMap l_GameMap = l_MapCreator.gameMap;
			
			int l_X = l_CurrPos.x;
			int l_Y = l_CurrPos.y;
			
			ShowTile(l_X, l_Y);
		}
		
		private void ShowTile(int x, int y)
		{
			if (x < 0 || y < 0) { return;	}
			
			MapCreator l_MapCreator = Env.GetInstance().mapCreator;
			GameMap l_GameMap = l_MapCreator.gameMap;

			// Because is_Opened is set before InitMapTile, each tile loads its sprite only once,
			// and later frames on the same tile return here.
			if (l_GameMap[x, y].is_Opened) return;
			
			l_GameMap[x, y].is_Opened = true;
			l_GameMap[x, y].InitMapTile();
			
		}
		
	}

}
