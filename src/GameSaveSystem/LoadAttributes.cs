/*
 * Holds what reading one save returns: the stored world's path plus the quest, profile and
 * tutorial BSON data.
 */
using UnityEngine;
using WorldGeneration;
using Bson;

namespace GameSaveSystem
{
  public class LoadAttributes
  {
    public string gameWorldSavePath { get; set; }
    public BSONObject questData { get; set; }
    public BSONObject profile { get; set; }
    public BSONObject tutorialData { get; set; }
  } 
}
