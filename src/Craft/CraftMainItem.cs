/*
 * Builds one craftable recipe from an XML element. The element's attributes give its id, numeric
 * type and near flag, and each child node becomes a CraftPartItem in the part list. Parsing
 * happens entirely in the constructor, so an instance is complete once created, and the properties
 * only read the parsed state.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Craft
{
    public class CraftMainItem
    {
        private bool m_Near;
        private string m_ItemId = String.Empty;
        private CraftType m_CraftType = CraftType.NONE;
        /// <summary>
        /// Filled in the document order of the child nodes. The property returns this same list
        /// object, so a caller that changes it changes the recipe itself.
        /// </summary>
        private List<CraftPartItem> m_PartItems = new List<CraftPartItem>();

        public CraftMainItem(XmlNode p_MainItemNode)
        {
            this.Parse(p_MainItemNode);
        }

        #region Properties

        public string itemId
        {
            get { return m_ItemId; }
        }

        public CraftType craftType
        {
            get { return m_CraftType; }
        }

        public bool near
        {
            get { return m_Near; }
        }

        public List<CraftPartItem> partItems
        {
            get { return m_PartItems; }
        }

        #endregion

        private void Parse(XmlNode p_MainItemNode)
        {
            XmlAttributeCollection attributes = p_MainItemNode.Attributes;
            foreach (XmlAttribute attribute in attributes)
            {
                // Attribute names are lowered before matching, so "ID" or "Type" also match. Other
                // attributes are ignored, and a missing one leaves its default: empty id, NONE
                // type and false near.
                switch (attribute.Name.ToLower())
                {
                    case "id":
                        m_ItemId = attribute.Value;
                        break;
                    case "type":
                        // The type is stored as an integer in the XML and cast to the enum. A
                        // value that is not an integer makes XmlConvert throw a FormatException.
                        m_CraftType = (CraftType)XmlConvert.ToInt32(attribute.Value);
                        break;
                    case "near":
                        m_Near = XmlConvert.ToBoolean(attribute.Value);
                        break;
                }
            }
            this.ParsePartItems(p_MainItemNode.ChildNodes);
        }

        private void ParsePartItems(XmlNodeList p_PartItemList)
        {
            // Each child node becomes one part, kept in document order.
            foreach (XmlNode partItemNode in p_PartItemList)
            {
                m_PartItems.Add(new CraftPartItem(partItemNode));
            }
        }
    }
}
