/*
 * Builds, loads and streams a tile grid held in a GameWorld, and tracks which tiles the player has
 * visited. Before Start runs, a caller sets worldInitCommand. For a load it also calls Loading,
 * which fills the grid and m_ActiveTiles. Start then either generates the grid or shows the saved
 * active tiles, and starts the DrawingTiles coroutine unless a MultiplayerWindow instance exists.
 * Generation fills cells in a fixed order: two outer "Bound" rings, two borderline rings, the
 * start region, the other regions at random positions, then random simple tiles in every cell
 * still empty. The coroutine polls the player, keeps the current tile and up to three neighbours
 * shown, hides the rest and records visited tiles. Each change of currTilePos runs quest checks
 * and swaps tile effects on the player.
 */
using Bson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using WorldGeneration;
using Random = UnityEngine.Random;

namespace WorldGeneration
{
    public class WorldManager : MonoBehaviour
    {
        /// <summary>
        /// Start switches on this value, but only GenerateWorld and LoadWorld have branches there;
        /// any other value goes to the error log and builds nothing.
        /// </summary>
        public enum WorldInitCommand
        {
            NONE = -1,
            GenerateWorld,
            LoadWorld,
            MpGenerateWorld
        }
        /// <summary>
        /// One cell's tile id and direction. Multiplayer exchanges these as a flat array ordered by
        /// x, then y, with index = x * verticalCount + y.
        /// </summary>
        public struct TileConfig
        {
            public string tileId;
            public int direction;
        }
        #region Singleton

        /// <summary>
        /// Awake runs before Start, so this instance is registered on the AdapterWorldManager
        /// singleton before Start chooses how to build the world.
        /// </summary>
        void Awake()
        {
            Singleton<AdapterWorldManager>.GetInstance().worldManager = this;
        }

        #endregion

        #region private properties
        [SerializeField]
        private float m_TileWidth = 50f;
        [SerializeField]
        private float m_TileHeight = 50f;
        /// <summary>
        /// Start squares this value in place, so after startup it holds the squared radius.
        /// </summary>
        [SerializeField]
        private float m_VisibleRadius;
        [SerializeField]
        private int m_VerticalTileCount = 100;
        [SerializeField]
        private int m_HorizontalTileCount = 100;
        /// <summary>
        /// Ids that InitSimpleTiles picks from at random for every cell left empty. It must be
        /// non-empty when generating, since an empty list makes the index 0 lookup throw.
        /// </summary>
        [SerializeField]
        private List<string> tilesType = new List<string>();
        /// <summary>
        /// InitBorderlineTiles appends "Bound" to this serialized list itself, so every generation
        /// run adds one more entry to it.
        /// </summary>
        [SerializeField]
        private List<string> m_BorderlineTilesType = new List<string>();
        [SerializeField]
        private GameObject tilesContainer;
        [SerializeField]
        [Header("Player properties")]
        private PlayerLogic m_PlayerObject;
        [SerializeField]
        [Header("Start Region Properties")]
        private Vector2i m_StartRegionPos = Vector2i.zero;
        [SerializeField]
        private string m_StartRegionId = string.Empty;
        /// <summary>
        /// Index into the start region's tiles; that tile's grid position, scaled by the tile size
        /// and offset by m_PlayerStartPos, becomes the player's start position.
        /// </summary>
        [SerializeField]
        private int m_RegionStartTile = 0;
        [SerializeField]
        private Vector3 m_PlayerStartPos = Vector3.zero;

        /// <summary>
        /// Must be set from outside before Start; the NONE default makes Start log an error.
        /// </summary>
        private WorldInitCommand m_WorldInitCommand = WorldInitCommand.NONE;
        /// <summary>
        /// Grid positions whose WorldTile is currently shown. Loading fills it from the save, and
        /// DrawingTiles adds and removes entries as the player moves.
        /// </summary>
        private List<Vector2i> m_ActiveTiles = new List<Vector2i>();
        /// <summary>
        /// The tile from the last recorded move. The currTilePos setter compares against it to
        /// detect a move, and CheckEffectsTile removes this tile's effects.
        /// </summary>
        private Vector2i m_PrevTilePos;
		private Vector2i m_currTilePos;
        private GameWorld m_GameWorld;
        /// <summary>
        /// Flat multiplayer tile list, kept by SetMultiplayerGameworld for
        /// GenerateMultiplayerGameworld to read.
        /// </summary>
        private TileConfig[] m_TileConfigs;

