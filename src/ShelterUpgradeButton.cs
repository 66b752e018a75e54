/*
 * Upgrade button of a module panel that reacts only while active. Hovering swaps its sprite and
 * colours, a press shrinks it, and a release still over it plays an animation that collapses the
 * parent mask's width to zero before asking ShelterWindow to add the bound skill.
 * m_ActivateUpgrade blocks new presses while the animation runs. ShelterModule sets active and
 * myUpgrade and calls EnoughRes or NotEnoughRes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShelterUpgradeButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler 
{
    #region Public
    public ShelterWindow shelterWindow;

    public SkillInfo myUpgrade;

    public Image myImage;
    public Image myOutline;

    public GameObject myAnimationLine;

    public Sprite[] bgSprites;
    public Text myText;

    public RectTransform myTransform;

    public bool active;
    #endregion
    #region Private
    private RectTransform upgradeMaskRect;
    /// <summary>
    /// Target size for the mask: zero width, current height.
    /// </summary>
    private Vector2 upgradeMaskHideVector;

    private Color myTextColor;

    private bool pressed;
    private bool pointerIn;

    private bool m_ActivateUpgrade;
    private Color blackColor = new Color(0.2f,0.2f,0.2f,1f);
    #endregion

    #region Mono Methods
    void Awake()
    {
        // The parent RectTransform is the mask whose width the animation shrinks.
        upgradeMaskRect = transform.parent.GetComponent<RectTransform>();
        // Captured once so that EnoughRes and pointer exit can restore the original text colour
        // after greying or hovering.
        myTextColor = myText.color;
    }

    void Start()
    {
    }

    #endregion
    #region Public Methods
    public void NotEnoughRes()
    {
        myAnimationLine.SetActive(false);

        myImage.color = new Color(0.55f, 0.55f, 0.55f, 1f);
        myOutline.color = myText.color = new Color(0.4f, 0.4f, 0.4f, 1f);
    }

    public void EnoughRes()
    {
        myAnimationLine.SetActive(true);

        myImage.color = Color.white;
        myOutline.color = Color.white;
        myText.color = myTextColor;
    }

    #endregion

    #region UI Events Methods

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (active)
        {
            pointerIn = true;
            myImage.sprite = bgSprites[1];
            // Hover colours apply only while active, so a greyed button keeps its grey look.
            myOutline.color = myText.color = blackColor;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (active)
        {
            pointerIn = false;
            myImage.sprite = bgSprites[0];
            myText.color = myTextColor;
            myOutline.color = Color.white;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (active && !m_ActivateUpgrade)
        {
            pressed = true;
            myTransform.localScale = new Vector3(0.95f, 0.95f, 1f);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (active)
        {
            if (pressed == true && !m_ActivateUpgrade)
            {
                pressed = false;
                myTransform.localScale = Vector3.one;
                // Releasing outside the button only cancels the press.
                if (pointerIn)
                {
                    StartCoroutine(UpgradeAnimation());
                    BackgroundSound.instance.PlaySound("ResearchComplete", 0f);
                }
                else
                {
                    myTransform.localScale = Vector3.one;
                }
            }
        }
    }
    #endregion

    #region Coroutines
    IEnumerator UpgradeAnimation()
    {
        upgradeMaskHideVector = new Vector2(0f, upgradeMaskRect.sizeDelta.y);
        myAnimationLine.SetActive(false);

        m_ActivateUpgrade = true; 
        while (upgradeMaskRect.sizeDelta.x > 0f)
        {
            // Moves toward zero width at 200 units per second, checked once per frame, so a
            // 300-wide mask takes about 1.5 seconds.
            upgradeMaskRect.sizeDelta = Vector2.MoveTowards(upgradeMaskRect.sizeDelta, upgradeMaskHideVector, Time.deltaTime * 200f);
            yield return new WaitForEndOfFrame();
        }
        // The skill is applied only after the mask is fully closed; ShelterAddSkill takes the cost
        // and re-renders the module.
        shelterWindow.ShelterAddSkill(myUpgrade, true);
        m_ActivateUpgrade = false;
    }
    #endregion

}
