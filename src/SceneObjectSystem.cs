/*
 * Builds one name-to-JSON lookup at construction by merging the actor, mining and build data sets
 * in that order, and then adds the profile's first list entry under "Player".
 */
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

        var actorsData = ActorsDataSystem.GetInstance().Data;
        for (int i = 0; i < actorsData.Count; i++)
        {
            // Keys and list are read at the same index, and Add throws on a repeated key, so a
            // name shared by two sets, or a set key "Player", stops construction.
            Data.Add(actorsData.keys[i], actorsData.list[i]);
        }
        var miningData = MiningDataSystem.GetInstance().Data;
        for (int i = 0; i < miningData.Count; i++)
        {
            Data.Add(miningData.keys[i], miningData.list[i]);
        }

        var buildData = BuildSystem.GetInstance().Data;
        for (int i = 0; i < buildData.Count; i++)
        {
            Data.Add(buildData.keys[i], buildData.list[i]);
        }

        Data.Add("Player", Profile.GetInstance().Data.list[0]);
    }
}
