using System;
using System.Collections.Generic;

/// <summary>
/// Balance of the builds (Data/BuildObjectBalance: per build id its "Stats" and its "Requires" resources)
/// and the BuildInfo records of the build menu.
/// </summary>
public class BuildSystem : BaseDataSystem<BuildSystem>
{
	private List<BuildInfo> m_BuildInfos = new List<BuildInfo>();

	public BuildSystem()
	{
		pathFile = "Data/BuildObjectBalance";
		Parse();
		for (int i = 0; i < Data.Count; i++)
		{
			BuildInfo info = new BuildInfo();
			info.id = Data.keys[i];
			info.resRequires = new Dictionary<ResourceTypes, int>();
			JSONObject requires = Data.list[i]["Requires"];
			foreach (ResourceTypes res in Enum.GetValues(typeof(ResourceTypes)))
			{
				JSONObject count = requires[res.ToString()];
				info.resRequires.Add(res, count == null ? 0 : (int)count.n);
			}
			m_BuildInfos.Add(info);
		}
	}

	public List<BuildInfo> GetBuildInfos()
	{
		return m_BuildInfos;
	}
}
