using System.Collections.Generic;

public class SceneObjectSystem : Singleton<SceneObjectSystem>
{
    Dictionary<string, JSONObject> Data;

    public Dictionary<string, JSONObject> GetData
    {
        get { return Data; }
    }

    public SceneObjectSystem()
    {
        Parse();
    }

    void Parse()
    {
        Data = new Dictionary<string, JSONObject>();

        var d = ActorsDataSystem.GetInstance().Data;
        for (int i = 0; i < d.Count; i++)
        {
            Data.Add(d.keys[i], d.list[i]);
        }
        var m = MiningDataSystem.GetInstance().Data;
        for (int i = 0; i < m.Count; i++)
        {
            Data.Add(m.keys[i], m.list[i]);
        }

        var b = BuildSystem.GetInstance().Data;
        for (int i = 0; i < b.Count; i++)
        {
            Data.Add(b.keys[i], b.list[i]);
        }

        Data.Add("Player", Profile.GetInstance().Data.list[0]);
    }
}
