/*
 * Manages the saves folder under the user's documents directory, where each subfolder is one save
 * named after the folder. The constructor scans it and creates it if absent, so the first
 * GetInstance call touches the disk. isHaveSave tells SaveManager whether any save exists, and
 * Save reads or writes a folder's contents.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

namespace GameSaveSystem
{
  public class SaveSystem : Singleton<SaveSystem>
  {
    public enum StartCommand
    {
      NewGame,
      Load
    }

    private bool m_IsHaveSave;
    /// <summary>
    /// Maps a save name, the folder's last path part, to the folder's full path.
    /// </summary>
    private Dictionary<string, string> m_SaveList = new Dictionary<string, string>();
    private string m_SaveFileDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify) + "/welnoDex/Wild8/Saves";

    public bool isHaveSave
    {
      get { return m_IsHaveSave; }
    }

    ~SaveSystem()
    {
      m_SaveList.Clear();
      m_SaveList = null;
    }

    public SaveSystem()
    {
      CheckSaves();
    }

    ///////< Работа с файлами сохранений

    private void CheckSaves()
    {
      if (!Directory.Exists(m_SaveFileDirectoryPath))
      {
        Directory.CreateDirectory(m_SaveFileDirectoryPath);
      }
      string[] directoryArray = Directory.GetDirectories(m_SaveFileDirectoryPath);

      if (directoryArray.Length == 0)
      {
        m_IsHaveSave = false;
        return;
      }
      else
      {
        m_IsHaveSave = true;
        for (int index = 0; index < directoryArray.Length; index++)
        {
          // CreateDirectory on an existing folder just returns its info; its Name, e.g. Save1 for
          // .../Saves/Save1, becomes the key, and assigning by key lets a rescan overwrite entries
          // instead of throwing.
          m_SaveList[Directory.CreateDirectory(directoryArray[index]).Name] = directoryArray[index];
        }
      }
    }

    public void DeleteSave(string p_SaveName)
    {
      if (m_SaveList.ContainsKey(p_SaveName))
      {
        Directory.Delete(m_SaveList[p_SaveName], true);
        m_SaveList.Remove(p_SaveName);
        // Rescanning resets isHaveSave to false when the deleted folder was the last one.
        CheckSaves();
      }
    }


    //////////        Save&&Load                     ///////////
    public LoadAttributes Loading(string p_SaveName)
    {
      // The path is built straight from the name, so loading does not depend on m_SaveList.
      Save save = new Save(m_SaveFileDirectoryPath + "/" + p_SaveName);
      return save.Loading();
    }

    public void Saving(string p_SaveName, SaveAttributes p_SaveAttributes)
    {
      Save save = new Save(m_SaveFileDirectoryPath + "/" + p_SaveName);
      save.Saving(p_SaveAttributes);

      m_SaveList[p_SaveName] = m_SaveFileDirectoryPath + "/" + p_SaveName;
      m_IsHaveSave = true;
    }
  } 
}
