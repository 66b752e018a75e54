using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The build menu: one BuildingIcon per unlocked build of BuildSystem; clicking an affordable one takes its resources
/// and places the build in front of the player (BuildConstruct.BuildObject), then closes the menu.
/// </summary>
public class BuildWindow : MonoBehaviour
{
	public string myID;
	public Transform listField;
	public GameObject buildingIconObject;

	private GUICanvasSoul canvassoul;

	void Start()
	{
		canvassoul = GUICanvasSoul.Instance;
		canvassoul.closeWindowEvent += CloseWindow;

		foreach (BuildInfo info in BuildSystem.GetInstance().GetBuildInfos())
		{
			if (!IsUnlocked(info.id))
				continue;

			GameObject line = Instantiate(buildingIconObject);
			line.transform.SetParent(listField, false);
			BuildingIcon icon = line.GetComponent<BuildingIcon>();
			icon.Id = info.id;
			icon.myInfo = info;
			icon.buildConstruct = canvassoul.GUICanvasPlayerLogic.buildConstruct;
			icon.myIcon.sprite = Resources.Load<Sprite>(Singleton<ItemSystem>.GetInstance().GetBalance("Item:" + info.id).texturePath);
			icon.myButton.onClick.AddListener(() => Build(icon));
			icon.Init();
		}
	}

	/// <summary>
	/// A build is unlocked by the skill whose effects hold "build_&lt;id&gt;"; a build that no skill unlocks is always there.
	/// </summary>
	bool IsUnlocked(string buildId)
	{
		foreach (SkillInfo skill in Singleton<SkillController>.GetInstance().SkillList.Values)
		{
			if (skill.Effects.ContainsKey("build_" + buildId))
				return canvassoul.GUICanvasPlayerStats.AchievedSkills.ContainsKey(skill.id);
		}
		return true;
	}

	void Build(BuildingIcon icon)
	{
		foreach (KeyValuePair<ResourceTypes, int> res in icon.myInfo.resRequires)
		{
			if (res.Value > 0)
				canvassoul.GUICanvasPlayerInventory.RemoveItem("Item:" + res.Key.ToString(), res.Value);
		}
		icon.buildConstruct.BuildObject(icon.myInfo.id, 1, canvassoul.GUICanvasPlayerLogic, null, null);
		CloseWindow(myID);
	}

	public void CloseWindow(string _id)
	{
		if (_id == myID)
		{
			canvassoul.CloseWindow(myID);
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		canvassoul.closeWindowEvent -= CloseWindow;
	}
}
