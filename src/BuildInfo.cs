using System.Collections.Generic;

/// <summary>
/// One entry of the build menu: the build id and the resources it costs (all four ResourceTypes, 0 when unused).
/// </summary>
public class BuildInfo
{
	public string id;
	public Dictionary<ResourceTypes, int> resRequires;
}
