/*
 * Places the player's marker on the map when the scene starts, converting the player's world
 * position to map-container coordinates.
 */
using UnityEngine;

namespace WildMap
{
    public class Test : MonoBehaviour {
        [SerializeField] GameObject iconsContainer;
        void Start ()
        {
            Sprite l_Icon = Singleton<MapSpritesData>.GetInstance().playerSprite;
            Vector3 l_PlayerPosition = GUICanvasSoul.Instance.PlayerObject.transform.position;

            TObject l_Object = new TObject("Player", GetMapPosition(l_PlayerPosition), iconsContainer.transform);
            l_Object.AddBackground();
            l_Object.AddMapIcon(l_Icon);


        }
        void Update () {
	
	    }

        public Vector2 GetMapPosition(Vector3 position)
        {
            
            AdapterWorldManager l_AdapterWorldManager = Singleton<AdapterWorldManager>.GetInstance();
            float l_WorldWidth = l_AdapterWorldManager.horizontalTileCount * l_AdapterWorldManager.tileWidth;
            float l_WorldHeight = l_AdapterWorldManager.verticalTileCount * l_AdapterWorldManager.tileHeight;

            MapCreator mapCreator = Singleton<Env>.GetInstance().mapCreator;

            float l_MapWidth = mapCreator.width;
            float l_MapHeight = mapCreator.height;

            // World x and z are scaled to the map's width and height, then shifted by half the
            // map, so the world origin maps to the map's corner and the world centre maps to 0,0.
            // Example: 100 tiles of width 10 give 1000 world units; with a map width of 500, x =
            // 250 becomes 125 − 250 = −125.
            Vector2 mappedPosition = new Vector2(position.x / l_WorldWidth * l_MapWidth, position.z / l_WorldHeight*l_MapHeight);

            mappedPosition.x -= l_MapWidth / 2f;
            mappedPosition.y -= l_MapHeight / 2f;
            
            return mappedPosition;
        }
    }
}
