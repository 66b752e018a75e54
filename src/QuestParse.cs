/*
 * Loads the quest list from the XML text asset at Data/QuestList and builds a Quest for every
 * Quest element. It reads the id, once, timer and hintid attributes case-insensitively, and turns
 * the activedependency and completedependency children into QuestDependency lists. Quests whose
 * once attribute parses as true are also collected in a second list that GetOnceQuests hands
 * out; QuestSystem reads that list right after Parse. Each call to Parse appends to that list
 * again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// Загрузка списка заданий
/// </summary>
public class QuestParse : Singleton<QuestParse>
{
    private const string pathFile = "Data/QuestList";
    /// <summary>
    /// Filled only by Parse and returned by reference, so callers share it and their changes show
    /// here.
    /// </summary>
    private List<Quest> onceQuestList = new List<Quest>();

    /// <summary>
    /// Читает задания из файла ресурсов
    /// </summary>
    /// <returns>список заданий</returns>
    public List<Quest> Parse()
    {
        // Resources.Load takes the path without its extension, relative to a Resources folder.
        var textAsset = (TextAsset)Resources.Load(pathFile);
        var document = new XmlDocument();
        // With no resolver, external entities and DTDs named in the XML are not fetched.
        document.XmlResolver = null;
        document.InnerXml = textAsset.text;
        // Finds Quest elements at any depth, matching the name case-sensitively.
        var questNodes = document.GetElementsByTagName("Quest");
        var result = new List<Quest>();
        foreach (XmlNode questNode in questNodes)
        {
            var quest = new Quest();
            var isOnce = false;
            foreach (XmlAttribute attribute in questNode.Attributes)
            {
                switch (attribute.Name.ToLower())
                {
                    case "id":
                        quest.Id = attribute.Value;
                        break;
                    case "once":
                        // A value other than true or false, in any letter case, leaves isOnce
                        // false and logs an error.
                        if (!bool.TryParse(attribute.Value, out isOnce))
                        {
                            Debug.LogError("Cannot parse");
                        }
                        break;
                    case "timer":
                        var timer = 0f;
                        // Parsed with a dot decimal whatever the machine's culture; an unreadable
                        // timer is skipped silently, leaving 0, which means no delay.
                        if (float.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out timer))
                        {
                            quest.timer = timer;
                        }
                        break;
                    case "hintid":
                        quest.HintId = attribute.Value;
                        break;
                }
            }
            // Element names pick the list. Any other child, including comments and text, is logged
            // as unknown, and a missing section leaves that list null.
            foreach (XmlNode childNode in questNode.ChildNodes)
            {
                switch (childNode.Name.ToLower())
                {
                    case "activedependency":
                        quest.ActivationDependency = ParseDependency(childNode.ChildNodes);
                        break;
                    case "completedependency":
                        quest.CompleteDependency = ParseDependency(childNode.ChildNodes);
                        break;
                    default:
                        Debug.LogWarningFormat("Unknown node:{0}", childNode.Name);
                        break;
                }
            }
            result.Add(quest);
            if (isOnce)
            {
                onceQuestList.Add(quest);
            }
        }
        return result;
    }

    public List<Quest> GetOnceQuests()
    {
        return onceQuestList;
    }

    private List<QuestDependency> ParseDependency(XmlNodeList childNodes)
    {
        var result = new List<QuestDependency>();
        foreach (XmlNode node in childNodes)
        {
            // Comments and text between the dependencies carry none.
            if (node.NodeType != XmlNodeType.Element)
            {
                continue;
            }
            var type = QuestDependency.DependencyType.NONE;
            var value = string.Empty;
            foreach (XmlAttribute attribute in node.Attributes)
            {
                switch (attribute.Name.ToLower())
                {
                    case "type":
                        // Only exact, case-sensitive enum names such as Kill pass; anything else
                        // keeps NONE.
                        if (Enum.IsDefined(typeof(QuestDependency.DependencyType), attribute.Value))
                        {
                            type = (QuestDependency.DependencyType)Enum.Parse(typeof(QuestDependency.DependencyType), attribute.Value);
                        }
                        else
                        {
                            Debug.LogError("Cannot parse Quest type");
                        }
                        break;
                    case "value":
                        value = attribute.Value;
                        break;
                }
            }
            // A child with neither attribute still adds a NONE dependency with an empty value.
            result.Add(new QuestDependency(type, value));
        }
        return result;
    }
}
