/*
 * Assembles the map window and connects the game world to the scroll view. Awake draws the frame
 * and then creates the scroll view, the zoom slider and the close button. Start sets the slider,
 * initializes the view, adds the player icon and one icon per building, and subscribes to the
 * canvas close event. Zoom flows one way: keys, the wheel and the buttons change the slider, and
 * the slider's change listener passes its value to the view. Icon positions are converted from
 * world coordinates into offsets inside a map tile, and Update repeats this conversion for the
 * player each frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WorldGeneration;
using UnityEngine.Networking;

namespace Map
{
    public class MapWindow : MonoBehaviour, ButtonExtended.IButtonListener
    {
        private enum ButtonId
        {
            Close,
            ZoomIn,
            ZoomOut,
        }

        private Transform m_Transform;
        private MapScrollView m_MapScrollView;
        private Slider m_SliderScale;
        private AdapterWorldManager m_AdapterWorld;
        private Vector2 m_SetSize = new Vector2(10, 10);
        private Vector2 m_IconSize = new Vector2(40, 40);

        private void Awake()
        {
            m_AdapterWorld = AdapterWorldManager.GetInstance();

            m_Transform = GetComponent<Transform>();

            Image titleBg = UITools.CreateImage(m_Transform, new Rect(0f, 338f, 1050f, 100f));
            titleBg.sprite = Resources.Load<Sprite>("Textures/Interface/main_head");
            titleBg.type = Image.Type.Sliced;
            titleBg.name = "titleBg";

            Text titleText = UITools.CreateLabel(m_Transform, new Rect(0f, 340f, 1050, 90f), "MAP", 45);
            titleText.name = "titleText";
            titleText.font = Resources.Load<Font>("Fonts/Brandon_reg");

            Image bg_img = UITools.CreateImage(m_Transform, new Rect(0, -49f, 945, 572));
            bg_img.name = "bg_img";
            bg_img.color = new Color(0, 0, 0, 0.8f);

            Image bg_win = UITools.CreateImage(m_Transform, new Rect(0f, -47f, 1050f, 671f));
            bg_win.color = new Color(0, 0, 0, 0.6f);

            // Order matters here: the scroll view must exist before the slider, because the
            // slider's listener writes to the view.
            CreateMapScroll();
            CreateSlider();
            CreateButtons();
        }

        private void Start()
        {
            // When the slider's value changes, its event passes 1 to the view, which sets the
            // target scale to 2 and starts easing.
            m_SliderScale.value = 1f;
            // Initialize needs the size and world that CreateMapScroll set during Awake.
            m_MapScrollView.Initialize();
            // Both branches create the local player's icon; the multiplayer branch also logs each
            // player's transport name first.
            if (MultiplayerWindow.instance)
            {
                CreatePlayersIcon();
            }
            else
            {
                CreateMyPlayerIcon();
            }
            // Lets the canvas close this window; OnDestroy removes the handler again.
            GUICanvasSoul.Instance.closeWindowEvent += CloseWindow;
            AddIcons();
        }

        private void AddIcons()
        {
            List<BuildData> buildDatas = AdapterWorldManager.GetInstance().buildDatas;
            foreach (BuildData data in buildDatas)
            {
                // Campfires get no icon. Every other building gets an icon keyed by "Building:"
                // plus its lowercased id, drawn with a texture named after the id.
                if (data.id != "campfire")
                {
                    MapIcon buildIcon = new GameObject("IconBuild").AddComponent<MapIcon>();
                    buildIcon.Init("Building:" + data.id.ToLower());
                    buildIcon.CreateIcon("Textures/Interface/MapWindow/Icons/" + data.id);
                    buildIcon.name = data.id;
                    CreateIconBuild(buildIcon, data);
                }

            }
        }

        private void CreateMyPlayerIcon()
        {
            MapIcon playerImg = new GameObject("PlayerIcon").AddComponent<MapIcon>();
            playerImg.sprite = Resources.Load<Sprite>("Textures/Interface/death_icon");
            playerImg.rectTransform.anchoredPosition = Vector2.zero;
            // The id "player" is the key that Update uses to move this icon every frame.
            playerImg.Init("player");
            playerImg.CreateIcon("Textures/Interface/MapWindow/Icons/playerIcon");
            playerImg.name = "Player";

            // The icon is placed from the player's tile and world position, and the map content is
            // then scrolled so that tile is centered.
            Vector2 realTilePos = new Vector2(m_AdapterWorld.playerCurrPos.x, m_AdapterWorld.playerCurrPos.y);
            Vector3 worldPos = GUICanvasSoul.Instance.PlayerObject.transform.position;
            Vector2 worldPosV2 = new Vector2(worldPos.x, worldPos.z);
            CreateIcon(playerImg, realTilePos, worldPosV2);
            ShowPlayerTile(m_AdapterWorld.playerCurrPos);
        }

        private void CreatePlayersIcon()
        {
            Dictionary<NetworkInstanceId, Transport> playerTransports = MultiplayerWindow.instance.playersTransport;
            foreach(KeyValuePair<NetworkInstanceId, Transport> transports in playerTransports)
            {
                Debug.Log("player: " + transports.Value.name);
            }
            CreateMyPlayerIcon();
        }

        private void ShowPlayerTile(Vector2i p_PlayerTilePos)
        {
            float tileSize = m_MapScrollView.defaultSizeTile.x;
            // Worked example with 100-unit tiles on a 10x10 map: the center is (500, 500), and
            // player tile (2, 3) has its center at (250, 350). The content is offset by (250, 150)
            // times the current move scale, which puts that tile at the viewport center.
            Vector2i centerPos = new Vector2i(AdapterWorldManager.GetInstance().horizontalTileCount / 2, AdapterWorldManager.GetInstance().verticalTileCount / 2);
            centerPos *= tileSize;
            Vector2i playerCurrPos = p_PlayerTilePos * tileSize;
            playerCurrPos.x += (int)(tileSize / 2);
            playerCurrPos.y += (int)(tileSize / 2);
            Vector2 diff = (centerPos - playerCurrPos).ToVector2();
            diff *= m_MapScrollView.moveScale;
            m_MapScrollView.content.anchoredPosition = diff;
        }

        private void CreateIcon(MapIcon img, Vector2 tileGridPosition, Vector2 worldPosition)
        {
            Vector3 tilePos = m_AdapterWorld.gameWorld[(int)tileGridPosition.x, (int)tileGridPosition.y].worldTile.transform.position;
            Vector2 tilePosV2 = new Vector2(tilePos.x, tilePos.z);
            Vector2 diff = tilePosV2 - worldPosition;
            // The world distance from the tile's position to the point is divided by the tile's
            // width or height, then negated and scaled by the map tile size. A tile at x 50, a
            // player at x 60 and a tile width of 20 give -0.5 and an icon offset of 50; both axes
            // use the tile's x size.
            Vector2 localPosition = new Vector2(diff.x / m_AdapterWorld.tileWidth, diff.y / m_AdapterWorld.tileHeight);
            Vector2 iconLocalPosition = new Vector2(-m_MapScrollView.defaultSizeTile.x * localPosition.x, -m_MapScrollView.defaultSizeTile.x * localPosition.y);

            m_MapScrollView.AddIcon(img, tileGridPosition, iconLocalPosition);
        }

        /// <summary>
        /// Same conversion as CreateIcon, except the tile position and grid cell come from the
        /// building data instead of the game world.
        /// </summary>
        private void CreateIconBuild(MapIcon img, BuildData data)
        {
            Vector2 tilePosV2 = new Vector2(data.worldTilePos.x, data.worldTilePos.z);
            Vector2 worldPosV2 = new Vector2(data.position.x, data.position.z);
            Vector2 diff = tilePosV2 - worldPosV2;
            Vector2 localPosition = new Vector2(diff.x / m_AdapterWorld.tileWidth, 
                diff.y / m_AdapterWorld.tileHeight);
            Vector2 iconLocalPosition = new Vector2(-m_MapScrollView.defaultSizeTile.x * localPosition.x, 
                -m_MapScrollView.defaultSizeTile.x * localPosition.y);

            m_MapScrollView.AddIcon(img, data.tileSeedPos.ToVector2(), iconLocalPosition);
        }

        /// <summary>
        /// Repeats CreateIcon's conversion for an icon that already exists, reparenting it if the
        /// player has moved to another tile.
        /// </summary>
        private void UpdateIconPos(string iconId, Vector2 tileGridPosition, Vector2 worldPosition)
        {
            Vector3 tilePos = m_AdapterWorld.gameWorld[(int)tileGridPosition.x, (int)tileGridPosition.y].worldTile.transform.position;
            Vector2 tilePosV2 = new Vector2(tilePos.x, tilePos.z);
            Vector2 diff = tilePosV2 - worldPosition;
            Vector2 localPosition = new Vector2(diff.x / m_AdapterWorld.tileWidth, diff.y / m_AdapterWorld.tileHeight);
            Vector2 iconLocalPosition = new Vector2(-m_MapScrollView.defaultSizeTile.x * localPosition.x, -m_MapScrollView.defaultSizeTile.x * localPosition.y);

            m_MapScrollView.IconUpdatePosition(iconId, tileGridPosition, iconLocalPosition);
        }

        private Vector2 GetLocalPositionIcon(Vector2 value)
        {
            return new Vector2(0,0);
        }

        private void CreateMapScroll()
        {
            m_MapScrollView = MapScrollView.Create(m_Transform);
            m_MapScrollView.gameWorld = m_AdapterWorld.gameWorld;
            
            // The rect is in the parent's space and places the view inside the dark background
            // drawn in Awake.
            m_MapScrollView.rect = new Rect(4f, -52f, 938f, 567f);
            // Must be set before Initialize, which sizes the grids and fills the tile arrays from
            // this count.
            m_MapScrollView.sizeMap = new Vector2i(m_AdapterWorld.gameWorld.HorizontalCount, m_AdapterWorld.gameWorld.VerticialCount);
        }

        private void CreateSlider()
        {
            m_SliderScale = (Instantiate(Resources.Load("Prefabs/UI/MapWindow/Slider"), new Vector2(0f, 0f), Quaternion.identity) as GameObject).GetComponent<Slider>();
            m_SliderScale.transform.SetParent(m_Transform);
            m_SliderScale.transform.localScale = Vector3.one;

            RectTransform rectTransform = m_SliderScale.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(0, -380);
            rectTransform.sizeDelta = new Vector2(280, 40);
            m_SliderScale.handleRect.sizeDelta = new Vector2(45, 0);

            // The slider's float argument is ignored, because SliderListener reads the value from
            // the slider itself.
            m_SliderScale.onValueChanged.AddListener((float a) => { SliderListener(); });
        }

        public void SliderListener()
        {
            m_MapScrollView.valueScaleItems = m_SliderScale.value;
        }

        private void CreateButtons()
        {
            ButtonExtended.SimpleButton closeButton = UITools.CreateSimpleButton(m_Transform, new Rect(477f, 338f, 100f, 100f), 
                Singleton<SpritesCollection>.GetInstance().GetSprite("map_btn_close"));
            closeButton.listener = this;
            // The id routes clicks through OnClickButton below.
            closeButton.id = (int)ButtonId.Close;
        }

        void ButtonExtended.IButtonListener.OnClickButton(int theId)
        {
            // The zoom cases change the slider by 0.2, so its change listener rescales the map
            // while the slider keeps the value within its own range.
            ButtonId buttonId = (ButtonId)theId;
            switch (buttonId)
            {
                case ButtonId.Close:
                    CloseWindow(string.Empty);
                    break;
                case ButtonId.ZoomIn:
                    m_SliderScale.value += 0.2f;
                    break;
                case ButtonId.ZoomOut:
                    m_SliderScale.value -= 0.2f;
                    break;
            }
        }

        private void Update()
        {
            // Keypad keys step the zoom by 0.1, and the wheel adds its axis value. Each goes
            // through the slider, so the slider's limits apply.
            if (Input.GetKeyDown(KeyCode.KeypadMinus))
            {
                m_SliderScale.value -= 0.1f;
            } else if (Input.GetKeyDown(KeyCode.KeypadPlus))
            {
                m_SliderScale.value += 0.1f;
            }

            float scroll = Input.GetAxis("Mouse ScrollWheel");
            if (scroll != 0)
            {
                m_SliderScale.value += scroll;
            }
            
            // The player's icon is recalculated every frame from the player's current tile and
            // world position.
            Vector2 realTilePos = new Vector2(m_AdapterWorld.playerCurrPos.x, m_AdapterWorld.playerCurrPos.y);
            Vector3 worldPos = GUICanvasSoul.Instance.PlayerObject.transform.position;
            Vector2 worldPosV2 = new Vector2(worldPos.x, worldPos.z);
            UpdateIconPos("player", realTilePos, worldPosV2);
        }

        private void OnDestroy()
        {
            // Matches the subscription made in Start, so the canvas stops calling a destroyed
            // window.
            GUICanvasSoul.Instance.closeWindowEvent-= CloseWindow;
        }

        public void CloseWindow(string id)
        {
            // Tells the canvas the map has closed, then destroys this window together with its
            // child scroll view and slider.
            GUICanvasSoul.Instance.CloseWindow("map");
            Destroy(gameObject);
        }
    }
}
