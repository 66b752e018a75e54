/*
 * Reads the color list XML from Resources once, when the singleton is constructed, into a map from
 * id to color that GetColor then serves.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class ColorSystem : Singleton<ColorSystem>
{
	
	private Dictionary<string,Color> colors;
	
	public ColorSystem()
	{
		colors = new Dictionary<string, Color>();
		LoadProperties();
	}
	
	private void LoadProperties()
	{
		TextAsset textAsset = Resources.Load("Data/ColorList") as TextAsset;
		
		var xml = new XmlDocument();
		xml.XmlResolver = null;
		xml.LoadXml(textAsset.text);
		
		XmlNodeList colorsNodes = xml.SelectSingleNode("color_list").ChildNodes;
		
		foreach (XmlNode node in colorsNodes)
		{
			string id = null;
			Color color = new Color();
			foreach (XmlAttribute atr in node.Attributes)
			{
				switch (atr.Name)
				{
					case "id":
						id = atr.Value;
						break;
					case "color_html":
						// A failed parse only logs an error; the entry is still added below.
						if (!ColorUtility.TryParseHtmlString(atr.Value, out color))
						{
							Debug.LogError("ColorSystem.Not correct color html");
						}
						break;
					default:
						Debug.LogWarningFormat("ColorSystem.Unknown attribute name:{0}", atr.Name);
						break;
				}
			}
			// A node with no id attribute, or an id already seen, makes Add throw and stops
			// loading.
			colors.Add(id,color);
		}
	}

	public Color GetColor(string idColor)
	{
		// An unknown id throws KeyNotFoundException.
		return colors[idColor];
	}
}
