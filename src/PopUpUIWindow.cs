/*
 * Sizes and places a pop-up window once, in Start, from flags set in the inspector and the
 * preferred sizes of its Text children. The name label always takes its preferred width. With
 * additionalinfo off, the background fits just the name. Otherwise SetDescRect sizes the
 * description, and the optional equip, durability, damage and cook lines each add their preferred
 * height to the window. The growing flags then shift the window left or up by its final size.
 * Every size is read from preferredWidth or preferredHeight when Start runs, so texts must be
 * filled in before then; SimpleBGFit and LifeStatListening let callers refit or bind the name
 * later.
 */
using WorldGeneration;
using UnityEngine.UI;
using UnityEngine;

public class PopUpUIWindow : MonoBehaviour
{
    [SerializeField]
    private RectTransform nameTextRect;

    [SerializeField]
    private RectTransform resourcesRect;

    [SerializeField]
    private RectTransform descTextRect;

    [SerializeField]
    private RectTransform durabilityTextRect;

    [SerializeField]
    private RectTransform damageTextRect;

    [SerializeField]
    private RectTransform equipTextRect;

    [SerializeField]
    private RectTransform cookTextRect;

    public Text nameText;

    public Text resWoodText;

    public Text resStoneText;

    public Text resLeatherText;

    public Text resIronText;

    public Text descText;

    public Text durabilityText;

    public Text damageText;

    public Text equipText;

    public Text cookText;

    [SerializeField]
    private GameObject additionalInfoObject;

    [SerializeField]
    private GameObject resourcesObject;

    [SerializeField]
    private GameObject durabilityTextObject;

    [SerializeField]
    private GameObject damageTextObject;

    [SerializeField]
    private GameObject equipTextObject;

    [SerializeField]
    private GameObject cookTextObject;

    [SerializeField]
    private float offsetX;

    [SerializeField]
    private float minDescWidth;

    [SerializeField]
    private float bgBasicEndOffset;

    [SerializeField]
    private float bgAdditionalEndOffset;

    public bool additionalinfo;

    public bool resources;

    public bool isdurability;

    public bool isdamage;

    public bool isequip;

    public bool iscook;

    public bool growingYpos;

    public bool growingXpos;

    [SerializeField]
    private Font fontRegular;

    private RectTransform thisRect;

    private UnityEngine.GUIElement[] thisGUIElements;
    /// <summary>
    /// Switches off all legacy GUIElement components in the children here and turns them back on at
    /// the end of Start, so they stay off while the layout is computed.
    /// </summary>
    private void Awake()
    {
        thisRect = GetComponent<RectTransform>();
        thisGUIElements = GetComponentsInChildren<UnityEngine.GUIElement>();
        foreach (UnityEngine.GUIElement thisElement in thisGUIElements)
        {
            thisElement.enabled = false;
        }
    }

    public void SetLabelFontRegular()
    {
        nameText.font = fontRegular;
    }

