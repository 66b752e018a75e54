/*
 * Reads effect definitions from the Data/EffectsList resource at construction and builds Effect
 * instances from them on demand. Parse turns each Effect element's attributes and behavior
 * children into an EffectInfo record keyed by id. CreateEffect copies that record's settings onto
 * a new Effect. It then creates each behavior class by reflection, passing the stored string
 * parameters plus a callback into the effect's BehaviorOver.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class EffectsSystem : Singleton<EffectsSystem> 
{
	#region Enums

	public enum EFFECT_IDS
	{
		Eff_BaseHealthEffect,
		Eff_BaseColdEffect,
		Eff_BaseHungerEffect,
		Eff_BaseStaminaEffect,
		Eff_Indigestion,
		Eff_Heat,
		Eff_Potion,
		Eff_DodgeConsequence,
		Eff_BonfireHealthRestore,
		Eff_WoodSubtraction,
		Eff_WinterStorm,
		Eff_CampfireHealthEffect,
	}

	#endregion

	#region Classes and structures

	/// <summary>
	/// Inside this class, this nested struct hides the top-level EffectInfo class of the same name.
	/// </summary>
	public struct EffectInfo
	{
		public string id;
		public EffectOverlayType overlayType;
		public string auraPath;
		public string texturePath;
		public string type;
		public bool visibleInPanel;
		public Dictionary<string, List<object>> behaviors;
		public string stackableEffectID;
		public string stackableCount;
        public bool popupInfo;
    }

	#endregion
	#region Fields
	
	const string pathFile = "Data/EffectsList";
	Dictionary<string, EffectInfo> effectsDictionary;

	#endregion

	#region Private methods

	public EffectsSystem()
	{
		effectsDictionary = new Dictionary<string, EffectInfo>();
		Parse();
	}

	void Parse()
	{
		//load file with balance
		TextAsset rawBalance = (TextAsset)Resources.Load(pathFile);

		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.InnerXml = rawBalance.text;

		XmlNodeList listOfEffects = xmlDocument.GetElementsByTagName("Effect");
		
		foreach (XmlNode effect in listOfEffects) 
		{
			string effectID = string.Empty;
			int overlayType = 0;
			string stackableEffectID = string.Empty;
			int stackableCount = 0;
            string auraPath = string.Empty;
			string texturePath = string.Empty;
			string type = string.Empty;
			bool visibleInPanel = true;
            bool popupInfo = false;

            foreach (XmlAttribute attr in effect.Attributes) 
			{
				// Attribute names are compared in lower case, so "OverlayType" and "overlaytype"
				// both match; unknown names are ignored.
				switch (attr.Name.ToLower()) 
				{
				case "id":
					effectID = attr.Value;
					break;
				case "overlaytype":
					// int.Parse throws FormatException on non-numeric text, and the exception
					// leaves the constructor.
					overlayType = int.Parse(attr.Value);
					break;
				case "stackableffectid":
					stackableEffectID = attr.Value;
					break;
				case "stackablecount":
					stackableCount = int.Parse(attr.Value);
					break;
				case "aurapath":
					auraPath = attr.Value;
					break;
				case "texturepath":
					texturePath = attr.Value;
					break;
				case "type":
					type = attr.Value;
					break;
				case "visibleinpanel":
                        // On failure TryParse sets visibleInPanel to false. A bad value such as
                        // "yes" therefore turns the default true into false.
                        if (bool.TryParse(attr.Value, out visibleInPanel))
                        {

                        } 
                        else
                        {
                            Debug.LogError("can't convert " + attr.Value + " to bool");
                        }
						break;
                case "popup_info":
                        // Exact, case-sensitive match: "True" gives false here, unlike
                        // bool.TryParse above.
                        popupInfo = attr.Value == "true";
                        break;
                }
			}
			
			EffectInfo info;
			info.id = effectID;
			info.overlayType = (EffectOverlayType)overlayType;
			info.stackableEffectID = stackableEffectID;
			info.stackableCount = stackableCount.ToString();
			info.behaviors = new Dictionary<string, List<object>>();
			info.auraPath = auraPath;
			info.texturePath = texturePath;
			info.type = type;
			info.visibleInPanel = visibleInPanel;
            info.popupInfo = popupInfo;
            
			foreach (XmlNode behavior in effect.ChildNodes) 
			{
				string behaviorName = string.Empty;
				
				foreach (XmlAttribute attr in behavior.Attributes) 
				{
					switch (attr.Name.ToLower()) 
					{
					case "id":
						behaviorName = attr.Value;
						break;
					}
				}
				
				List<object> paramsForBehavior = new List<object>();
				
				foreach (XmlNode item in behavior.ChildNodes) 
				{
					paramsForBehavior.Add(item.InnerText);
				}
				
				// Add throws on a repeated behavior id within one effect. A '+' suffix, stripped
				// in CreateEffect, lets one class appear twice under distinct keys.
				info.behaviors.Add(behaviorName, paramsForBehavior);
			}
			
			effectsDictionary.Add(info.id, info);
		}
	}

	#endregion

	#region Public methods

	public Effect CreateEffect(string id)
	{
		// Throws KeyNotFoundException for an id that is not in the list.
		EffectInfo info = effectsDictionary[id];
		Effect effect = new Effect(info.id, info.overlayType);
		effect.EffectStackableID = info.stackableEffectID;
		effect.EffectStackableCount = Convert.ToInt32(info.stackableCount);
		effect.EffectTexturePath = info.texturePath;
		effect.EffectAuraPath = info.auraPath;
		effect.EffectIsVisibleInPanel = info.visibleInPanel;
        effect.usePopupInfo = info.popupInfo;

		foreach(KeyValuePair<string, List<object>> behavior in info.behaviors) 
		{
			// The callback is added to the shared parameter list only for the constructor call and
			// removed right after. The stored list is therefore unchanged for the next
			// CreateEffect.
			BehaviorBase.BehaviorOverDelegate action = new BehaviorBase.BehaviorOverDelegate(effect.BehaviorOver);
            behavior.Value.Add(action);
			
			string behaviorId = behavior.Key;
			// Cuts from the last '+' to the end to get the class name. For example,
			// "StatTempChange+2" becomes "StatTempChange" and "A+b+c" becomes "A+b".
			if (behavior.Key.IndexOf('+') >= 0)
				behaviorId = behavior.Key.Remove(behavior.Key.LastIndexOf('+'));

			// Activator picks the constructor that matches the argument types. The XML must
			// therefore supply exactly as many string parameters as the class takes before its
			// callback: two for StatOnceChange, three for StatTempChange.
			effect.AddBehavior((BehaviorBase)Activator.CreateInstance(System.Type.GetType(behaviorId), behavior.Value.ToArray()));
            behavior.Value.Remove(action);
		}

		return effect;
	}

	public EffectInfo GetBalance(string id)
	{
		return effectsDictionary[id];
	}

	#endregion

}
