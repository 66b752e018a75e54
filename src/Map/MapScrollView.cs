/*
 * Builds and drives the scrollable map: a zoomable grid of tile images with a matching grid of
 * empty anchors that hold icons. The owner sets sizeMap and gameWorld before calling Initialize.
 * Initialize creates both grids under the scroll content, paints every tile black, and then
 * reveals the player's open tiles. Each frame Update eases the content scale toward the zoom
 * target, fades newly revealed tiles from transparent to opaque, and re-checks the open tiles.
 * Icons are kept by id so they can later be moved to another tile anchor and rescaled when the
 * zoom changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using WorldGeneration;

namespace Map
{
    public class MapScrollView : ScrollRect, IPointerDownHandler
    {
        /// <summary>
        /// Tiles already revealed once. The list is static, so it outlives this view, and a tile
        /// seen in an earlier map window is shown opaque at once instead of fading in again.
        /// </summary>
        private static List<Vector2i> s_ViewedTiles = new List<Vector2i>();

        private RectTransform m_RectTransform;
        /// <summary>
        /// Side of one tile in content units. The content and both holders are sized as this times
        /// the tile count, so 10x8 tiles give 1000x800.
        /// </summary>
        private Vector2 m_DefaultSizeTile = new Vector2(100f, 100f);
        private Vector2 m_SizeTileMap;
        private WorldGeneration.GameWorld m_GameWorld;

        /// <summary>
        /// True while Update is still easing the content scale toward m_MoveScale. A pointer press
        /// stops the easing at whatever scale the content has reached.
        /// </summary>
        private bool m_IsScaling;
        private float m_SpeedScale = 10f;
        /// <summary>
        /// Target content scale, which valueScaleItems sets to 1 plus the slider value.
        /// </summary>
        private float m_MoveScale = 1f;
        private Image[,] m_MapTiles;
        private RectTransform[,] m_IconTiles;
        private Dictionary<string, MapIcon> m_MapIcons = new Dictionary<string, MapIcon>();

        private ItemsHolder m_MapHolder;
        private ItemsHolder m_IconHolder;

        private Vector3 m_MousePosOffsetCenter;

        /// <summary>
        /// Tile images whose alpha Update is still raising toward 1. A tile leaves this list once
        /// it is opaque.
        /// </summary>
        private List<Image> m_CurrentAnimTiles = new List<Image>();

        /// <summary>
        /// Scale applied to every icon. It shrinks as the zoom grows, so the product of content
        /// scale and icon scale stays near 2 across slider values 0 to 1.
        /// </summary>
        private Vector2 m_IconScale = Vector2.one;

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            m_IsScaling = false;
        }

        /// <summary>
        /// Allocates both tile arrays. It must be set before Initialize, which fills the arrays and
        /// sizes the grids from this value.
        /// </summary>
        public Vector2i sizeMap { set
            {
                m_SizeTileMap = new Vector2(value.x, value.y);
                m_MapTiles = new Image[value.x, value.y];
                m_IconTiles = new RectTransform[value.x, value.y];
            }
        }

        /// <summary>
        /// Places and sizes this view's own RectTransform: x and y go to anchoredPosition, and
        /// width and height go to sizeDelta.
        /// </summary>
        public Rect rect { set
            {
                RectTransform rectTrans = GetComponent<RectTransform>();
                rectTrans.anchoredPosition = new Vector2(value.x, value.y);
                rectTrans.sizeDelta = new Vector2(value.width, value.height);
            }
        }

        public WorldGeneration.GameWorld gameWorld
        {
            set { m_GameWorld = value; }
        }

        public float valueScaleItems
        {
            set {
                m_IsScaling = true;
                // The range check reads the current target before it is replaced. A slider value
                // of 1 makes the target 2 and the icon scale 1; a value of 0.5 makes both 1.5.
                if (m_MoveScale <= 2f && m_MoveScale > 0.5f)
                {
                    m_MoveScale = 1f + value;
                    m_IconScale = new Vector2(2f - value, 2f - value);
                    foreach (KeyValuePair<string, MapIcon> icon in m_MapIcons)
                    {
                        icon.Value.transform.localScale = m_IconScale;
                    }
                }
            }
        }

        public Vector2 defaultSizeTile
        {
            get { return m_DefaultSizeTile; }
        }

        public float moveScale
        {
            get { return m_MoveScale; }
        }

        public static MapScrollView Create(Transform holder)
        {
            // Loads the prefab from Resources and returns its MapScrollView component. The caller
            // still has to set the size, world and rect before calling Initialize.
            MapScrollView scrollView = (Instantiate(Resources.Load("Prefabs/UI/MapWindow/MapScrollView")) as GameObject).GetComponent<MapScrollView>();
            scrollView.transform.SetParent(holder);
            return scrollView;
        }

        protected override void Awake()
        {
            base.Awake();
            // Zero sensitivity turns off ScrollRect's own wheel scrolling, which leaves the wheel
            // to MapWindow's zoom handling.
            scrollSensitivity = 0f;
            m_RectTransform = GetComponent<RectTransform>();
        }

        public void Initialize()
        {
            // Centered pivot and anchors make anchoredPosition the content's offset from the
            // viewport center, which ShowPlayerTile relies on.
            content.pivot = new Vector2(0.5f, 0.5f);
            content.anchorMin = new Vector2(0.5f, 0.5f);
            content.anchorMax = new Vector2(0.5f, 0.5f);
            content.sizeDelta = new Vector2(m_DefaultSizeTile.x * m_SizeTileMap.x, m_DefaultSizeTile.y * m_SizeTileMap.y);
            // The content starts at double scale, and Update later eases it toward m_MoveScale
            // whenever the zoom changes.
            content.localScale = new Vector3(2f, 2f, 0f);
            m_MapHolder = CreateHolders();
            m_IconHolder = CreateHolders();
            WorldEnvironmentSystem weSystem = WorldEnvironmentSystem.GetInstance();
            // Rows run from the top y downward because the grid places children left to right and
            // top to bottom, so row y = height-1 lands at the top of the map.
            for (int y = (int)m_SizeTileMap.y - 1; y >= 0; y--)
            {
                for (int x = 0; x < m_SizeTileMap.x; x++)
                {
                    Image img = UITools.CreateImage(null, new Rect(0f, 0f, m_DefaultSizeTile.x, m_DefaultSizeTile.y));
                    img.name = x + " - " + y;
                    img.sprite = Resources.Load<Sprite>(m_GameWorld[x, y].mapImagePath);
                    // Each step of direction turns the tile a quarter turn clockwise; a value of 2
                    // gives -180 degrees.
                    float angle = -(int)m_GameWorld[x, y].direction * 90;
                    img.transform.rotation = Quaternion.Euler(0,0,angle);
                    m_MapTiles[x, y] = img;

                    // Each tile gets an empty anchor in the icon holder. Both holders share size
                    // and column count, so m_IconTiles[x, y] sits over m_MapTiles[x, y], and icons
                    // draw above tiles because that holder was created later.
                    RectTransform iconImg = new GameObject("Icon").AddComponent<RectTransform>();
                    iconImg.gameObject.AddComponent<LayoutElement>();
                    iconImg.anchoredPosition = Vector2.zero;
                    iconImg.SetParent(m_IconHolder.holderRectTrans);
                    iconImg.localScale = Vector3.one;

                    m_IconTiles[x, y] = iconImg;

                    AddTileImage(img);
                }
            }

            // Runs only after every tile exists, since it indexes m_MapTiles by the open
            // positions.
            ShowPlayerOpenTiles();
        }

        /// <summary>
        /// Queues a tile to fade in and marks it as seen. The tile keeps its current alpha, so the
        /// fade is visible only if that alpha is below 1.
        /// </summary>
        public void AddOpenTile(Vector2i tilePos)
        {
            Image findedTile = m_MapTiles[tilePos.x, tilePos.y];
            m_CurrentAnimTiles.Add(findedTile);
            s_ViewedTiles.Add(tilePos);
        }

        /// <summary>
        /// Called from Initialize and on every frame. A tile seen for the first time is made
        /// transparent white and queued to fade in, a tile seen before that is not fading is set
        /// opaque white, and tiles that are not open stay black.
        /// </summary>
        private void ShowPlayerOpenTiles()
        {
            List<Vector2i> tiles = AdapterWorldManager.GetInstance().playerOpenTiles;
            for (int i = 0; i < tiles.Count; i++)
            {
                Image findedTile = m_MapTiles[tiles[i].x, tiles[i].y];
                // A linear search of the seen list, so each frame costs open tiles times seen
                // tiles.
                bool visited = false;
                foreach (Vector2i viewedTile in s_ViewedTiles)
                {
                    if (viewedTile == tiles[i])
                    {
                        visited = true;
                        break;
                    }
                }
                if (!visited)
                {
                    findedTile.color = new Color(1, 1, 1, 0);
                    m_CurrentAnimTiles.Add(findedTile);
                    s_ViewedTiles.Add(tiles[i]);
                }
                else if (!m_CurrentAnimTiles.Contains(findedTile))
                {
                    findedTile.color = new Color(1, 1, 1, 1);
                }
            }
        }

        /// <summary>
        /// Sets every active tile to opaque white at once, without fading.
        /// </summary>
        private void ShowActiveTiles()
        {
            List<Vector2i> tiles = AdapterWorldManager.GetInstance().activeTiles;
            for (int i = 0; i < tiles.Count; i++)
            {
                Image findedTile = m_MapTiles[tiles[i].x, tiles[i].y];
                findedTile.color = Color.white;
            }
        }

        /// <summary>
        /// A generated holder object with a grid layout. As a struct it is copied on return, but
        /// every copy refers to the same RectTransform and grid components.
        /// </summary>
        private struct ItemsHolder
        {
            public RectTransform holderRectTrans { get; set; }
            public GridLayoutGroup grid { get; set; }

            public void Init()
            {
                holderRectTrans = new GameObject("Holder").AddComponent<RectTransform>();
                grid = holderRectTrans.gameObject.AddComponent<GridLayoutGroup>();
            }
        }

        /// <summary>
        /// Creates a holder under the content that is the size of the whole map. It has one grid
        /// column per map column, so children wrap into rows of the map's width.
        /// </summary>
        private ItemsHolder CreateHolders()
        {
            var itemsholder = new ItemsHolder();
            itemsholder.Init();
            itemsholder.holderRectTrans.SetParent(content.transform);
            itemsholder.holderRectTrans.anchoredPosition = Vector2.zero;
            itemsholder.holderRectTrans.sizeDelta = new Vector2(m_DefaultSizeTile.x * m_SizeTileMap.x, m_DefaultSizeTile.y * m_SizeTileMap.y);
            itemsholder.holderRectTrans.localScale = Vector2.one;
            itemsholder.grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            itemsholder.grid.constraintCount = (int)m_SizeTileMap.x;
            itemsholder.grid.childAlignment = TextAnchor.MiddleCenter;
            return itemsholder;
        }

        private void Update()
        {
            if (m_IsScaling)
            {
                Vector3 targetScale = new Vector3(m_MoveScale, m_MoveScale);

                // Each frame closes a fraction of the remaining gap equal to twice the frame time,
                // so the scale approaches the target with no fixed duration. The easing stops once
                // the squared distance drops below 0.001.
                content.transform.localScale = Vector2.Lerp(content.transform.localScale, targetScale, Time.deltaTime * 2);
                if ((content.transform.localScale - targetScale).sqrMagnitude < 0.001f)
                {
                    m_IsScaling = false;
                }
            }

            for (int i = 0; i < m_CurrentAnimTiles.Count; i++)
            {
                Image img = m_CurrentAnimTiles[i];
                // Alpha rises by 0.4 per second, so a tile fades in fully in 2.5 seconds.
                img.color = new Color(img.color.r, img.color.g, img.color.b, Mathf.MoveTowards(img.color.a, 1, Time.deltaTime * 0.4f));
                if (img.color.a == 1f)
                {
                    m_CurrentAnimTiles.Remove(m_CurrentAnimTiles[i]);
                }
            }
            // Re-run every frame so that tiles opened while the map is showing are picked up.
            ShowPlayerOpenTiles ();
            Debug.Log("Content localScale: " + content.localScale);
        }

        /// <summary>
        /// Parents the icon to its tile's anchor and offsets it by localPosition inside that
        /// anchor. The id is the key for later moves, and Dictionary.Add throws if that id is
        /// already present.
        /// </summary>
        public void AddIcon(MapIcon item, Vector2 gridPosition, Vector2 localPosition)
        {
            RectTransform parent = m_IconTiles[(int)gridPosition.x, (int)gridPosition.y];
            item.transform.SetParent(parent.transform);
            item.transform.localScale = new Vector2(1f, 1f);
            item.rectTransform.sizeDelta = new Vector2(18f, 18f);
            item.rectTransform.anchoredPosition = localPosition;
            m_MapIcons.Add(item.id, item);
        }

        /// <summary>
        /// Moves an icon already added under this id to another tile anchor and reapplies the
        /// current icon scale after reparenting. The dictionary indexer throws if the id was never
        /// added.
        /// </summary>
        public void IconUpdatePosition(string idIcon, Vector2 tileGridPosition, Vector2 localPosition)
        {
            RectTransform parent = m_IconTiles[(int)tileGridPosition.x, (int)tileGridPosition.y];
            m_MapIcons[idIcon].transform.SetParent(parent);
            m_MapIcons[idIcon].transform.localScale = m_IconScale;
            m_MapIcons[idIcon].rectTransform.anchoredPosition = localPosition;
        }

        private void AddTileImage(Image item)
        {
            // Tiles start opaque black, so unrevealed parts of the map show as dark squares until
            // ShowPlayerOpenTiles recolors them.
            item.color = new Color(0f, 0f, 0f, 1f);
            item.gameObject.AddComponent<LayoutElement>();
            item.rectTransform.anchoredPosition = Vector2.zero;
            // Child order in the map holder follows Initialize's loop, and that order sets each
            // tile's row and column in the grid.
            item.transform.SetParent(m_MapHolder.holderRectTrans);
            item.transform.localScale = Vector3.one;
        }
    }
}
