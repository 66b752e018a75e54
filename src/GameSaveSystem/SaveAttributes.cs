/*
 * Collects the world, its active tiles and the quest, profile and tutorial BSON data that
 * SaveManager passes to SaveSystem for writing.
 */
using UnityEngine;
using WorldGeneration;
using Bson;
using System.Collections.Generic;

namespace GameSaveSystem
{
  public class SaveAttributes
  {
    public WorldGeneration.GameWorld gameWorld { get; set; }
    public List<Vector2i> activeTiles { get; set; }
    public BSONObject questData { get; set; }
    public BSONObject profile { get; set; }
    public BSONObject tutorialData { get; set; }

    ~SaveAttributes()
    {
      Clear();
    }

    /// <summary>
    /// Drops the gathered references once writing is done; the finalizer calls it as well.
    /// </summary>
    public void Clear()
    {
      gameWorld = null;
      activeTiles = null;
      questData = null;
      profile = null;
    }

  }
}
