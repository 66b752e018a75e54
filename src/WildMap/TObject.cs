/*
 * Builds one map marker as a plain object: a zero-size RectTransform placed under a given parent.
 * A background image and an icon image can be added to it as centered children, each sized to its
 * sprite's pixel rectangle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WildMap
{
    public class TObject
    {
        GameObject m_MapObject;
        Sprite m_BackgroundSprite;
        GameObject m_MapIcon;
        GameObject m_Background;
        GameObject m_InfoPanel;

        public TObject(string name,Vector2 position,Transform p_ParentTransform)
        {
           
            // Fetched once per marker; AddBackground uses it for both the image size and the image
            // itself.
            m_BackgroundSprite = Singleton<SpritesCollection>.GetInstance().GetSprite("map_icon_bg");
            m_MapObject = new GameObject(name);
            m_MapObject.AddComponent<RectTransform>();
            RectTransform l_RectTransform = m_MapObject.GetComponent<RectTransform>();
            l_RectTransform.transform.SetParent(p_ParentTransform);
            l_RectTransform.transform.localPosition = position;
            l_RectTransform.localScale = Vector3.one;
            // Zero size keeps the marker a pure anchor; the children set their own size.
            l_RectTransform.sizeDelta = Vector2.zero;    
        }

        public GameObject mapObject
        {
            get
            {
                return m_MapObject;
            }
        }

        public void AddBackground()
        {
            m_Background = new GameObject("Background");
            m_Background.AddComponent<Image>();
            Image l_Image = m_Background.GetComponent<Image>();
            l_Image.rectTransform.SetParent(m_MapObject.transform);
            l_Image.rectTransform.localPosition = Vector3.zero;
            l_Image.rectTransform.localScale = Vector3.one;
            // Size comes from the sprite's rect in pixels; for example, a 48 by 48 sprite gives a
            // 48 by 48 image at scale 1.
            l_Image.rectTransform.sizeDelta = new Vector2(m_BackgroundSprite.rect.width, m_BackgroundSprite.rect.height);
            l_Image.sprite = m_BackgroundSprite;
        }

        /// <summary>
        /// Call after AddBackground: later siblings draw on top, so the icon then covers the
        /// background.
        /// </summary>
        public void AddMapIcon(Sprite sprite)
        {
            m_MapIcon = new GameObject("Icon");
            m_MapIcon.AddComponent<Image>();
            Image l_Image = m_MapIcon.GetComponent<Image>();
            l_Image.rectTransform.SetParent(m_MapObject.transform);
            l_Image.rectTransform.localPosition = Vector3.zero;
            l_Image.rectTransform.localScale = Vector3.one;
            l_Image.rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
            l_Image.sprite = sprite;

        }
    }
}
