/*
 * Loads stacking rules from the Data/StackEffectBalance resource at construction and exposes them
 * keyed by the id of an added effect. Parse reads each AddedEffect element, and ParseConditionList
 * turns its children into StackCondition values. ParseQuearedEffects then counts the ids each
 * condition lists. Children at both levels are read through their attributes. Comment or text
 * nodes there have no attribute collection, so they make the loops throw.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class EffectStackSystem : Singleton<EffectStackSystem>
{
	const string pathFile = "Data/StackEffectBalance";
	Dictionary<string, List<StackCondition>> balance;
	public Dictionary<string, List<StackCondition>> Balance{get{return balance;}}
	
	public struct StackCondition
	{
		/// <summary>
		/// Maps each listed effect id to the number of times it appears in the condition.
		/// </summary>
		public Dictionary<string, int> quaredEffectIDS;
		public string resultEffectID;
		public StackEffectCreateType type;
	}
	
	public enum StackEffectCreateType
	{
		/// <summary>
		/// Type attribute values are integers cast straight to these members. A condition without a
		/// type attribute stays NONE.
		/// </summary>
		NONE = -1,
		DellAll_CurrEffectNewEffect = 0,
		DellAll_NewEffect = 1,
		NewEffect = 2
	}
	
	public EffectStackSystem()
	{
		balance = Parse();
	}
	
	Dictionary<string, List<StackCondition>> Parse()
	{
		//load file with balance
		TextAsset rawBalance = (TextAsset)Resources.Load(pathFile);
		
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.InnerXml = rawBalance.text;
		
		XmlNodeList listOfConditionCase = xmlDocument.GetElementsByTagName("AddedEffect");
		
		// Declared outside the loop, so an AddedEffect without an id attribute reuses the previous
		// element's id.
		string addedEffectID = string.Empty;
		
		Dictionary<string, List<StackCondition>> conditions = new Dictionary<string, List<StackCondition>>();
		
		foreach (XmlNode addedEffect in listOfConditionCase) 
		{
			foreach (XmlAttribute attr in addedEffect.Attributes) 
			{
				switch (attr.Name.ToLower()) 
				{
				case "id":
					addedEffectID = attr.Value;
					break;
				}
			}
			
			List<StackCondition> conditionList = ParseConditionList(addedEffect);
			
			// Dictionary.Add throws ArgumentException when two AddedEffect elements share an id.
			conditions.Add(addedEffectID, conditionList);
		}
		
		return conditions;
	}
	
	List<StackCondition> ParseConditionList(XmlNode addedEffect)
	{
		List<StackCondition> conditionList = new List<StackCondition>();
		
		foreach (XmlNode condition in addedEffect.ChildNodes) 
		{
			string resultID = string.Empty;
			StackEffectCreateType type = StackEffectCreateType.NONE;
			
			foreach (XmlAttribute attr in condition.Attributes) 
			{
				switch (attr.Name.ToLower()) 
				{
				case "resultid":
					resultID = attr.Value;
					break;
				case "type":
					// XmlConvert.ToInt32 throws FormatException on non-integer text. An integer
					// outside the enum still casts without error.
					type = (StackEffectCreateType)XmlConvert.ToInt32(attr.Value);
					break;
				}
			}
			
			Dictionary<string, int> quaredEffects = ParseQuearedEffects(condition);
			
			StackCondition stCond;
			stCond.resultEffectID = resultID;
			stCond.type = type;
			stCond.quaredEffectIDS = quaredEffects;
			
			conditionList.Add(stCond);
		}
		
		return conditionList;
	}
	
	Dictionary<string, int> ParseQuearedEffects(XmlNode condition)
	{
		Dictionary<string, int> quaredEffects = new Dictionary<string, int>();
		
		foreach (XmlNode quaredEffect in condition.ChildNodes) 
		{
			string quaredEffectID = string.Empty;
			
			foreach (XmlAttribute attr in quaredEffect.Attributes) 
			{
				switch (attr.Name.ToLower()) 
				{
				case "id":
					quaredEffectID = attr.Value;
					break;
				}
			}
			
			// Example: three children with ids A, A, B give {A: 2, B: 1}.
			if (quaredEffects.ContainsKey(quaredEffectID))
				quaredEffects[quaredEffectID] += 1;
			else
				quaredEffects.Add(quaredEffectID, 1);
		}
		
		return quaredEffects;
	}
}
