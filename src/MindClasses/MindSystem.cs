/*
 * Loads thought texts from an XML resource when the singleton is constructed, then shows them in
 * one shared floating window that follows the player. ShowMind rolls a chance, checks a per-id
 * shown-once flag and the player's death state, then reuses or creates the window.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Xml;
namespace MindClasses
{
    public class MindSystem : Singleton<MindSystem>
    {
        private Dictionary<string, MindWindowParams> m_MindList = new Dictionary<string, MindWindowParams>();
        private Dictionary<string, bool> m_OnceMindList = new Dictionary<string, bool>();

        private MindWindow m_MindWindowPrefab;

        private MindWindow m_PrevMindWindow;

        public MindSystem()
        {
            Parse();
        }

      

        private void Parse()
        {
            m_MindWindowPrefab = Resources.Load<MindWindow>("Prefabs/UI/Mind/MindWindow");
            TextAsset mindsFile = (TextAsset)Resources.Load("Data/MindList");

            XmlDocument xml = new XmlDocument();
            xml.LoadXml(mindsFile.text);

            // Each child of mind_list becomes one entry; only the id and text attributes are read,
            // and others are ignored.
            XmlNode mindsNode = xml.SelectSingleNode("mind_list");

            foreach (XmlNode node in mindsNode.ChildNodes)
            {
                MindWindowParams mindParams = new MindWindowParams();
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "id":
                            mindParams.id = attribute.Value;
                            break;
                        case "text":
                            mindParams.text = attribute.Value;
                            break;
                    }
                }

                // A repeated id makes Dictionary.Add throw, so ids must be unique in the file.
                m_MindList.Add(mindParams.id, mindParams);
                m_OnceMindList.Add(mindParams.id, false); // id, once_show
            }
        }

        public void ShowMind(string p_MindId, bool p_Once = true, int p_Chance = 100, float p_Delay = 4)
        {
            // Range with int bounds excludes 100, so roll is 0–99: chance 100 always passes, 0
            // never does, and 30 passes for rolls 0–29.
            int roll = Random.Range(0, 100);

            if ((roll < p_Chance)
                && (m_OnceMindList[p_MindId] == false)
                && (GUICanvasSoul.Instance.playerIsDead == false))
            {

                // The window destroys itself after its delay; Unity's null check is then true, so
                // a fresh instance is created.
                if (m_PrevMindWindow == null)
                {
                    m_PrevMindWindow = MonoBehaviour.Instantiate(m_MindWindowPrefab);
                    m_PrevMindWindow.transform.SetAsFirstSibling();
                }

                m_PrevMindWindow.Show(m_MindList[p_MindId], p_Delay);
                // With p_Once true the id is blocked from later calls; with false it stays
                // showable.
                m_OnceMindList[p_MindId] = p_Once;
            }
        }

        public bool CanShow(string p_MindId)
        {
           return (m_OnceMindList[p_MindId]==false);
        }
    }
}
