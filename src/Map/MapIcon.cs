/*
 * Builds a map marker that shows a localized, upper-cased caption in a small panel while the
 * pointer is over it. Init stores the id, reads the caption, sets the background sprite and then
 * builds the hidden panel, so Init must run before any pointer event reaches the icon. CreateIcon
 * adds a 20x20 child image loaded from Resources.
 */
using UnityEngine;

namespace Map
{
public class MapIcon : UnityEngine.UI.Image, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler {

	Rect m_Rect;
    public string id { get { return m_Id;} }
    public Rect rect {
		set {
			// Write-only: width and height become sizeDelta, and x and y become anchoredPosition.
			rectTransform.sizeDelta = new Vector2( value.width, value.height );
			rectTransform.anchoredPosition = new Vector2( value.x, value.y );
		}
	}

	string m_Id;
	string text;
	UnityEngine.UI.Image infoPanelImage;

	public void Init( string id ) {
		// The caption is read before CreateInfoPanel runs because the panel copies it into its
		// Text only once, when it is created.
		text = LocalizationSystem.GetInstance().GetText ( id ).ToUpper ();

		m_Id = id;
		sprite = Singleton<SpritesCollection>.GetInstance().GetSprite("map_icon_bg");

		CreateInfoPanel();
	}

	void CreateInfoPanel() {
		infoPanelImage = new GameObject( "InfoPanel" ).AddComponent<UnityEngine.UI.Image>();
		infoPanelImage.color = new Color ( 0.8f, 0.8f, 0.8f, 1 );
		infoPanelImage.transform.SetParent(transform);
		infoPanelImage.sprite = Singleton<SpritesCollection>.GetInstance().GetSprite("map_title_bg");
		// The panel and its text never receive pointer events, so only the icon itself drives
		// enter and exit.
		infoPanelImage.raycastTarget = false;
		infoPanelImage.rectTransform.sizeDelta = new Vector2 ( 80, 20 );
		// With both anchors at zero, the panel is pinned to the icon's bottom-left corner and then
		// offset 50 right and 30 up.
		infoPanelImage.rectTransform.anchorMin = Vector2.zero;
		infoPanelImage.rectTransform.anchorMax = Vector2.zero;
		infoPanelImage.rectTransform.anchoredPosition = new Vector2( 50, 30 );
		
		
		UnityEngine.UI.Text textComponent = new GameObject( "Text" ).AddComponent<UnityEngine.UI.Text>();
		textComponent.transform.SetParent(infoPanelImage.transform);
        textComponent.font = Resources.Load <Font> ("Fonts/Brandon_reg");
		// The text is built at 160x40 and scaled by 0.5, so it fills the 80x20 panel exactly
		// (160*0.5=80, 40*0.5=20).
		textComponent.transform.localScale = new Vector2( 0.5f, 0.5f );
		textComponent.rectTransform.anchoredPosition = Vector2.zero;
		textComponent.rectTransform.sizeDelta = new Vector2( 160, 40 );
		textComponent.text = text;
		textComponent.fontSize = 22;
		textComponent.color = new Color ( 1, 1, 1, 1 );
		textComponent.alignment = TextAnchor.MiddleCenter;
		textComponent.raycastTarget = false;
		
		// The panel starts hidden, and the two pointer handlers below toggle it.
		infoPanelImage.gameObject.SetActive( false );
	}

	public void CreateIcon( string path ) {
		UnityEngine.UI.Image icon = new GameObject( "IconImg" ).AddComponent<UnityEngine.UI.Image>();
		icon.transform.SetParent(transform);
		icon.sprite = Resources.Load <Sprite> (path);
		icon.rectTransform.sizeDelta = new Vector2( 20, 20 );
	}

	public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData) {
		infoPanelImage.gameObject.SetActive( true );
	}

	void UnityEngine.EventSystems.IPointerExitHandler.OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData) {
		infoPanelImage.gameObject.SetActive( false );
	}
}
}
