/*
 * Lays out a skill tree for one building, identified by buildID, inside fixed category rows. Start
 * derives spacing from the icon prefab width, reads category ids from the build list and counts
 * skills per category and level. BuildTree destroys the previous tree, reports any module upgrade,
 * positions the level columns and then walks each category left to right. An x cursor moves as
 * achieved and available skills are placed, and empty slots are padded with long lines so columns
 * line up. Update keeps the tint of not-yet-achieved icons in step with the inventory.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SkillTreeBuilder : MonoBehaviour 
{	
	public ShelterWindow shelterWindow;
	public ShelterModule myModule;
	
	public GameObject categoryIcon;
	public GameObject categoryName;
	
	public GameObject skillIcon;
	public GameObject lineObject;
	public GameObject hintObject;
	
	private Vector3 instVector = Vector3.zero;
	/// <summary>
	/// Rotation of 90° about z applied to category names.
	/// </summary>
	private Vector3 catVector = new Vector3(0, 0, 90);
	/// <summary>
	/// Both derive from icon width in Start: for an 80-wide icon, basicLineDistance is 20 and
	/// categoryStartDistance is 60.
	/// </summary>
	private float categoryStartDistance;
	private float basicLineDistance;
	
	private Vector2 iconWidth;
	private Vector2 lineWidth;
	
	[SerializeField]
	private RectTransform bgRect;
	
	public GameObject[] categoryObjects;
	
	public GameObject[] levelObjects;
	/// <summary>
	/// Cursor state shared by BuildTree, DrawLongLine and DrawLineIconSet: the 1-based level being
	/// filled and how many of its slots are used.
	/// </summary>
	private int currentGeneratingLevel = 1;
	private int currentSkillOnLevel;
	private SkillInfo availableSkill;
	private SkillInfo availableUpgrade;
	
	public string buildID;
	
	public string upgradeID;
	
	public string[] categoryIDs;
	
	/// <summary>
	/// One map per category from 1-based level to skill count, in categoryIDs order.
	/// </summary>
	List<Dictionary<int, int>> categoryMatrix = new List<Dictionary<int, int>>();
	/// <summary>
	/// Widest skill count per level across categories; only two levels are held, and keys index it
	/// as key-1.
	/// </summary>
	int[] maxSkillsInLevel = new int[2];
	
	List<SkillInfo> achievedSkillsInCat = new List<SkillInfo>();
	bool isLongLine;
	
	/// <summary>
	/// Icons not yet achieved, whose tint Update refreshes.
	/// </summary>
	List<SkillIcon> allAvailableSkills = new List<SkillIcon>();
	
	/// <summary>
	/// Everything BuildTree creates, so the next build can destroy it.
	/// </summary>
	List<GameObject> skillTreeParts = new List<GameObject>();

	bool isStart;
	
	private void Start()
	{
		iconWidth = skillIcon.GetComponent<RectTransform>().sizeDelta;
		lineWidth = lineObject.GetComponent<RectTransform>().sizeDelta;
		
		basicLineDistance = iconWidth.x/4;
		categoryStartDistance = basicLineDistance * 3;
		
		categoryIDs = new string[categoryObjects.Length];
		
		for (int i = 0; i < maxSkillsInLevel.Length; i++) 
		{
			maxSkillsInLevel[i] = 0;
		}
		//Ńîçäŕĺě ěŕňđčöó ęŕňĺăîđčé č ńęčëëîâ, řčđčíč äňě ÷ňćáű đĺńóíęč äĺđĺâŕ ńęčëëîâ ńîîňâĺňńâîâŕëč ÷čńëó óđîâíĺé č ńęčëëîâ â
		//ęŕćäîé ęŕňĺăîđčč íŕ ęŕćäîě óđîâíĺ
		
		for (int i = 1; i < 
		     Singleton<SkillController>.GetInstance().BuildList[buildID].Count - (buildID == "shelter"? 1 : 0); i++) 
		{
			// Entry 0 of the build list is the upgrade id, so categories start at entry 1; for
			// "shelter" the last entry is also left out.
			categoryIDs[i - 1] = Singleton<SkillController>.GetInstance().BuildList[buildID][i];
		}
		
		for (int i = 0; i < categoryIDs.Length; i++)
		{
			categoryMatrix.Add(Singleton<SkillController>.GetInstance().SkillCountInCategoryLevel(categoryIDs[i]));
		}
		isStart = true;
	}
	
	//Bvěĺë÷ňíő
	public void BuildTree()
	{
		// BuildTree may run before Unity calls Start, so it runs Start itself; isStart keeps it
		// from running twice through this path.
		if(!isStart)
			Start();
		
		//Ďđîâĺđ˙ĺě íŕëč÷čĺ ěîäóë˙-ŕďăđĺéäŕ
		upgradeID = Singleton<SkillController>.GetInstance().BuildList[buildID][0];
		
		// Only "shelter" and "workshop" look up an upgrade; any other buildID keeps the value from
		// an earlier build.
		switch (buildID) 
		{
		case "shelter":
			availableUpgrade = Singleton<SkillController>.GetInstance().CheckForModuleUpgrade(shelterWindow.playerStats, buildID);
			break;
		case "workshop":
			availableUpgrade = Singleton<SkillController>.GetInstance().CheckAvailableSkill(shelterWindow.playerStats, upgradeID);
			break;
			
		default:
			break;
		}

		if(availableUpgrade != null)
		{
			myModule.UpgradeAvailable(availableUpgrade);
		}
		
		for (int i = 0; i < categoryMatrix.Count; i++) 
		{
			foreach (var levelCount in categoryMatrix[i]) 
			{
				// Takes the maximum per level over all categories; Start zeroes the counts,
				// BuildTree does not, so on later builds they only grow.
				if(levelCount.Value > maxSkillsInLevel[levelCount.Key-1])
				{
					maxSkillsInLevel[levelCount.Key-1] = levelCount.Value;
				}
			}
		}
		
		instVector.x = 0;
		// Each level column is offset by the widest previous level. With icon 80: level 1 sits at
		// 80+60+20=160, and if level 1 holds 2 skills, level 2 sits at 160+2×100=360. Empty levels
		// are hidden but still placed.
		for (int i = 0; i < levelObjects.Length; i++) 
		{
			if(maxSkillsInLevel[i] == 0)
			{
				levelObjects[i].SetActive(false);
			}
			if(i == 0)
			{
				instVector.x += iconWidth.x + categoryStartDistance + basicLineDistance;
			}
			else
			{
				instVector.x += ((iconWidth.x + basicLineDistance) * maxSkillsInLevel[i - 1]);
			}
			levelObjects[i].transform.localPosition = instVector;
		}
		allAvailableSkills.Clear();
		for (int i = 0; i < skillTreeParts.Count; i++) 
		{
			Destroy(skillTreeParts[i]);
		}
		skillTreeParts.Clear();
		
		//Âűâîäčě ńîîáůĺíčĺ
		if(buildID == "workshop" && Singleton<SkillController>.GetInstance().ShelterLevel == 1)
		{
			GameObject hint = Instantiate(hintObject, transform.position, Quaternion.identity);
			skillTreeParts.Add(hint);
			hint.transform.SetParent(bgRect, true);
			hint.transform.localScale = Vector3.one;
			hint.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		}
		
		for (int i = 0; i < categoryObjects.Length; i++) 
		{
			currentGeneratingLevel = 1;
			currentSkillOnLevel = 0;
			
			isLongLine = false;
			
			availableSkill = null;
			
			// Each category restarts at half an icon width, where its rotated name goes.
			instVector.x = iconWidth.x/2;
			
			GameObject catName = Instantiate(categoryName, categoryObjects[i].transform.position, Quaternion.identity);
			
			skillTreeParts.Add(catName);
			
			catName.transform.SetParent(categoryObjects[i].transform, true);
			
			catName.transform.localScale = Vector3.one;
			
			catName.transform.localPosition = instVector;
			
			catName.transform.localRotation = Quaternion.Euler(catVector);

			catName.GetComponent<Text>().text = LocalizationSystem.GetInstance().GetText("Skill:" + categoryIDs[i]).ToUpper();
			
			achievedSkillsInCat = Singleton<SkillController>.GetInstance().GetAchievedSkillsInCategory(shelterWindow.playerStats, categoryIDs[i]);
			availableSkill = Singleton<SkillController>.GetInstance().CheckAvailableSkill(shelterWindow.playerStats, categoryIDs[i]);
			
			// Categories with neither achieved nor available skills get only their name.
			if(achievedSkillsInCat != null || availableSkill != null)
			{
				instVector.x += iconWidth.x/2;
				
				// After this step the cursor is at one icon width (80), where the opening line of
				// width categoryStartDistance starts.
				lineWidth.x = categoryStartDistance;
				
				GameObject line = Instantiate(lineObject, categoryObjects[i].transform.position, Quaternion.identity);
				
				skillTreeParts.Add(line);
				
				line.GetComponent<RectTransform>().sizeDelta = lineWidth;
				
				line.transform.SetParent(categoryObjects[i].transform, true);
				
				line.transform.localScale = Vector3.one;
				
				line.transform.localPosition = instVector;
				
				if(achievedSkillsInCat != null)
				{
					//Ĺńëč ďîëó÷ŕĺňń˙ ńďčńîę ĺůĺ äîńňóďíűő óćĺ ńęčëëîâ...
					for (int j = 0; j < achievedSkillsInCat.Count; j++) 
					{
						//Ĺńëč ńęčëëű íŕ ýňîě óđîâíĺ ˙âë˙ţňń˙ ńęčëëŕěč, ňî ďĺđĺőîäčě íŕ ńëĺäóţůčé óđîâĺíü č ćäĺě ďîęŕ îáíŕđóćčě ďĺđâűé ńęčëë
						//íŕ ýňîě óđîâíĺ
						if(achievedSkillsInCat[j].ReqShelterLevel == currentGeneratingLevel)
						{
							// Achieved skills are expected in level order: a skill matching the
							// current level is drawn in the next slot.
							DrawLineIconSet(i, true, achievedSkillsInCat[j]);
						}
						else
						{
							//Ďđîńňî ďđîâĺđ˙ĺě, ÷ňî áű ňî÷íî áűëî íŕěĺđĺíî íóćíîĺ ęîëč÷ĺńňâî ďóńňűő áëîęîâ äî ńëĺäóţůĺăî ńęčëëŕ...
							while(currentSkillOnLevel != maxSkillsInLevel[currentGeneratingLevel - 1])
							{
								// For a skill on a later level, fills the rest of the current
								// level with long lines, moves to the next level, and j-- repeats
								// the same skill there.
								DrawLongLine(i, achievedSkillsInCat[j]);
							}
							
							currentGeneratingLevel++;
							currentSkillOnLevel = 0;
							j--;
						}
					}
				}
				
				//Ĺńëč ňĺęóů˙ůčé ńęčëëű çŕęîí÷čëčńü č ěű íŕçíŕ÷ŕĺě ńëĺäóţůčé ńęčëë äë˙ ďđčîáđĺňĺíč˙
				if(availableSkill != null)
				{
					if(availableSkill.ReqShelterLevel == currentGeneratingLevel)
					{
						DrawLineIconSet(i, false, availableSkill);
					}
					else
					{
						// Available skill is drawn after the achieved ones, padding and advancing
						// a level first if it belongs further on.
						while(currentSkillOnLevel != maxSkillsInLevel[currentGeneratingLevel - 1])
						{
							DrawLongLine(i, availableSkill);
						}
						
						currentGeneratingLevel++;
						currentSkillOnLevel = 0;
						
						DrawLineIconSet(i, false, availableSkill);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Calculates position of an object and instantiates it in given parent
	/// </summary>
	/// <param name='_curCat'>
	/// Number of the category (that is also a parent of object)
	/// </param>
	private void DrawLongLine(int _curCat, SkillInfo _skill)
	{
		
		// Very first slot of a category jumps categoryStartDistance; any other slot moves half an
		// icon, from the previous icon's centre to its edge.
		if(currentGeneratingLevel == 1 && currentSkillOnLevel == 0)
		{
			instVector.x += categoryStartDistance;
		}
		else
		{
			instVector.x += iconWidth.x/2;
		}
		
		// A long line spans one empty slot, icon plus gap (100 for an 80-wide icon), the same
		// pitch as an icon slot.
		lineWidth.x = basicLineDistance + iconWidth.x;
		
		GameObject iconLine = Instantiate(lineObject, categoryObjects[_curCat].transform.position, Quaternion.identity);
		
		skillTreeParts.Add(iconLine);
		
		iconLine.GetComponent<RectTransform>().sizeDelta = lineWidth;
		
		iconLine.transform.SetParent(categoryObjects[_curCat].transform, true);
		
		iconLine.transform.localScale = Vector3.one;
		
		iconLine.transform.localPosition = instVector;
		
		isLongLine = true;
		
		currentSkillOnLevel++;
	}
	
	/// <summary>
	/// Calculates position of an object and instantiates it in given parent.
	/// </summary>
	/// <param name='_curCat'>
	/// Number of the category (that is also a parent of object)
	/// </param>
	private void DrawLineIconSet(int _curCat, bool _achieved, SkillInfo _skill)
	{		
		// First slot of a category, counting level 2 as first when level 1 is empty everywhere,
		// jumps past the opening line.
		if(currentSkillOnLevel == 0 && (currentGeneratingLevel == 1 || (maxSkillsInLevel[0] == 0 && currentGeneratingLevel == 2)))
		{
			instVector.x += categoryStartDistance;
		}
		else
		{
			// After a long line the cursor is still at its start, so it skips the whole slot
			// width.
			if(isLongLine)
			{
				instVector.x += basicLineDistance + iconWidth.x;
				isLongLine = false;
			}
			else
			{
				instVector.x += iconWidth.x/2;
			}
		}
		
		lineWidth.x = basicLineDistance;
		
		GameObject iconLine = Instantiate(lineObject, categoryObjects[_curCat].transform.position, Quaternion.identity);
		
		skillTreeParts.Add(iconLine);
		
		iconLine.GetComponent<RectTransform>().sizeDelta = lineWidth;
		
		iconLine.transform.SetParent(categoryObjects[_curCat].transform, true);
		
		iconLine.transform.localScale = Vector3.one;
		
		iconLine.transform.localPosition = instVector;
		
		// Moves from the connector to the icon centre. Trace with icon 80: cursor 80, +60 = 140
		// for the connector, +60 = 200 centre; the next icon goes 240, then 300, a 100 pitch.
		instVector.x += basicLineDistance + iconWidth.x/2;
		
		GameObject newIcon = Instantiate(skillIcon, categoryObjects[_curCat].transform.position, Quaternion.identity);
		
		skillTreeParts.Add(newIcon);
		
		newIcon.transform.SetParent(categoryObjects[_curCat].transform, true);
		
		newIcon.transform.localScale = Vector3.one;
		
		newIcon.transform.localPosition = instVector;
		
		SkillIcon mySkillIcon = newIcon.GetComponent<SkillIcon>();
		
		mySkillIcon.info = _skill;
		
		mySkillIcon.icon.sprite = Resources.Load<Sprite>(Singleton<SkillController>.GetInstance().pathToIcon + _skill.id);
		
		if(_achieved)
		{
			mySkillIcon.SetAchieved();
		}
		else
		{
			
			allAvailableSkills.Add(mySkillIcon);
			
			
			// Affordable only if each of the four resources needed is no more than the inventory
			// holds.
			if(_skill.ReqResources[ResourceTypes.Wood]
			   <= shelterWindow.playerStats.mainLogic.Inventory.GetItemCount("Item:Wood")
			   && _skill.ReqResources[ResourceTypes.Stone]
			   <= shelterWindow.playerStats.mainLogic.Inventory.GetItemCount("Item:Stone")
			   && _skill.ReqResources[ResourceTypes.Leather]
			   <= shelterWindow.playerStats.mainLogic.Inventory.GetItemCount("Item:Leather")
			   && _skill.ReqResources[ResourceTypes.Iron]
			   <= shelterWindow.playerStats.mainLogic.Inventory.GetItemCount("Item:Iron"))
			{
				mySkillIcon.CanBeAchieved();
			}
			else
			{
				mySkillIcon.NotEnoughRes();

			}
		}
		currentSkillOnLevel++;
		// Level advances here only when the category has an available skill; otherwise the
		// mismatch branch in BuildTree advances it.
		if(availableSkill != null && currentSkillOnLevel == maxSkillsInLevel[currentGeneratingLevel - 1])
		{
			currentGeneratingLevel++;
			currentSkillOnLevel = 0;
		}

	}
	void Update()
	{
		if(allAvailableSkills.Count != 0)
		{
			foreach (var item in allAvailableSkills) 
			{
				if(item.info.ReqResources[ResourceTypes.Wood]
				   <= shelterWindow.playerStats.mainLogic.Inventory.GetItemCount("Item:Wood")
				   && item.info.ReqResources[ResourceTypes.Stone]
				   <= shelterWindow.playerStats.mainLogic.Inventory.GetItemCount("Item:Stone")
				   && item.info.ReqResources[ResourceTypes.Leather]
				   <= shelterWindow.playerStats.mainLogic.Inventory.GetItemCount("Item:Leather")
				   && item.info.ReqResources[ResourceTypes.Iron]
				   <= shelterWindow.playerStats.mainLogic.Inventory.GetItemCount("Item:Iron"))
				{
					// Calls CanBeAchieved or NotEnoughRes only when the state changes, because
					// each resets the tint and would wipe the white hover tint every frame.
					if(!item.active)
					{
						item.CanBeAchieved();
					}
						
				}
				else
				{
					if(!item.notEnoughRes)
						item.NotEnoughRes();
				}
			}
		}
	}
}
