/*
 * Loads the skill tree from an XML resource once, when the SkillController singleton is first
 * created, and answers which skills a player can learn. Parsing fills three lookups: build to
 * categories, category to skill ids in file order, and id to SkillInfo. The query methods combine
 * these with MainStats.AchievedSkills and the current ShelterLevel.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;



public class SkillInfo{
	public string id=string.Empty;
	public string category=string.Empty;
	public string build=string.Empty;
	public string ReqSkill=string.Empty;
	public int ReqShelterLevel;
	public SkillType skillType;
	public float StudyTime;
	public Dictionary<string,object> Effects;
	public Dictionary<ResourceTypes,int> ReqResources;
}




public class SkillController : Singleton<SkillController> {

	public string pathToIcon = "Textures/Skills/";

	/// <summary>
	/// Must be 1 or 2 when CheckForModuleUpgrade runs, since SkillCountInCategoryLevel only has
	/// those keys.
	/// </summary>
	public int ShelterLevel;

	public Dictionary<string, List<string>> BuildList = new Dictionary<string, List<string>> ();
	public Dictionary<string, List<string>> CategoryList = new Dictionary<string, List<string>>();
	public Dictionary<string, SkillInfo> SkillList = new Dictionary<string, SkillInfo>();

	private string pathFile = "Data/SkillList";

	public SkillController()
	{
		Parse ();
	}

	private void Parse()
	{
		// If the resource is missing, asset is null and the next line throws; a missing id
		// attribute below also throws.
		TextAsset asset = (TextAsset)Resources.Load (pathFile);
		XmlDocument doc = new XmlDocument ();
		doc.InnerXml = asset.text;

		XmlNodeList skills = doc.GetElementsByTagName ("Skill");

		foreach (XmlNode skill in skills) {
			string id = string.Empty;
			string category = string.Empty;
			string build = string.Empty;
			int reqShelter = 0;
			float studyTime = 0;
			string ReqSkill = string.Empty;
			SkillType modifyType = SkillType.statchange;
			Dictionary<string, object> effects = new Dictionary<string, object>();
			Dictionary<ResourceTypes,int> resoursesReq = new Dictionary<ResourceTypes, int>();

			id = skill.Attributes["id"].Value;
			// Category and build ids come from the parent and grandparent elements, so the XML
			// must nest Skill inside category inside build.
			XmlNode categoryNode = skill.ParentNode;
			category = categoryNode.Attributes["id"].Value;

			XmlNode buildNode = categoryNode.ParentNode;
			build = buildNode.Attributes["id"].Value;

			if(!BuildList.ContainsKey(build)){
				BuildList.Add(build,new List<string>());
			}
			if(!BuildList[build].Contains(category)){
				BuildList[build].Add(category);
			}
			
			if(!CategoryList.ContainsKey(category)){
				CategoryList.Add(category,new List<string>());
			}
			if(!CategoryList[category].Contains(id)){
				CategoryList[category].Add(id);
			}

			// Child names are matched case-insensitively and unknown ones are ignored; several
			// param elements add several effects, but the last one's type sets skillType.
			foreach (XmlNode childNode in skill.ChildNodes) {
				switch(childNode.Name.ToLower()){
				
				case "requestskill":
					ReqSkill = childNode.InnerText;
					break;
				case "requestshelterlevel":
					reqShelter = Convert.ToInt32(childNode.InnerText);
					break;
				case "param":
					modifyType =  (SkillType)Convert.ToInt32(childNode.Attributes["type"].Value);
					effects.Add(childNode.Attributes["id"].Value, childNode.Attributes["value"].Value);
					break;
				case "resourcesrequest":
					// Expects lowercase attributes named after the resource types, such as wood; a
					// second resourcesrequest element throws on the duplicate key.
					resoursesReq.Add(ResourceTypes.Wood, Convert.ToInt32(childNode. Attributes[ResourceTypes.Wood.ToString().ToLower()].Value));
					resoursesReq.Add(ResourceTypes.Stone, Convert.ToInt32(childNode.Attributes[ResourceTypes.Stone.ToString().ToLower()].Value));
					resoursesReq.Add(ResourceTypes.Leather, Convert.ToInt32(childNode.Attributes[ResourceTypes.Leather.ToString().ToLower()].Value));
					resoursesReq.Add(ResourceTypes.Iron, Convert.ToInt32(childNode.Attributes[ResourceTypes.Iron.ToString().ToLower()].Value));
					break;
				case "studytime":
					studyTime = Convert.ToSingle(childNode.InnerText);
					break;
				}
			
			}


			SkillInfo info = new SkillInfo ();
			info.id = id;
			info.category = category;
			info.build = build;
			info.ReqShelterLevel = reqShelter;
			info.StudyTime = studyTime;
			info.skillType = modifyType;
			info.Effects = effects;
			info.ReqSkill = ReqSkill;
			info.ReqResources = resoursesReq;
		
			
			SkillList.Add(info.id, info);
		}
	}

	/// <summary>
	/// Доступен ли скилл?
	/// </summary>
	public SkillInfo CheckAvailableSkill(MainStats stats, string category) 
	{
		// Each match overwrites the previous one, so the last learnable skill in category order is
		// returned: not yet achieved, shelter level at most ShelterLevel, required skill achieved.
		// With no match, id stays unset and null is returned.
		SkillInfo availableSkill = new SkillInfo ();
		
		List<string> skills = CategoryList [category];
		
		foreach (string skillId in skills) {
			SkillInfo skill = SkillList[skillId];
			if(!stats.AchievedSkills.ContainsKey(skill.id) && skill.ReqShelterLevel<= ShelterLevel && stats.AchievedSkills.ContainsKey(skill.ReqSkill)){
				availableSkill = skill;
			}
		}
		if (availableSkill.id != string.Empty) {
			return availableSkill;
		} else {
			return null;
		}
	}
	
	public List<SkillInfo> GetAchievedSkillsInCategory(MainStats stats, string category){
		List<SkillInfo> achSkills = new List<SkillInfo>();

		List<string> skills = CategoryList [category];

		foreach (string skillid in skills) {
			if(stats.AchievedSkills.ContainsKey(skillid)){
				achSkills.Add (SkillList[skillid]);
			}		
		}
		
		// Returns null rather than an empty list, so callers must check.
		if (achSkills.Count > 0) {
			return achSkills;
		} else {
			return null;
		}
	}

	public Dictionary<int, int> SkillCountInCategoryLevel(string category){
		Dictionary<int, int> countByLevel = new Dictionary<int, int> ();

		List<string> skills = CategoryList [category];

		// Only levels 1 and 2 are seeded; any other ReqShelterLevel makes the indexer below throw.
		// Levels 1, 1, 2 give {1: 2, 2: 1}.
		for (int i =0; i<2; i++) {
			countByLevel.Add (i+1, 0);
		}

		foreach (string skillid in skills) {
			SkillInfo skill = SkillList[skillid];
			countByLevel[skill.ReqShelterLevel] = countByLevel[skill.ReqShelterLevel] +1;
		}

		return countByLevel;
	}
		
	/// <summary>
	/// Доступны ли прокачка здания.
	/// </summary>
	public SkillInfo CheckForModuleUpgrade(MainStats stat, string buildId)
	{
		SkillInfo upgrade = new SkillInfo ();

		List<SkillInfo> achievedSkills = new List<SkillInfo>();

		List<string> cats = BuildList[buildId];

		// Counts only the skills at the current shelter level but collects achieved skills from
		// every level, skipping cat_shelterUpgrade in both.
		int levelSkillCount = 0;
		foreach (string c in cats) {
			if(c!="cat_shelterUpgrade"){
				levelSkillCount += SkillCountInCategoryLevel(c)[this.ShelterLevel];
				List<SkillInfo> catSkills = this.GetAchievedSkillsInCategory(stat, c);
				if(catSkills!=null){
					achievedSkills.AddRange(catSkills.ToArray());
				}
			}
		}

		int achievedCount = achievedSkills.Count;
		if (achievedCount > 0) {
			// Integer division sets the threshold: 6 or 7 skills at this level both need at
			// least 4 achieved, and fewer return null.
			if(achievedCount >= ((levelSkillCount/2)+1)){

				// Offers the first unachieved skill of the build's first listed category; if all
				// are achieved, ReqResources stays null and null is returned.
				string catid = BuildList[buildId][0];
				
				for (int i =0; i<this.CategoryList[catid].Count; i++) {
					if(!stat.AchievedSkills.ContainsKey(this.CategoryList[catid][i])){
						upgrade = this.SkillList[this.CategoryList[catid][i]];
						break;
					}
				}

				if(upgrade.ReqResources!=null){
					return upgrade;
				}else{
					return null;
				}

			}else{
				return null;
			}
		} else {
			return null;
		}
	}
}
