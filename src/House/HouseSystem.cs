/*
 * Parses the house list XML from Resources into a map of house parameters keyed by id when the
 * singleton is built. It then instantiates house prefabs and answers parameter lookups from that
 * map. ParseHouseParams reads each house node and passes stages to GetStageParam, which collects
 * randomItems through GetItemParam and GetPositionFromNode. The nested structs are value types, so
 * lookups return copies whose lists and arrays are still shared references.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

namespace House
{
	public class HouseSystem : Singleton<HouseSystem>
	{
		private Dictionary<int, HouseParameter> housesParameter;

		public HouseSystem()
		{
			LoadProperties();
		}

		public void LoadProperties()
		{
			// The map is recreated on each call, so reloading replaces the data rather than
			// merging it.
			housesParameter = new Dictionary<int, HouseParameter>();
			TextAsset textAsset = Resources.Load("Data/HouseList") as TextAsset;
			XmlDocument xml = new XmlDocument();
			xml.XmlResolver = null;
			xml.LoadXml(textAsset.text);

			XmlNodeList houseNodes = xml.SelectSingleNode("houses").ChildNodes;

			foreach (XmlNode houseNode in houseNodes) {
				var parameter = ParseHouseParams(houseNode);
				// A repeated house id makes Add throw.
				housesParameter.Add(parameter.Id, parameter);
			}
		}

		private HouseParameter ParseHouseParams(XmlNode houseNode)
		{
			// Members for nodes missing from the XML keep their defaults: Stages, EffectsId,
			// Quests, PrefabPath and KeyId stay null. A null KeyId is what lets Door start
			// unlocked.
			HouseParameter parameters = new HouseParameter();

			// The id is the first attribute, whatever its name is.
			parameters.Id = int.Parse(houseNode.Attributes[0].Value);

			//base nodes
			foreach (XmlNode node in houseNode.ChildNodes) {
				switch (node.Name) {
					case "housePrefab":
						parameters.PrefabPath = node.InnerText;
						break;

					case "stages":
						parameters.Stages = new List<HouseStageParam>();
						foreach (XmlNode stageNode in node.ChildNodes) {
							var stageParam = GetStageParam(stageNode);
							parameters.Stages.Add(stageParam);
						}
						break;
					case "keyId":
						parameters.KeyId = node.InnerText;
						break;
					case "effects":
						// Each effect id is its child node's first attribute.
						parameters.EffectsId = new string[node.ChildNodes.Count];
						for (int i = 0; i < node.ChildNodes.Count; i++) {
							parameters.EffectsId[i] = node.ChildNodes[i].Attributes[0].Value;
						}
						break;
					case "quests":
						parameters.Quests = new HouseQuest[node.ChildNodes.Count];
						for (int i = 0; i < node.ChildNodes.Count; i++) {
							foreach (XmlAttribute atr in node.ChildNodes[i].Attributes) {
								if (atr.Name == "id") {
									// HouseQuest is a struct, so indexing the array writes into
									// the element itself. An element without these attributes
									// keeps a null Id or a Sequence of 0.
									parameters.Quests[i].Id = atr.Value;
								} else if (atr.Name == "sequence") {
									parameters.Quests[i].Sequence = int.Parse(atr.Value);
								}
							}
						}
						break;
					case "dialog":
						// DialogId is nullable and stays null when there is no dialog node.
						parameters.DialogId = int.Parse(node.Attributes[0].Value);
						break;
					default:
						Debug.LogWarningFormat("HouseParameter.Unknown node: {0}", node.Name);
						break;
				}
			}

			return parameters;
		}

		private HouseStageParam GetStageParam(XmlNode stageNode)
		{
			HouseStageParam parameters = new HouseStageParam();
			parameters.Id = int.Parse(stageNode.Attributes[0].Value);
			// Items starts empty, so a stage with no randomItems node yields an empty list; other
			// child nodes are ignored.
			parameters.Items = new List<HouseItem>();
			foreach (XmlNode node in stageNode.ChildNodes) {
				if (node.Name == "randomItems") {
					foreach (XmlNode itemNode in node.ChildNodes) {
						HouseItem itemParameter = GetItemParam(itemNode);
						parameters.Items.Add(itemParameter);
					}
				}
			}
			return parameters;
		}

		private HouseItem GetItemParam(XmlNode itemNode)
		{
			HouseItem parameters = new HouseItem();
			foreach (XmlNode node in itemNode.ChildNodes) {
				switch (node.Name) {
					case "chance":
						// A whole percentage, compared in HouseStage.CreateItem against 0 to 99.
						parameters.Chance = int.Parse(node.InnerText);
						break;
					case "id":
						parameters.Id = node.InnerText;
						break;
					case "position":
						parameters.Position = GetPositionFromNode(node);
						break;
					default:
						Debug.LogWarningFormat("HouseParameter.Unknown node: {0}", node.Name);
						break;
				}
			}

			return parameters;
		}

		private Vector3 GetPositionFromNode(XmlNode positionNode)
		{
			Vector3 pos = new Vector3();
			foreach (XmlAttribute atr in positionNode.Attributes) {
				switch (atr.Name) {
					case "x":
						// Coordinates are parsed as integers, so only whole-number positions
						// parse; an axis with no attribute stays 0.
						pos.x = int.Parse(atr.Value);
						break;
					case "y":
						pos.y = int.Parse(atr.Value);
						break;
					case "z":
						pos.z = int.Parse(atr.Value);
						break;
				}
			}

			return pos;
		}

		public HouseObject CreateHouse(int theId)
		{
			// An unknown id throws KeyNotFoundException from the dictionary lookup.
			GameObject prefab = Resources.Load(housesParameter[theId].PrefabPath) as GameObject;
			return Object.Instantiate(prefab).GetComponent<HouseObject>();
		}

		public HouseParameter GetHouseParameters(int idHouse)
		{
			return housesParameter[idHouse];
		}


		public struct HouseParameter
		{
			public int Id { get; set; }
			public List<HouseStageParam> Stages { get; set; }
			public string[] EffectsId { get; set; }
			public HouseQuest[] Quests { get; set; }
			public string PrefabPath { get; set; }
			public string KeyId { get; set; }

			/// <summary>
			/// A backing field keeps "no dialog" (null) apart from dialog 0.
			/// </summary>
			private int? dialogId;

			public int? DialogId {
				get { return dialogId; }
				set { dialogId = value; }
			}
		}

		public struct HouseStageParam
		{
			public int Id { get; set; }
			public List<HouseItem> Items { get; set; }
		}

		public struct HouseItem
		{
			public int Chance { get; set; }
			public string Id { get; set; }
			public Vector3 Position { get; set; }
		}

		public struct HouseQuest
		{
			public string Id { get; set; }
			public int Sequence { get; set; }
		}
	}
}
