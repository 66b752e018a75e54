/*
 * Shows one recipe line in the craft list. Hovering highlights the line through Clicked(false) and
 * leaving removes the highlight through Unclicked. Both happen only when the line is not the
 * current one, so the selected line stays highlighted. A press plays a click and passes receiptID
 * to the parent CraftWindow through ClickedLine.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CraftListLine : MonoBehaviour, IPointerDownHandler,IPointerEnterHandler,IPointerExitHandler
{
    CraftWindow craftWindow;

    public string receiptID;
    public Image receiptIcon;
    public Text nameText;
    [SerializeField]
    private bool current = false;
    [SerializeField]
    private Font activeFont, inactiveFont;

    Color inactiveColor = new Color(0.8f,0.8f,0.8f);

    void Start()
    {
        craftWindow = GetComponentInParent<CraftWindow>();
    }

    /// <summary>
    /// The same highlight serves hover and selection; only a true argument marks the line as
    /// current.
    /// </summary>
    public void Clicked(bool isclicked)
    {
        nameText.color = Color.white;
        nameText.font = activeFont;
        if (isclicked)
        {
            current = true;
        }
    }

    /// <summary>
    /// The argument is ignored; every call clears the current mark and restores the inactive look.
    /// </summary>
    public void Unclicked(bool isunclicked)
    {
        nameText.font = inactiveFont;
        nameText.color = inactiveColor;
        current = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!current)
        {
            Clicked(false);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!current)
        {
            Unclicked(false);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        BackgroundSound.instance.PlaySound("MouseClick", 0f);
        craftWindow.ClickedLine(receiptID);
    }

}
