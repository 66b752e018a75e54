/*
 * Singleton data tables, each of which loads a JSON text asset from Resources when constructed.
 * Each subclass sets pathFile before calling Parse, which is needed because Parse reads that path.
 */
using UnityEngine;

public class ActorsDataSystem : BaseDataSystem<ActorsDataSystem>
{
    public ActorsDataSystem()
    {
        pathFile = "Data/ActorsObjectBalance";
        Parse();
    }
}
public class BaseDataSystem<T> : Singleton<T> where T : new()
{
    protected string pathFile;

    private JSONObject m_Data;
    public JSONObject Data
    {
        get { return m_Data; }
    }

    /// <summary>
    /// If loading fails an error is logged and an empty string is parsed, so Data is still set to a
    /// JSONObject.
    /// </summary>
    protected void Parse()
    {
        string str = string.Empty;
        try
        {
            TextAsset fileData = (TextAsset)Resources.Load(pathFile);
            str = fileData.ToString();
        }
        catch
        {
            Debug.LogError("CANNOT READ FOR " + GetType());
        }
        m_Data = new JSONObject(str, -2);
    }
}
public class MiningDataSystem : BaseDataSystem<MiningDataSystem>
{
    public MiningDataSystem()
    {
        pathFile = "Data/MiningObjectBalance";
        Parse();
    }
}
public class Profile : BaseDataSystem<Profile>
{
    public Profile()
    {
        pathFile = "Data/Profile";
        Parse();
    }
}
