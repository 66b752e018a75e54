/*
 * Adds a resource name, Wood by default, that MiningLogic overwrites from scene data.
 */
using MindClasses;

public class MiningStats : MainStats
{
    public string MiningResName = "Wood";
}
