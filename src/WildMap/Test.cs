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

            float this_mapWidth = mapCreator.width;
            float this_mapHeight = mapCreator.height;

            Vector2 mappedPosition = new Vector2(position.x / l_WorldWidth * this_mapWidth, position.z / l_WorldHeight*this_mapHeight);

            mappedPosition.x -= this_mapWidth / 2f;
            mappedPosition.y -= this_mapHeight / 2f;
            
            return mappedPosition;
        }
    }
}
