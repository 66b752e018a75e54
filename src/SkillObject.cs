/*
 * Holds one SkillInfo; Use records the skill's id in the given MainStats and, for stat-change
 * skills, looks up each effect's stat by key.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillObject : MonoBehaviour {

	SkillInfo info;
	public bool achieved = false;

	public SkillObject(SkillInfo _info){
		info = _info;
	}

	void Use(MainStats stat){
		stat.AddSkill (info.id);
		if(info.skillType == SkillType.statchange){
		foreach (KeyValuePair<string, object> kvp in info.Effects){
				Stat s = stat.GetStat(kvp.Key);

		}

		}
	}
}
