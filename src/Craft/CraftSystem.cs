/*
 * Loads every recipe from the CraftList text resource once, when the singleton is constructed, and
 * indexes the recipes two ways: by id for single lookups and by craft type for listing. The
 * per-type lists are created first, so Parse can append to them without checking for a missing
 * key. Listing then filters one type's recipes down to those that the player's stats mark as
 * unlocked.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Craft
{
    public class CraftSystem : Singleton<CraftSystem>
    {
        private Dictionary<CraftType, List<CraftMainItem>> m_MainItemsTypeDictionary = new Dictionary<CraftType, List<CraftMainItem>>();
        private Dictionary<string, CraftMainItem> m_MainItemsIdDictionary = new Dictionary<string, CraftMainItem>();
        private const string pathFile = "Data/CraftList";

        public CraftSystem()
        {
            this.InitMainItemsDictionary();
            this.Parse();
        }

        private void InitMainItemsDictionary()
        {
            // Covers BEGIN inclusive up to END exclusive. Every type parsed from the XML must fall
            // in this range, because Parse indexes the dictionary directly and has no list to add
            // to otherwise.
            for (CraftType key = CraftType.BEGIN; key < CraftType.END; key += 1)
            {
                m_MainItemsTypeDictionary.Add(key, new List<CraftMainItem>());
            }
        }

        private void Parse()
        {
            var xml = (TextAsset)Resources.Load(pathFile);
            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, no external resources referenced by the document are fetched while
            // parsing.
            xmlDocument.XmlResolver = null;
            xmlDocument.InnerXml = xml.text;


            // MainItem elements are found at any depth in the document.
            XmlNodeList mainItemList = xmlDocument.GetElementsByTagName("MainItem");
            foreach (XmlNode mainItemNode in mainItemList)
            {
                CraftMainItem mainItem = new CraftMainItem(mainItemNode);
                // Dictionary.Add throws on a repeated key, so recipe ids must be unique in the
                // file.
                m_MainItemsIdDictionary.Add(mainItem.itemId, mainItem);
                m_MainItemsTypeDictionary[mainItem.craftType].Add(mainItem);
            }
        }

        public CraftMainItem GetReceipt(string mainItemId)
        {
            if (!m_MainItemsIdDictionary.ContainsKey(mainItemId))
            {
                Debug.LogError("Cannot find receipt for " + mainItemId);
                return null;
            }
            return m_MainItemsIdDictionary[mainItemId];
        }

        public Dictionary<string, CraftMainItem> GetReceiptList(CraftType p_ItemType, MainStats p_Stats)
        {
            if (!m_MainItemsTypeDictionary.ContainsKey(p_ItemType))
            {
                Debug.LogError("Cannot find receipt list");
                return null;
            }

            return GetCanCraftItems(p_ItemType, p_Stats);

        }

        private Dictionary<string, CraftMainItem> GetCanCraftItems(CraftType p_ItemType, MainStats p_Stat)
        {
            Dictionary<string, CraftMainItem> canCraftItems = new Dictionary<string, CraftMainItem>();

            foreach (CraftMainItem item in m_MainItemsTypeDictionary[p_ItemType])
            {
                if (p_Stat.UnlockedCraftItems.ContainsKey(item.itemId))
                {
                    canCraftItems.Add(item.itemId, item);
                }
            }

            // An empty result is returned as null rather than an empty dictionary, and
            // CraftWindow.FillList takes null to mean that no recipes are listed.
            if (canCraftItems.Count > 0)
            {
                return canCraftItems;
            }


            return null;
        }
    }
}
