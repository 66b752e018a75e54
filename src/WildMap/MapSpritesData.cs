/*
 * Loads and holds the sprites the map draws: the player and death icons, one tile sprite per tile
 * data asset, and a fixed set of build icons. All three loads run in the constructor, each in its
 * own try block, so a failure in one is logged and the others still load.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WildMap{
	public class MapSpritesData :Singleton<MapSpritesData>{

		private const string m_TilePathFile = "Data/WorldGeneration/Tiles/Bson";
		private const string m_BuildIconsPathFile = "Textures/Interface/MapWindow/Icons/";
		

		Sprite m_PlayerSprite;
		Sprite m_DeathSprite;

		Dictionary < string, Sprite > m_TilesSprites = new Dictionary < string, Sprite >();
		Dictionary < string, Sprite > m_BuildIconsSprites = new Dictionary < string, Sprite >();

		
		public MapSpritesData(){
			
			loadPlayerSprites();
			
			loadTilesSprites();
			
			loadBuildIconsSprites();
			
		}
		
		public Sprite tileSprite(string id){
			
			// An id with no entry throws KeyNotFoundException. The ids come from the tile asset
			// names loaded below.
			return m_TilesSprites[id];
		}
		
		public Sprite buildIconsSprite(string id){
			
			return m_BuildIconsSprites[id];
		}

		public Sprite playerSprite{
			get { return m_PlayerSprite; }
		}

		public Sprite deathSprite{
			get { return m_DeathSprite; }
		}

		//create sprites from resource texture file
		public void loadPlayerSprites(){
			
			try{
				m_PlayerSprite = Resources.Load <Sprite>("Textures/Interface/MapWindow/Icons/playerIcon");
				m_DeathSprite = Resources.Load <Sprite>("Textures/Interface/death_icon");
			}
			
			catch{
				Debug.LogError("Cant parse player sprites");
			}
				
		}
		
		//create sprites from resource texture file
		public void loadTilesSprites(){
		
			try{
			
			// Every TextAsset in the tile data folder names a tile, and the sprite with the same
			// name is loaded from Textures/Map, so an asset named X pairs with the sprite
			// Textures/Map/X.
			TextAsset[] l_TextAssets = Resources.LoadAll< TextAsset>(m_TilePathFile);
					
					for (int i = 0; i < l_TextAssets.Length; i++){
					
						string l_TextName = l_TextAssets[i].name;
						
						Sprite l_TSprite = Resources.Load<Sprite>("Textures/Map/" + l_TextName);
						
						// Two assets with the same name make Add throw; the catch then logs the
						// error and the remaining assets are not loaded.
						m_TilesSprites.Add(l_TextName, l_TSprite);
						
					}
			}
			
			catch{
				Debug.LogError("Cant parse tiles sprites");
			}
			
		}
		
		public void loadBuildIconsSprites(){
			
			try{
			
				m_BuildIconsSprites.Add("airplane_icon",  Resources.Load<Sprite>("Textures/Interface/MapWindow/Icons/Airplane_Icon"));
				m_BuildIconsSprites.Add("campfire", Resources.Load<Sprite>("Textures/Interface/MapWindow/Icons/Campfire"));
				m_BuildIconsSprites.Add("shelter", Resources.Load<Sprite>("Textures/Interface/MapWindow/Icons/Shelter"));
				m_BuildIconsSprites.Add("tailofplane_icon", Resources.Load<Sprite>("Textures/Interface/MapWindow/Icons/TailofPlane_Icon"));
				m_BuildIconsSprites.Add("workshop",  Resources.Load<Sprite>("Textures/Interface/MapWindow/Icons/Workshop"));
				
			}
			
			catch{
				Debug.LogError("Cant parse build sprites");
			}
		}
		
		
	}
}
