using System.Collections.Generic;
using UnityEngine;
using Bson;

/// <summary>
/// On the player: places builds (prefab "Prefabs/Builds/&lt;id&gt;") in front of him, keeps the placed ones and the ids ever built,
/// and saves/loads them. In multiplayer the build is spawned through MainLogic.BuildEvent and comes back through AddBuild.
/// </summary>
public class BuildConstruct : MonoBehaviour
{
	[SerializeField]
	private float m_BuildDistance = 3f;

	public Dictionary<string, BuildObject> BuildedBuilds = new Dictionary<string, BuildObject>();
	public List<string> alreadyBuildsBuilded = new List<string>();

	/// <summary>
	/// Inventories to restore, by build id, until the build is added.
	/// </summary>
	private Dictionary<string, BSONObject> m_SavedInventories = new Dictionary<string, BSONObject>();

	/// <summary>
	/// Places the build in front of the owner; sourceItem (the folded build used, may be null) leaves his inventory.
	/// </summary>
	public void BuildObject(string buildId, int level, PlayerLogic owner, BSONObject savedInventory, ItemObject sourceItem)
	{
		if (sourceItem != null)
		{
			MainInventory inventory = owner.Inventory;
			for (int i = 0; i < inventory.items.Count; i++)
			{
				if (inventory.GetPeekItem(i) == sourceItem)
				{
					inventory.PopItem(i);
					break;
				}
			}
		}
		Vector3 position = owner.transform.position + owner.transform.forward * m_BuildDistance;
		Vector3 rotation = new Vector3(0f, owner.transform.eulerAngles.y, 0f);
		Place(buildId, level, owner, position, rotation, savedInventory);
	}

	private void Place(string buildId, int level, PlayerLogic owner, Vector3 position, Vector3 rotation, BSONObject savedInventory)
	{
		GameObject prefab = Resources.Load<GameObject>("Prefabs/Builds/" + buildId);
		if (savedInventory != null)
		{
			m_SavedInventories[buildId] = savedInventory;
		}
		if (MultiplayerWindow.instance)
		{
			owner.CallBuildEvent(prefab, position, rotation, buildId, level);
			return;
		}
		BuildObject build = Instantiate(prefab, position, Quaternion.Euler(rotation)).GetComponent<BuildObject>();
		build.BuildID = buildId;
		build.BuildLevel = level;
		AddBuild(buildId, build);
		build.logic.Constructed();
	}

	/// <summary>
	/// Records a placed build of this player, restores its saved inventory and grants the first level of the shelter/workshop.
	/// </summary>
	public void AddBuild(string buildId, BuildObject build)
	{
		BuildedBuilds[buildId] = build;
		if (!alreadyBuildsBuilded.Contains(buildId))
		{
			alreadyBuildsBuilded.Add(buildId);
		}
		if (m_SavedInventories.ContainsKey(buildId))
		{
			build.logic.Inventory.SetBsonData(m_SavedInventories[buildId]);
			m_SavedInventories.Remove(buildId);
		}
		if (buildId == "shelter" || buildId == "workshop")
		{
			GetComponent<PlayerLogic>().Stat.AddSkill(buildId + "Level1");
		}
	}

	/// <summary>
	/// Takes the build away (it was folded back into an item); its id stays in alreadyBuildsBuilded.
	/// </summary>
	public void RemoveBuild(string buildId)
	{
		Destroy(BuildedBuilds[buildId].gameObject);
		BuildedBuilds.Remove(buildId);
	}

	/// <summary>
	/// One record per id ever built: {"BuildID"}, plus "BuildLevel", "Position", "Rotation" (and "Inventory") when it stands.
	/// </summary>
	public BSONValue GetData()
	{
		BSONArray data = new BSONArray();
		foreach (string buildId in alreadyBuildsBuilded)
		{
			BSONObject record = new BSONObject();
			record.Add("BuildID", buildId);
			if (BuildedBuilds.ContainsKey(buildId))
			{
				BuildObject build = BuildedBuilds[buildId];
				record.Add("BuildLevel", build.BuildLevel);
				record.Add("Position", BSONTemplates.FromVector3(build.transform.position));
				record.Add("Rotation", BSONTemplates.FromVector3(build.transform.eulerAngles));
				if (build.logic.Inventory)
				{
					record.Add("Inventory", build.logic.Inventory.GetBsonData());
				}
			}
			data.Add(record);
		}
		return data;
	}

	public void SetData(BSONArray data)
	{
		PlayerLogic owner = GetComponent<PlayerLogic>();
		for (int i = 0; i < data.Count; i++)
		{
			BSONObject record = (BSONObject)data[i];
			string buildId = record["BuildID"].stringValue;
			if (!alreadyBuildsBuilded.Contains(buildId))
			{
				alreadyBuildsBuilded.Add(buildId);
			}
			if (record.ContainsKey("Position"))
			{
				BSONObject inventory = record.ContainsKey("Inventory") ? (BSONObject)record["Inventory"] : null;
				Place(buildId, record["BuildLevel"].int32Value, owner, BSONTemplates.ToVector3(record["Position"]),
					BSONTemplates.ToVector3(record["Rotation"]), inventory);
			}
		}
	}
}
