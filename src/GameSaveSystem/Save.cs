/*
 * Writes a game's progress into a save folder as BSON files and reads part of it back. Saving
 * dumps the profile, quest and tutorial objects to their own files, then hands off to SaveWorld.
 * SaveWorld writes the world's size, regions, active tiles, the player's open tiles and one file
 * per map tile under a World subfolder. Loading reads back only the three top-level files and
 * returns the World folder path rather than parsing the world itself.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

using Bson;
using WorldGeneration;

namespace GameSaveSystem {
    public class Save {
        /// <summary>
        /// Root folder of one save; every file path is built by appending a fixed name to it.
        /// </summary>
        private string m_SaveFilePath = string.Empty;

        public Save(string p_SaveFilePath) {
            this.m_SaveFilePath = p_SaveFilePath;
        }

        ~Save() {
        }


        /// <summary>
        /// Returns null if any of the three files cannot be read, so callers must check for null
        /// before use.
        /// </summary>
        public LoadAttributes Loading() {
            byte[] playerBuffer;
            byte[] questBuffer;
            byte[] tutorialBuffer;

            // All three reads share one try block, so a single missing file stops the load before
            // any parsing starts.
            try {
                playerBuffer = File.ReadAllBytes(m_SaveFilePath + "/Player.byte");
                questBuffer = File.ReadAllBytes(m_SaveFilePath + "/Quest.byte");
                tutorialBuffer = File.ReadAllBytes(m_SaveFilePath + "/Tutorial.byte");
            }
            catch
            {
                Debug.LogError("CANNOT READ SAVE");
                return null;
            }

            return new LoadAttributes() 
            {
                profile = SimpleBSON.Load(playerBuffer),
                questData = SimpleBSON.Load(questBuffer),
                gameWorldSavePath = m_SaveFilePath + "/World",
                tutorialData = SimpleBSON.Load(tutorialBuffer)
            };
        }

        public void Saving(SaveAttributes p_SaveAttributes) {

            // CreateDirectory also creates missing parent folders and does nothing if the folder
            // already exists.
            Directory.CreateDirectory(m_SaveFilePath);

            File.WriteAllBytes(m_SaveFilePath + "/Player.byte", SimpleBSON.Dump(p_SaveAttributes.profile));
            File.WriteAllBytes(m_SaveFilePath + "/Quest.byte", SimpleBSON.Dump(p_SaveAttributes.questData));
            File.WriteAllBytes(m_SaveFilePath + "/Tutorial.byte", SimpleBSON.Dump(p_SaveAttributes.tutorialData));
            // The world is written last, so an exception partway through leaves the three profile
            // files already written.
            SaveWorld(p_SaveAttributes.gameWorld, p_SaveAttributes.activeTiles);
        }

        private void SaveWorld(GameWorld p_GameWorld, List<Vector2i> p_ActiveTiles) {
            Debug.Log("Saving world");

            string _savePath = m_SaveFilePath + "/World";
            Directory.CreateDirectory(_savePath);

            // This one variable is reused as a fresh object for each file written below.
            BSONObject _fileObject = new BSONObject();
            _fileObject["verticalTileCount"] = p_GameWorld.VerticialCount;
            _fileObject["horizontalTileCount"] = p_GameWorld.HorizontalCount;

            File.WriteAllBytes(_savePath + "/Bounds.byte", SimpleBSON.Dump(_fileObject));

            _fileObject = new BSONObject();
            BSONArray _regionsArray = new BSONArray();
            foreach (string _key in p_GameWorld.regions.Keys)
                _regionsArray.Add(p_GameWorld.regions[_key].GetData());

            _fileObject["Regions"] = _regionsArray;

            File.WriteAllBytes(_savePath + "/Regions.byte", SimpleBSON.Dump(_fileObject));

            _fileObject = new BSONObject();
            // Keys take the form "x-y", so tile (3,7) is stored under "3-7"; a repeated position
            // overwrites the same key.
            for (int i = 0; i < p_ActiveTiles.Count; i ++) 
                _fileObject[p_ActiveTiles[i].x + "-" + p_ActiveTiles[i].y] = BSONTemplates.FromVector2i(p_ActiveTiles[i]);

            File.WriteAllBytes(_savePath + "/ActiveTiles.byte", SimpleBSON.Dump(_fileObject));

            _fileObject = new BSONObject();
            BSONArray _playerOpenTilesArray = new BSONArray();
            // Open tiles come from the AdapterWorldManager singleton rather than from the method's
            // parameters.
            List<Vector2i> _openPlayerTiles = Singleton<AdapterWorldManager>.GetInstance().playerOpenTiles;
            for (int i = 0; i < _openPlayerTiles.Count; i ++)
                _playerOpenTilesArray.Add(BSONTemplates.FromVector2i(_openPlayerTiles[i]));

            _fileObject["OpenTiles"] = _playerOpenTilesArray;
            File.WriteAllBytes(_savePath + "/Map.byte", SimpleBSON.Dump(_fileObject));

            for (int horizontal = 0; horizontal < p_GameWorld.HorizontalCount; horizontal ++) {
                for (int vertical = 0; vertical < p_GameWorld.VerticialCount; vertical ++) {
                    Directory.CreateDirectory(_savePath + "/Tiles");

                    // Called before GetData, so the stored data is read after the refresh.
                    p_GameWorld[horizontal, vertical].RefreshAllObjectsData();

                    _fileObject = new BSONObject();
                    _fileObject[horizontal + "-" + vertical] = p_GameWorld[horizontal, vertical].GetData();

                    // Each file holds one entry keyed like its name; for example, Tiles/2-5.byte
                    // holds key "2-5".
                    File.WriteAllBytes(_savePath + "/Tiles/" + horizontal + "-" + vertical + ".byte", SimpleBSON.Dump(_fileObject));
                }
            }
        }
    }
}
