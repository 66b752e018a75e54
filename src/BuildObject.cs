using UnityEngine;

/// <summary>
/// A placed build: its id and level; its children are the models of its levels (child i = level i + 1).
/// </summary>
public class BuildObject : MonoBehaviour
{
	public string BuildID { get; set; }
	public int BuildLevel { get; set; }

	private BuildLogic m_Logic;
	public BuildLogic logic
	{
		get
		{
			if (m_Logic == null)
			{
				m_Logic = GetComponent<BuildLogic>();
			}
			return m_Logic;
		}
	}

	public void Clear()
	{
		BuildID = string.Empty;
		BuildLevel = 0;
	}

	/// <summary>
	/// Shows the model of the current level alone.
	/// </summary>
	public void ShowLevelModel()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(i == BuildLevel - 1);
		}
	}

	/// <summary>
	/// Goes up one level: the next level's model replaces the current one (in multiplayer on every client, through LocalBuildCheck).
	/// </summary>
	public void UpgradeBuilding()
	{
		if (MultiplayerWindow.instance)
		{
			GetComponent<LocalBuildCheck>().Upgrade();
			return;
		}
		BuildLevel++;
		ShowLevelModel();
	}
}
