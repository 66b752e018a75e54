/*
 * Gives read-only access to the scene's world manager through a singleton. Each property reads
 * straight through to whatever is assigned to worldManager and caches nothing, so reads follow the
 * manager's current state. Every member needs worldManager set first; until then each one throws a
 * NullReferenceException.
 */
using System.Collections.Generic;
using WorldGeneration;

/// <summary>
/// Reaches the scene's WorldManager (which registers itself in Awake) from code that has no reference to it.
/// </summary>
public class AdapterWorldManager : Singleton<AdapterWorldManager>
{
	public WorldManager worldManager { get; set; }

	public float tileWidth
	{
		get { return worldManager.tileWidth; }
	}

	public float tileHeight
	{
		get { return worldManager.tileHeight; }
	}

	public GameWorld gameWorld
	{
		get { return worldManager.gameWorld; }
	}

	/// <summary>
	/// The tile counts come from the GameWorld behind the manager, so they also need that world to
	/// exist.
	/// </summary>
	public int horizontalTileCount
	{
		get { return gameWorld.HorizontalCount; }
	}

	public int verticalTileCount
	{
		get { return gameWorld.VerticialCount; }
	}

	public Vector2i playerCurrPos
	{
		get { return worldManager.currTilePos; }
	}

	public List<Vector2i> playerOpenTiles
	{
		get { return worldManager.openTiles; }
	}

	public List<Vector2i> activeTiles
	{
		get { return worldManager.activeTiles; }
	}

	public List<BuildData> buildDatas
	{
		get { return worldManager.buildsData; }
	}

	public void CheatOpenMap()
	{
		worldManager.CheatOpenMap();
	}
}
