/*
 * Holds one ingredient of a recipe, reading its id and required count from the attributes of one
 * XML node when constructed.
 */
using System;
using System.Xml;

namespace Craft
{
    public class CraftPartItem
    {
        private string m_ItemId;
        private int m_Count;

        public CraftPartItem(XmlNode p_PartItemNode)
        {
            this.Parse(p_PartItemNode);
        }

        #region Properties

        public string itemId { get { return m_ItemId; } }
        public int count { get { return m_Count; } }

        #endregion

        private void Parse(XmlNode p_PartItemNode)
        {
            XmlAttributeCollection attributes = p_PartItemNode.Attributes;
            foreach (XmlAttribute attribute in attributes)
            {
                // Names are lowered before matching, so "ID" or "Count" also match. A missing
                // count stays 0 and a missing id stays null.
                switch (attribute.Name.ToLower())
                {
                    case "id":
                        m_ItemId = attribute.Value;
                        break;
                    case "count":
                        m_Count = XmlConvert.ToInt32(attribute.Value);
                        break;
                }
            }
        }
    }
}
