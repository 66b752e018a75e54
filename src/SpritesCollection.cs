/*
 * Singleton that, on construction, reads the text asset Data/SpritesCollection as XML, takes each
 * child of the root "list" element, loads a sprite from Resources by its path attribute and maps
 * it under its id attribute. GetSprite indexes that dictionary, so an unknown id throws
 * KeyNotFoundException.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class SpritesCollection : Singleton<SpritesCollection> 
{
    public Dictionary<string, Sprite> m_Sprites;

    public SpritesCollection()
    {
        Load();
    }

    void Load()
    {
        m_Sprites = new Dictionary<string, Sprite>();

        TextAsset textAsset = (TextAsset)Resources.Load(@"Data/SpritesCollection");
        
        XmlDocument xmldata = new XmlDocument();
        xmldata.LoadXml(textAsset.text);
        
        XmlNode xmlnode = xmldata.SelectSingleNode("list");
        foreach (XmlNode node in xmlnode)
        {
            string id = null;
            Sprite spr = null;
            foreach (XmlAttribute attrib in node.Attributes)
            {
                switch (attrib.Name)
                {
                    case "id":
                        id = attrib.Value;
                        break;
                    case "path":
                        // Resources.Load returns null when nothing matches the path, and that null
                        // is stored.
                        spr = Resources.Load<Sprite>(attrib.Value);
                        break;
                    default:
                        break;
                }
            }
            // Dictionary.Add throws on a repeated id, and on a null id when an element has no id
            // attribute.
            m_Sprites.Add(id, spr);
        }
        
    }
    public Sprite GetSprite(string id)
    {
        return m_Sprites[id];
    }
}