    private void Start()
    {
        // Sets the width the name label needs for its current text. The description and background
        // widths are later derived from this value, so it must be set first.
        nameTextRect.sizeDelta = new Vector2(nameText.preferredWidth, nameTextRect.sizeDelta.y);

        if (additionalinfo)
        {
            additionalInfoObject.SetActive(true);
            if (resources)
            {
                resourcesObject.SetActive(true);
                // With resources shown, the description keeps its own position. The equip,
                // durability, damage and cook lines are not used in this branch.
                SetDescRect();
            }
            else
            {
                // Without resources, moves the description up into the resources row's place.
                // SetDescRect must come after this move because it reads
                // descTextRect.localPosition.y for the window height.
                descTextRect.localPosition = resourcesRect.localPosition;
                SetDescRect();

                if (isequip)
                {
                    equipTextObject.SetActive(true);
                    equipTextRect.sizeDelta = new Vector2(equipTextRect.sizeDelta.x, equipText.preferredHeight);
                    // Grows the window by the height of each extra line. For example, a window 200
                    // high with an equip text of preferred height 30 becomes 230.
                    thisRect.sizeDelta = new Vector2(thisRect.sizeDelta.x, thisRect.sizeDelta.y + equipTextRect.sizeDelta.y);
                    if (isdurability)
                    {
                        durabilityTextObject.SetActive(true);
                        durabilityTextRect.sizeDelta = new Vector2(durabilityTextRect.sizeDelta.x, durabilityText.preferredHeight);
                        // Pushes equip down by the durability line's height, and again by the
                        // damage line's height when that line is shown, so equip ends up lower by
                        // the sum of both heights.
                        equipTextRect.localPosition = new Vector2(equipTextRect.localPosition.x, equipTextRect.localPosition.y - durabilityTextRect.sizeDelta.y);
                        thisRect.sizeDelta = new Vector2(thisRect.sizeDelta.x, thisRect.sizeDelta.y + durabilityTextRect.sizeDelta.y);
                        if (isdamage)
                        {
                            damageTextObject.SetActive(true);
                            damageTextRect.sizeDelta = new Vector2(damageTextRect.sizeDelta.x, damageText.preferredHeight);
                            equipTextRect.localPosition = new Vector2(equipTextRect.localPosition.x, equipTextRect.localPosition.y - damageTextRect.sizeDelta.y);
                            thisRect.sizeDelta = new Vector2(thisRect.sizeDelta.x, thisRect.sizeDelta.y + damageTextRect.sizeDelta.y);
                        }
                    }
                }

                // The cook line is independent of the equip chain: it only adds its height, and
                // its position is not changed here.
                if (iscook)
                {
                    cookTextObject.SetActive(true);
                    cookTextRect.sizeDelta = new Vector2(cookTextRect.sizeDelta.x, cookText.preferredHeight);
                    thisRect.sizeDelta = new Vector2(thisRect.sizeDelta.x, thisRect.sizeDelta.y + cookTextRect.sizeDelta.y);
                }
            }
        }
        else
        {
            // For a name-only window, the width pads the name by offsetX on both sides, and the
            // height runs to the name's depth plus bgBasicEndOffset. Example: offsetX 10, name
            // width 120, name y -25 and offset 15 give 140 by 40.
            thisRect.sizeDelta = new Vector2(offsetX + nameTextRect.sizeDelta.x + offsetX, (Mathf.Abs(nameTextRect.localPosition.y)) + bgBasicEndOffset);
        }

        // Moves the window left by its final width, for example x 300 with width 140 becomes 160.
        // This needs the finished size, so it must follow all the sizing above.
        if (growingXpos)
        {
            thisRect.localPosition = new Vector3(thisRect.localPosition.x - thisRect.sizeDelta.x, thisRect.localPosition.y, thisRect.localPosition.z);
        }
        // Same shift as above, but upward by the final height: y grows by sizeDelta.y.
        if (growingYpos)
        {
            thisRect.localPosition = new Vector3(thisRect.localPosition.x, thisRect.localPosition.y + thisRect.sizeDelta.y, thisRect.localPosition.z);
        }

        // Turns the GUIElements back on now that sizes and positions are final.
        foreach (UnityEngine.GUIElement thisElement in thisGUIElements)
        {
            thisElement.enabled = true;
        }
    }

    /// <summary>
    /// Gives the description the name's width, but never less than minDescWidth. Its height is then
    /// read as preferredHeight after the width is set, because Text wraps to its rect width. The
    /// window wraps the result. Example: name 80 and min 150 give a description 150 wide and a
    /// window 150 + 2 × offsetX wide.
    /// </summary>
    private void SetDescRect()
    {
        if (nameTextRect.sizeDelta.x <= minDescWidth)
        {
            descTextRect.sizeDelta = new Vector2(minDescWidth, descTextRect.sizeDelta.y);
            descTextRect.sizeDelta = new Vector2(descTextRect.sizeDelta.x, descText.preferredHeight);
            thisRect.sizeDelta = new Vector2(
                offsetX + minDescWidth + offsetX,
                (Mathf.Abs(descTextRect.localPosition.y)) + descTextRect.sizeDelta.y + bgAdditionalEndOffset);
        }
        else
        {
            descTextRect.sizeDelta = new Vector2(nameTextRect.sizeDelta.x, descTextRect.sizeDelta.y);
            descTextRect.sizeDelta = new Vector2(descTextRect.sizeDelta.x, descText.preferredHeight);
            thisRect.sizeDelta = new Vector2(
                offsetX + nameTextRect.sizeDelta.x + offsetX,
                (Mathf.Abs(descTextRect.localPosition.y)) + descTextRect.sizeDelta.y + bgAdditionalEndOffset);
        }
    }

    /// <summary>
    /// Uses the same fit as the name-only branch of Start, for refitting after the name text
    /// changes after Start.
    /// </summary>
    public void SimpleBGFit()
    {
        nameTextRect.sizeDelta = new Vector2(nameText.preferredWidth, nameTextRect.sizeDelta.y);
        thisRect.sizeDelta = new Vector2(offsetX + nameTextRect.sizeDelta.x + offsetX, (Mathf.Abs(nameTextRect.localPosition.y)) + bgBasicEndOffset);
    }

    /// <summary>
    /// Adds a PopUpStatListener to the name label, wired to the canvas player stats, the given stat
    /// name, the label and this window. Each call adds another component.
    /// </summary>
    public void LifeStatListening(string currentLifeStat)
    {
        PopUpStatListener thisStatListener = nameText.gameObject.AddComponent<PopUpStatListener>();
        thisStatListener.Statistic = GUICanvasSoul.Instance.GUICanvasPlayerStats;
        thisStatListener.StatName = currentLifeStat;
        thisStatListener.ListeningText = nameText;
        thisStatListener.popupwindowcontroller = this;
    }
}
