/*
 * A clickable tab for one craft type in the craft window. Hovering lightens its label unless it is
 * the current tab, and pressing a non-current tab plays a click and asks the parent CraftWindow to
 * switch lists. CraftWindow then calls ShowType on the matching tab and CloseType on the others,
 * and these set the current flag that gates all three pointer handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using Craft;
using UnityEngine.EventSystems;

public class CraftListType : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler

{
    public CraftType typeID;

    [SerializeField]
    private Font activeFont;
    [SerializeField]
    private Font inactiveFont;

    private Color inactiveColor = new Color(0.8f, 0.8f, 0.8f);

    private CraftWindow craftWindow;
    private Text nameText;
    private Image selectedImage;

    [SerializeField]
    private bool current;

    private void Awake()
    {
        craftWindow = GetComponentInParent<CraftWindow>();
        // GetComponentInChildren also checks this object itself, so the label and image used are
        // the first ones found in the hierarchy.
        nameText = GetComponentInChildren<Text>();
        selectedImage = GetComponentInChildren<Image>();
    }

    #region Point events

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!current)
        {
            nameText.color = Color.white;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!current)
        {
            nameText.color = inactiveColor;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!current)
        {
            BackgroundSound.instance.PlaySound("MouseClick");
            craftWindow.SetList(typeID);
        }
    }

    #endregion

    public void ShowType()
    {
        nameText.color = Color.white;
        nameText.font = activeFont;
        selectedImage.enabled = true;
        current = true;
    }

    public void CloseType()
    {
        // Only the current tab is reset, so calling this on every non-matching tab leaves tabs
        // that are already inactive untouched.
        if (current)
        {
            nameText.color = inactiveColor;
            nameText.font = inactiveFont;
            selectedImage.enabled = false;
            current = false;
        }
    }
}
