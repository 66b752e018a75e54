/*
 * Decides at scene start whether the world is generated, generated for multiplayer or loaded, and
 * moves save data between the game systems and SaveSystem. Awake sets the WorldManager's
 * worldInitCommand, and when loading it immediately pulls the profile, quests, world path and
 * tutorial state. Saving gathers the same parts plus the active tiles and replaces any save of the
 * same name.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace GameSaveSystem
{
  public class SaveManager : MonoBehaviour
  {
    public enum StartCommand
    {
      NewGame,
      Load
    }

    [SerializeField]
    private WorldGeneration.WorldManager m_WorldManager;
    [SerializeField]
    private PlayerLogic m_PlayerLogic;

    [SerializeField]
    private bool m_Restart;
    private QuestSystem m_QuestSystem;

    private static SaveManager m_Instance = null;

    void Awake()
    {
      m_Instance = this;
      m_QuestSystem = Singleton<QuestSystem>.GetInstance();

      // A running network manager takes priority over every save check, so multiplayer always
      // generates its world and never reads local saves.
      if (NetworkManager.singleton)
      {
        // NETWORK GAME LOADING DONE
        m_WorldManager.worldInitCommand = WorldGeneration.WorldManager.WorldInitCommand.MpGenerateWorld;
        return;
      }

      // With no save folder present, or with m_Restart ticked in the inspector, a new world is
      // generated whatever StartCommand holds.
      if (!Singleton<SaveSystem>.GetInstance().isHaveSave || m_Restart)
      {
        m_WorldManager.worldInitCommand = WorldGeneration.WorldManager.WorldInitCommand.GenerateWorld;
        Debug.Log("GENERATED NEW WORLD");
        return;
      }

      // StartCommand is compared by enum name, so PlayerPrefs must hold "Load" or "NewGame"; any
      // other or missing value leaves worldInitCommand unchanged.
      if (PlayerPrefs.GetString("StartCommand") == StartCommand.Load.ToString())
      {
        m_WorldManager.worldInitCommand = WorldGeneration.WorldManager.WorldInitCommand.LoadWorld;
        Loading("Save1");
        Debug.Log("LOADING OLD WORLD");
      }
      else if (PlayerPrefs.GetString("StartCommand") == StartCommand.NewGame.ToString())
      {
        m_WorldManager.worldInitCommand = WorldGeneration.WorldManager.WorldInitCommand.GenerateWorld;
        Debug.Log("GENERATED NEW WORLD");
      }
    }

    public static SaveManager GetInstance()
    {
      return m_Instance;
    }

    public void Loading(string p_SaveName = "Save1")
    {
      // Each part goes to its owner: profile to the player, quests to the quest system, the world
      // path to WorldManager, and tutorial data last.
      LoadAttributes loadAttributes = Singleton<SaveSystem>.GetInstance().Loading(p_SaveName);

      m_PlayerLogic.SetData(loadAttributes.profile);
      m_QuestSystem.SetBsonData(loadAttributes.questData);

      m_WorldManager.Loading(loadAttributes.gameWorldSavePath);

      Singleton<TutorialSystem>.GetInstance().SetData(loadAttributes.tutorialData);
    }

    public void Saving(string p_SaveName = "Save1")
    {
      SaveAttributes saveAttributes = new SaveAttributes();

      saveAttributes.gameWorld = m_WorldManager.gameWorld;

      saveAttributes.activeTiles = m_WorldManager.activeTiles;
      saveAttributes.questData = m_QuestSystem.GetBsonData();
      saveAttributes.profile = m_PlayerLogic.GetData();
      saveAttributes.tutorialData = Singleton<TutorialSystem>.GetInstance().GetData();

      // The old save's folder is deleted first, so no file of it is left beside the new save.
      Singleton<SaveSystem>.GetInstance().DeleteSave(p_SaveName);
      Singleton<SaveSystem>.GetInstance().Saving(p_SaveName, saveAttributes);
    }

    public void Deleting(string p_SaveName = "Save1")
    {
      Singleton<SaveSystem>.GetInstance().DeleteSave(p_SaveName);
    }

  } 
}