        /// <summary>
        /// Visited tiles. AddOpenTile keeps each position only once, and Loading restores them from
        /// the Map save.
        /// </summary>
        private List<Vector2i> m_OpenTiles = new List<Vector2i>();
        private List<BuildData> m_BuildsData = new List<BuildData>();
        #endregion
        #region public properties

        public float tileWidth { get { return m_TileWidth; } }

        public float tileHeight { get { return m_TileHeight; } }

        /// <summary>
        /// Write-only. It must be set or serialized before generation, because InitStartRegion and
        /// DrawingTiles read the player's transform.
        /// </summary>
        public PlayerLogic playerObject
        {
            set { m_PlayerObject = value; }
        }

        public GameWorld gameWorld { get { return m_GameWorld; } }

        public WorldInitCommand worldInitCommand
        {
            set { m_WorldInitCommand = value; }
            get { return m_WorldInitCommand; }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers see and share the coroutine's
        /// changes.
        /// </summary>
        public List<Vector2i> activeTiles { get { return m_ActiveTiles; } }

        /// <summary>
        /// Assigning a tile different from m_PrevTilePos runs CheckQuest, then CheckEffectsTile,
        /// and only then updates m_PrevTilePos. The order matters because CheckEffectsTile removes
        /// the effects of the tile still stored there. Assigning the same tile again does nothing
        /// more.
        /// </summary>
        public Vector2i currTilePos
        {
            get { return m_currTilePos; }
            set
            {
                m_currTilePos = value;
                if (m_PrevTilePos != m_currTilePos)
                {
                    CheckQuest();
                    CheckEffectsTile();
                    m_PrevTilePos = m_currTilePos;
                }
            }
        }

        public List<Vector2i> openTiles { get { return m_OpenTiles; } }

        public List<BuildData> buildsData { get { return m_BuildsData; } }

        #endregion

        // Use this for initialization
        void Start()
        {
            // сделал так, чтобы не расчитывать корень
            m_VisibleRadius *= m_VisibleRadius;

            // выбор варианта генерации или загрузки
            switch (m_WorldInitCommand)
            {
                // Generation pastes the start region and places the player itself.
                case (WorldInitCommand.GenerateWorld):
                    {
                        GenerateWorld();
                        break;
                    }
                // Assumes Loading has already rebuilt the grid and m_ActiveTiles. Each saved
                // active tile is switched to the Fast generate option before it is shown.
                case (WorldInitCommand.LoadWorld):
                    {
                        for (int i = 0; i < m_ActiveTiles.Count; i++)
                        {
                            gameWorld[m_ActiveTiles[i].x, m_ActiveTiles[i].y].generateOption = WorldTile.GenerateOption.Fast;
                            ShowTile(m_ActiveTiles[i].x, m_ActiveTiles[i].y);
                        }
                        break;
                    }
                    default:
                        {
                            Debug.LogError("Command for world generate, not set!");
                        break;
                        }
                }

            // When a MultiplayerWindow instance exists, drawing is left to StartDraw, which
            // GenerateMultiplayerGameworld calls once the grid is filled.
            if (!MultiplayerWindow.instance)
                StartCoroutine(DrawingTiles());

            // Runs after the world is built or loaded, by which point InitStartRegion may already
            // have moved the player.
            CameraMovement.Instance.ResetPosition(true);
        }

		/// <summary>
		/// A tile carrying a questId fast-forwards the quest system to that quest and then clears
		/// the id, so revisiting the tile does not repeat the jump. It also fast-finishes the
		/// tutorial when one exists. Separately, entering any tile whose regionType is Quest sends
		/// a Reached event with that tile's Id, on every visit.
		/// </summary>
		private void CheckQuest()
		{
			var seed = gameWorld[m_currTilePos.x, m_currTilePos.y];

			if (!string.IsNullOrEmpty(seed.questId))
			{
				Singleton<QuestSystem>.GetInstance().SkipQuestsToQuest(seed.questId);
				seed.questId = string.Empty;
                if (Singleton<TutorialSystem>.IsInstance())
                {
                    Singleton<TutorialSystem>.GetInstance().TutorialFastFinish();
                }
			}

            if (seed.regionType == WorldGeneration.Region.RegionType.Quest)
            {
                Singleton<QuestSystem>.GetInstance().NotifyEvent(QuestDependency.DependencyType.Reached, seed.Id);
            }
        }

        /// <summary>
        /// Adds one new effect for each id listed on the current tile, with that tile's WorldTile
        /// object as the caster. It then removes, by id, each effect listed on the previous tile.
        /// Adds run before removes, so an id listed on both tiles goes to RemoveEffect after
        /// AddEffect.
        /// </summary>
        void CheckEffectsTile()
        {
            List<string> tileEffects = gameWorld[m_currTilePos.x, m_currTilePos.y].effectList;

            for (int i = 0; i < tileEffects.Count; i++)
            {
                var caster = gameWorld[m_currTilePos.x, m_currTilePos.y].worldTile.gameObject;
                var effect = Singleton<EffectsSystem>.GetInstance().CreateEffect(tileEffects[i]);
                m_PlayerObject.Stat.effectsController.AddEffect(caster, effect);
            }

            tileEffects = gameWorld[m_PrevTilePos.x, m_PrevTilePos.y].effectList;

            for (int i = 0; i < tileEffects.Count; i++)
            {
                m_PlayerObject.Stat.effectsController.RemoveEffect(tileEffects[i]);
            }
        }


        #region Loading

        /// <summary>
        /// Rebuilds the grid from a save folder. Bounds.byte gives the size, and Tiles/x-y.byte
        /// holds one BSON object per cell under the key "x-y". Regions.byte lists the regions,
        /// ActiveTiles.byte the shown tiles and Map.byte the visited tiles. It only fills data;
        /// Start with LoadWorld then shows the active tiles. Active and open tiles are appended to
        /// the existing lists.
        /// </summary>
        public void Loading(string p_WorldSavePath)
        {
            DateTime time = DateTime.Now;
            BSONObject simpleBSON = SimpleBSON.Load(File.ReadAllBytes(p_WorldSavePath + "/" + "Bounds" + ".byte"));

            int verticalTileCount = simpleBSON["verticalTileCount"].int32Value;
            int horizontalTileCount = simpleBSON["horizontalTileCount"].int32Value;

            m_GameWorld = new GameWorld(horizontalTileCount, verticalTileCount);

            simpleBSON.Clear();
            simpleBSON = null;
            for (int i = 0; i < m_GameWorld.HorizontalCount; i++)
            {
                for (int j = 0; j < m_GameWorld.VerticialCount; j++)
                {
                    simpleBSON = SimpleBSON.Load(File.ReadAllBytes(p_WorldSavePath + "/Tiles/" + i + "-" + j + ".byte"));
                    // A cell whose data fails to read or cast is logged and left unset, and
                    // loading continues with the next cell.
                    try
                    {
                        BSONObject tile = (BSONObject)simpleBSON[i + "-" + j];
                        string id = (string)tile["Id"];
                        Region.Direction direction = (Region.Direction)tile["Direction"].int32Value;
                        Vector2i pos = new Vector2i(i, j);
                        m_GameWorld[i, j] = TileSeed.CreateTileSeed(id, pos, tile, direction);
                    }
                    catch
                    {
                        Debug.LogError("Cannot load tile balance from save. Tile id: (" + i + "-" + j + ")");
                    }
                    simpleBSON.Clear();
                    simpleBSON = null;
                }
            }

            simpleBSON = SimpleBSON.Load(File.ReadAllBytes(p_WorldSavePath + "/" + "Regions" + ".byte"));
			BSONArray regions = (BSONArray)simpleBSON["Regions"];
            for (int i = 0; i < regions.Count; i++)
            {
                // Only the Simple and Quest region types are rebuilt; any other type value is
                // skipped without a message.
                switch (regions[i]["RegionType"].int32Value)
                {    
                    case (int)Region.RegionType.Simple:
                        m_GameWorld.AddRegion((string)regions[i]["Id"], new Region((BSONObject)regions[i], m_GameWorld));
                        break;
                    case (int)Region.RegionType.Quest:
                        m_GameWorld.AddRegion((string)regions[i]["Id"], new QuestRegion((BSONObject)regions[i], m_GameWorld));
                        break;
                }
            }

            simpleBSON = SimpleBSON.Load(File.ReadAllBytes(p_WorldSavePath + "/" + "ActiveTiles" + ".byte"));
            // Each key's value is read as one position; the key names themselves are not used.
            foreach (var tile in simpleBSON.Keys)
            {
                m_ActiveTiles.Add(BSONTemplates.ToVector2i(simpleBSON[tile]));
            }
            simpleBSON.Clear();
            simpleBSON = null;

            simpleBSON = SimpleBSON.Load(File.ReadAllBytes(p_WorldSavePath + "/" + "Map" + ".byte"));
            BSONArray openTiles = (BSONArray)simpleBSON["OpenTiles"];
            for (int i = 0; i < openTiles.Count; i++)
            {
                m_OpenTiles.Add(BSONTemplates.ToVector2i(openTiles[i]));
            }

            // Forces a full collection after the many temporary BSON objects created above.
            GC.Collect(); GC.WaitForPendingFinalizers();

            Debug.Log("World LOADED, time:" + (DateTime.Now - time).TotalSeconds);
        }

        #endregion

        #region World Generatinon
        
        // Генерит мир из блоков
        // Пока что, случайным образом расставляет блоки мира согласно данным в WorldTileSystem
        public void GenerateWorld()
        {
            var time = DateTime.Now;

            // Each step below only fills cells. InitSimpleTiles must run last so that it fills
            // just the cells still null.
            m_GameWorld = new GameWorld(m_HorizontalTileCount, m_VerticalTileCount);

            InitWorldBounds();

            // The start region goes in before the others, so it is already pasted and registered.
            // InitRegions then skips its id as a duplicate, and skips it again as already pasted.
            InitStartRegion();

            InitRegions();

            InitSimpleTiles();

            GC.Collect();
            GC.WaitForPendingFinalizers();

            Debug.Log("World GENERATED, time:" + (DateTime.Now - time).TotalSeconds);
        }

        /// <summary>
        /// Rings are numbered from the outside edge. Layers 0 and 1 use only "Bound", layer 3 uses
        /// only the borderline ids, and layer 2 mixes the borderline ids with "Bound".
        /// </summary>
        private void InitWorldBounds()
        {
            InitWastelandTiles();
            InitBorderlineTiles(2);
        }

        private void InitWastelandTiles()
        {
            for (int i = 0; i < 2; i++)
            {
                InitBoundTiles(i, new string[]{"Bound"});   
            }            
        }

        /// <summary>
        /// Layer p_LayerIndex + 1 is filled before "Bound" is appended, so only the outer of the
        /// two rings can receive "Bound".
        /// </summary>
        private void InitBorderlineTiles(int p_LayerIndex)
        {
            InitBoundTiles(p_LayerIndex + 1, m_BorderlineTilesType.ToArray());
            m_BorderlineTilesType.Add("Bound");
            InitBoundTiles(p_LayerIndex, m_BorderlineTilesType.ToArray());
        }

        /// <summary>
        /// Fills the square ring p_LayerIndex cells in from every edge: row y = layer, column x =
        /// width - 1 - layer, row y = height - 1 - layer and column x = layer. Example: on a
        /// 100×100 grid, layer 2 spans x and y from 2 to 97. Each corner is written twice, and the
        /// later random pick wins.
        /// </summary>
        private void InitBoundTiles(int p_LayerIndex, string[] p_TileType)
        {
            var horizontalCount = m_HorizontalTileCount - p_LayerIndex;
            var verticalCount = m_VerticalTileCount - p_LayerIndex;


            for (int i = p_LayerIndex; i < horizontalCount; i++)
                CreateBoundTile(i, p_LayerIndex, p_TileType);

            for (int i = p_LayerIndex; i < verticalCount; i++)
                CreateBoundTile(m_HorizontalTileCount - 1 - p_LayerIndex, i, p_TileType);

            for (int i = p_LayerIndex; i < horizontalCount; i++)
                CreateBoundTile(i, m_VerticalTileCount - 1 - p_LayerIndex, p_TileType);

            for (int i = p_LayerIndex; i < verticalCount; i++)
                CreateBoundTile(p_LayerIndex, i, p_TileType);
        }

        /// <summary>
        /// Random.Range with int bounds excludes its maximum, so the id index runs from 0 to Length
        /// - 1 and the direction from 0 to 3. The cell is overwritten whatever it held before.
        /// </summary>
        private void CreateBoundTile(int x, int y, string[] p_TileType)
        {
            var tileId = p_TileType[Random.Range(0, p_TileType.Length)];
            var data = Singleton<WorldTileSystem>.GetInstance().GetData(tileId);
            var direction = (Region.Direction)Random.Range(0, 4);
            m_GameWorld[x, y] = TileSeed.CreateTileSeed(tileId, new Vector2i(x, y), data, direction);
        }

        /// <summary>
        /// Pastes the configured region at m_StartRegionPos and registers it under m_StartRegionId.
        /// It shows the cell at that position at once with the Fast option, then sets the cell back
        /// to Slow. Finally it places the player. Example: region tile m_RegionStartTile at (3,4)
        /// with 50×50 tiles gives (150, 0, 200) plus m_PlayerStartPos.
        /// </summary>
        private void InitStartRegion()
        {
            var pos = new Vector2i(m_StartRegionPos.x, m_StartRegionPos.y);
            var regionData = Singleton<WorldRegionSystem>.GetInstance().GetRegionData(m_StartRegionId);
            var region = new QuestRegion(regionData, m_GameWorld);
            region.Paste(pos);
            m_GameWorld.regions.Add(m_StartRegionId, region);
            gameWorld[pos.x, pos.y].generateOption = WorldTile.GenerateOption.Fast;
            ShowTile(pos.x, pos.y);
            gameWorld[pos.x, pos.y].generateOption = WorldTile.GenerateOption.Slow;
            m_PlayerObject.myTransform.position = new Vector3(region[m_RegionStartTile].Pos.x * m_TileWidth, 0, region[m_RegionStartTile].Pos.y * m_TileHeight) + m_PlayerStartPos;
        }

        /// <summary>
        /// The first pass builds a Region or QuestRegion for each id known to WorldRegionSystem,
        /// parsing the data's "type" field by name. Storage, WirelesTower and Anomaly yield no
        /// region, and ids already registered are skipped with a warning. The second pass tries up
        /// to 50 random cells for each unpasted region until Paste returns true. After 50 failures
        /// it logs an error and leaves that region unplaced.
        /// </summary>
        private void InitRegions()
        {
            foreach (var regionId in Singleton<WorldRegionSystem>.GetInstance().GetData().Keys)
            {
                if (gameWorld.regions.ContainsKey(regionId))
                {
                    Debug.LogWarning("Duplicate Regions: " + regionId);
                    continue;
                }

                Region region = null;
                var regionData = Singleton<WorldRegionSystem>.GetInstance().GetRegionData(regionId);
                switch ((Region.RegionType)Enum.Parse(typeof(Region.RegionType), regionData.GetField("type").str))
                {
                    case Region.RegionType.Simple:
                        region = new Region(regionData, m_GameWorld);
                        break;
                    case Region.RegionType.Quest:
                        region = new QuestRegion(regionData, m_GameWorld);
                        break;
                    case Region.RegionType.Storage:
                        break;
                    case Region.RegionType.WirelesTower:
                        break;
                    case Region.RegionType.Anomaly:
                        break;
                    default:
                        Debug.LogError("Cannot parse region: " + regionData.GetField("type").str);
                        break;
                }

                if (region != null)
                    gameWorld.regions.Add(regionId, region);
            }

            foreach (var regionId in gameWorld.regions.Keys)
            {
                if (gameWorld.regions[regionId].isPasted)
                    continue;

                var pasted = false;
                int count = 0;
                while (!pasted)
                {
                    count++;
                    // count is incremented before this test, so the break happens on the 51st
                    // pass, after 50 Paste attempts.
                    if (count > 50)
                    {
                        Debug.LogError("Region ID: " + gameWorld.regions[regionId].id + " not pasted");
                        break;
                    }
                    var pos = new Vector2i(Random.Range(0, m_HorizontalTileCount), Random.Range(0, m_VerticalTileCount));
                    pasted = gameWorld.regions[regionId].Paste(pos);
                }
                Debug.Log("Region ID: " + gameWorld.regions[regionId].id + " pasted, position: " + gameWorld.regions[regionId].position + ", try count:" + count);
            }   
        }

        /// <summary>
        /// Only cells still null are filled here, each with a random id from tilesType and a random
        /// direction. Creatures and unique names are generated just for these cells.
        /// </summary>
        private void InitSimpleTiles()
        {
            // Заполнение доступными блоками мира
            for (int i = 0; i < m_HorizontalTileCount; i++)
            {
                for (int j = 0; j < m_VerticalTileCount; j++)
                {
                    if (m_GameWorld[i, j] != null)
                        continue;

                    var tileId = tilesType[Random.Range(0, tilesType.Count)];
                    var direction = (Region.Direction)Random.Range(0, 4);
                    var pos = new Vector2i(i, j);
                    var data = Singleton<WorldTileSystem>.GetInstance().GetData(tileId);
                    m_GameWorld[i, j] = TileSeed.CreateTileSeed(tileId, pos, data, direction); 
                    m_GameWorld[i, j].GenerateCreatures();
                    m_GameWorld[i, j].GenerateUniqNames();
                }
            }
        }

        #endregion
        #region Multiplayer

        /// <summary>
        /// Starts the drawing coroutine that Start skips when a MultiplayerWindow instance exists.
        /// </summary>
        public void StartDraw()
        {
            StartCoroutine(DrawingTiles());
        }

        /// <summary>
        /// Builds a grid of the given size, pastes the start region, and keeps p_TileIds. Every
        /// cell still empty is then filled from that array, which needs horizontal × vertical
        /// entries in GetTilesConfig's order.
        /// </summary>
        public void SetMultiplayerGameworld(int p_HorizontalTileCount, int p_VerticalTileCount, TileConfig[] p_TileIds, WorldBridge.EndGenerate endDelegate)
        {
            m_GameWorld = new GameWorld(p_HorizontalTileCount, p_VerticalTileCount);
            InitStartRegion();
            m_TileConfigs = p_TileIds;
            GenerateMultiplayerGameworld(endDelegate);
        }

        /// <summary>
        /// Cells already taken by the start region are skipped, so their entries in m_TileConfigs
        /// go unread. On a grid 100 cells high, cell (2,5) reads entry 2*100+5 = 205. endDelegate
        /// runs before drawing starts.
        /// </summary>
        private void GenerateMultiplayerGameworld(WorldBridge.EndGenerate endDelegate)
        {
            for (int i = 0; i < m_GameWorld.HorizontalCount; i++)
            {
                for (int j = 0; j < m_GameWorld.VerticialCount; j++)
                {
                    if (m_GameWorld[i, j] == null)
                    {
                        string tileId = m_TileConfigs[i * m_GameWorld.VerticialCount + j].tileId;
                        Region.Direction direction = (Region.Direction)m_TileConfigs[i * m_GameWorld.VerticialCount + j].direction;
                        Vector2i pos = new Vector2i(i, j);
                        BSONObject data = Singleton<WorldTileSystem>.GetInstance().GetData(tileId);
                        m_GameWorld[i, j] = TileSeed.CreateTileSeed(tileId, pos, data, direction);
                    }
                }
            }
            endDelegate();
            StartDraw();
        }

        /// <summary>
        /// Flattens the grid x-major, y-minor, matching the index GenerateMultiplayerGameworld
        /// reads. Every cell must be non-null here.
        /// </summary>
        public TileConfig[] GetTilesConfig()
        {
            List<TileConfig> tileConfigs = new List<TileConfig>();

            for (int i = 0; i < m_GameWorld.HorizontalCount; i++)
                for (int j = 0; j < m_GameWorld.VerticialCount; j++)
                {
                    TileConfig tileConfig;
                    tileConfig.tileId = m_GameWorld[i, j].Id;
                    tileConfig.direction = (int)m_GameWorld[i, j].direction;
                    tileConfigs.Add(tileConfig);
                }
            return tileConfigs.ToArray();
        }

        public Vector2i GetMultiplayerGameworldBounds ()
        {
            return new Vector2i(gameWorld.HorizontalCount, gameWorld.VerticialCount);
        }
        #endregion

        #region Tiles

        /// <summary>
        /// Squared Euclidean distance. Comparing squares picks the same nearest corner as real
        /// distances would, without taking a root.
        /// </summary>
        private float GetSqrDistance(Vector2 p_Point1, Vector2 p_Point2)
        {
            float x1 = p_Point1.x;
            float y1 = p_Point1.y;
            float x2 = p_Point2.x;
            float y2 = p_Point2.y;
            
            return (x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2);
        }

        /// <summary>
        /// Each pass finds the corner of the current tile nearest the player. It shows the current
        /// tile plus the existing neighbours toward that corner and hides every other active tile.
        /// It then recomputes currTilePos, which can fire the quest and effect checks, and marks
        /// that tile visited. The loop has no exit and stops only with the coroutine or its object.
        /// </summary>
        IEnumerator DrawingTiles()
        {
            Vector2 l_PlayerPos = new Vector2(m_PlayerObject.myTransform.position.x, m_PlayerObject.myTransform.position.z);
            // Position and tile size are both cast to int before dividing. For example, x = 137.9
            // with 50-wide tiles gives 137 / 50 = 2.
            currTilePos = new Vector2i((int)l_PlayerPos.x / (int)m_TileWidth, (int)l_PlayerPos.y / (int)m_TileHeight);
            while (true)
            {
                l_PlayerPos = new Vector2(m_PlayerObject.myTransform.position.x, m_PlayerObject.myTransform.position.z);

                // определение вершин квадрата, на которые опирается наша точка
                Vector2 l_TileLeftTopPos = new Vector2(currTilePos.x * tileWidth, currTilePos.y * tileHeight + tileHeight);
                Vector2 l_TileLeftBottomPos = new Vector2(currTilePos.x * tileWidth, currTilePos.y * tileHeight);
                Vector2 l_TileRightTopPos = new Vector2(currTilePos.x * tileWidth + tileWidth, currTilePos.y * tileHeight + tileHeight);
                Vector2 l_TileRightBottomPos = new Vector2(currTilePos.x * tileWidth + tileWidth, currTilePos.y * tileHeight);

                // определение расстояния до вершин для определения ближайшей
                float l_LeftTopDistance = GetSqrDistance(l_TileLeftTopPos, l_PlayerPos);
                float l_LeftBottomDistance = GetSqrDistance(l_TileLeftBottomPos, l_PlayerPos);
                float l_RightTopDistance = GetSqrDistance(l_TileRightTopPos, l_PlayerPos);
                float l_RightBottomDistance = GetSqrDistance(l_TileRightBottomPos, l_PlayerPos);
                
                // находим расстояние и ее тип
                float[] distances = new float[] { l_LeftTopDistance, l_LeftBottomDistance, l_RightTopDistance, l_RightBottomDistance };
                // The index follows the array order: 0 left-top, 1 left-bottom, 2 right-top, 3
                // right-bottom, which matches GetNeighbourTiles' cases. A tie keeps the earlier
                // index, because only a strictly smaller value replaces it. Example: a player at
                // (140, 60) in tile (2,1) with 50-sized tiles is nearest right-bottom (150, 50),
                // index 3.
                int l_MinIndex = 0; 
                float l_Min = distances[0]; 
				for (int i = 0; i < distances.Length; i++)
                {
                    if (l_Min > distances[i])
                    {
                        l_Min = distances[i];
                        l_MinIndex = i;
                    }
                }

                // опредление индексов необходимых для отображения тайлов, (базируется на том в какую ближайщую вершину мы угодили)
                // например, если мы на 0 индексе, то нам надо отобразить левые тайлы и ближайший - верхний левый
                List<Vector2i> l_AddedTiles = GetNeighbourTiles(l_MinIndex, currTilePos);
                l_AddedTiles.Add(currTilePos); // также добавлем тот тайл в котором мы находимся

                // удаляем ненужные тайлы
                // какие тайлы нам надо(необходимые для отображения активные тайлы)
                for (int i = 0; i < m_ActiveTiles.Count; i++)
                {
                    // Diffs the lists. An active tile that is still wanted is struck from
                    // l_AddedTiles so it is not shown twice. An active tile no longer wanted is
                    // hidden and dropped.
                    bool l_IsEqual = false;
                    for (int j = 0; j < l_AddedTiles.Count; j++)
                    {
                        if (m_ActiveTiles[i] == l_AddedTiles[j])
                        {
                            // обнуление тайла (его индекса)
                            l_AddedTiles.RemoveAt(j);
                            j--;

                            l_IsEqual = true;
                            break;
                        }
                    }

                    // если тай больше не должен быть активным - убираем его
                    if (!l_IsEqual)
                    {
                        HideTile(m_ActiveTiles[i].x, m_ActiveTiles[i].y);
                        m_ActiveTiles.RemoveAt(i);
                        // RemoveAt shifts the next element into slot i, so the index steps back to
                        // check it.
                        i--;
                    }
                }

                // показать добавленные тайлы
                for (int i = 0; i < l_AddedTiles.Count; i++)
                {
                    // Whatever remains in l_AddedTiles was not active before, so only newly needed
                    // tiles are shown.
                    ShowTile(l_AddedTiles[i].x, l_AddedTiles[i].y);
                    m_ActiveTiles.Add(l_AddedTiles[i]);
                }

                // текущая позиция тайла
                currTilePos = new Vector2i((int)l_PlayerPos.x / (int)m_TileWidth, (int)l_PlayerPos.y / (int)m_TileHeight);
                // currTilePos is recomputed after the show and hide step, so this pass's tiles
                // came from the previous position. A move into a new tile shows up in the tile set
                // on the next pass, half a second later.
                AddOpenTile(currTilePos);

                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// Maps the nearest corner to the two edge neighbours and one diagonal neighbour of
        /// currTilePos that share it. For example, case 3 on tile (2,1) gives (3,1), (3,0) and
        /// (2,0). Cells whose seed is null are left out.
        /// </summary>
        private List<Vector2i> GetNeighbourTiles(int p_MinDistanceType, Vector2i p_CurTilePos)
        {
            Vector2i l_Index1 = Vector2i.zero;
            Vector2i l_Index2 = Vector2i.zero;
            Vector2i l_Index3 = Vector2i.zero;

            switch (p_MinDistanceType)
            {
                case 0:
                    l_Index1 = new Vector2i(currTilePos.x - 1, currTilePos.y);
                    l_Index2 = new Vector2i(currTilePos.x - 1, currTilePos.y + 1);
                    l_Index3 = new Vector2i(currTilePos.x, currTilePos.y + 1);
                    break;
                case 1:
                    l_Index1 = new Vector2i(currTilePos.x - 1, currTilePos.y);
                    l_Index2 = new Vector2i(currTilePos.x - 1, currTilePos.y - 1);
                    l_Index3 = new Vector2i(currTilePos.x, currTilePos.y - 1);
                    break;
                case 2:
                    l_Index1 = new Vector2i(currTilePos.x + 1, currTilePos.y);
                    l_Index2 = new Vector2i(currTilePos.x + 1, currTilePos.y + 1);
                    l_Index3 = new Vector2i(currTilePos.x, currTilePos.y + 1);
                    break;
                case 3:
                    l_Index1 = new Vector2i(currTilePos.x + 1, currTilePos.y);
                    l_Index2 = new Vector2i(currTilePos.x + 1, currTilePos.y - 1);
                    l_Index3 = new Vector2i(currTilePos.x, currTilePos.y - 1);
                    break;
            }

            List<Vector2i> l_Result = new List<Vector2i>();
            if (gameWorld[l_Index1.x, l_Index1.y] != null)
                l_Result.Add(l_Index1);
            if (gameWorld[l_Index2.x, l_Index2.y] != null)
                l_Result.Add(l_Index2);
            if (gameWorld[l_Index3.x, l_Index3.y] != null)
                l_Result.Add(l_Index3);

            return l_Result;
        }
        
        /// <summary>
        /// Negative coordinates are ignored. Otherwise the seed builds its WorldTile from its own
        /// Id under tilesContainer.
        /// </summary>
        private void ShowTile(int x, int y)
        {
            if (x < 0 || y < 0)
                return;

            m_GameWorld[x, y].InitWorldTile(m_GameWorld[x, y].Id, tilesContainer.transform);           
        }

        /// <summary>
        /// Skips negative coordinates and cells whose WorldTile is not built.
        /// </summary>
        private void HideTile(int x, int y)
        {
            if (x < 0 || y < 0 || m_GameWorld[x, y].worldTile == null)
                return;

            m_GameWorld[x, y].ClearWorldTile();         
        }

        /// <summary>
        /// Places a pooled object at the centre of cell (x, y), keeping its rotation, and parents
        /// it to tilesContainer. With 50-sized tiles, cell (2,1) goes to (125, 0, 75).
        /// </summary>
        private void SetTilePos(UnityPoolObject tile, int x, int y)
        {
            float tileX = x * m_TileWidth + m_TileWidth / 2;
            float tileY = y * m_TileHeight + m_TileHeight / 2;
            tile.SetTransform(new Vector3(tileX, 0, tileY), tile.myTransform.rotation);
            tile.myTransform.SetParent(tilesContainer.transform);
        }
        #endregion


        #region Open/Close Map

        /// <summary>
        /// The Contains check is a linear scan over the list; it keeps each visited position once.
        /// </summary>
        private void AddOpenTile(Vector2i tilePos)
        {
            if (!m_OpenTiles.Contains(tilePos))
                m_OpenTiles.Add(tilePos);
        }

        /// <summary>
        /// Marks every cell of the grid as visited.
        /// </summary>
        public void CheatOpenMap()
        {
            for (int i = 0; i < gameWorld.HorizontalCount; i++)
            {
                for (int j = 0; j < gameWorld.VerticialCount; j++)
                {
                    AddOpenTile(new Vector2i(i, j));
                }
            }
        }
        #endregion
    }
}
