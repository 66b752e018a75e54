/*
 * Yes and No buttons on a SkillIcon. A press tints the background. A release still over the button
 * plays a click, and then Yes starts the upgrade on parentButton while No reruns the parent icon's
 * ButtonsShow coroutine with false. The background returns to white on any release that follows a
 * press on this button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SkillButtons : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler 
{
    #region Declarations
    public enum SkillButtonType
    {
        Yes,    //= 0
        No  //=1
    }
    #endregion

    #region Public
    public SkillButtonType currentButtonType;

    public Image myBG;
    #endregion
    #region Private
    private bool pressed;
    private bool pointerIn;

    private Color pressedColor = new Color(0.8f,0.8f,0.8f,1f);
    #endregion
    #region Properties

    /// <summary>
    /// Must be set before a Yes release; No finds its SkillIcon through the hierarchy instead.
    /// </summary>
    public SkillIcon parentButton { get; set; }

    #endregion
    #region Public Methods
    public void OnPointerEnter(PointerEventData eventData)
    {
        pointerIn = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        pointerIn = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pressed = true;
        myBG.color = pressedColor;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (pressed)
        {
            pressed = false;
            // A release outside the button only restores the colour.
            if (pointerIn)
            {
                BackgroundSound.instance.PlaySound("MouseClick", 0f);
                switch (currentButtonType)
                {
                    
                    case SkillButtonType.Yes:                        
                        parentButton.BeginUpgrade();
                        BackgroundSound.instance.PlaySound("ResearchComplete", 0f);
                        break;
                    case SkillButtonType.No:
                        // Stopped by name first so the new run with false does not overlap one
                        // already running.
                        GetComponentInParent<SkillIcon>().StopCoroutine("ButtonsShow");
                        GetComponentInParent<SkillIcon>().StartCoroutine("ButtonsShow", false);
                        break;
                }
            }
            myBG.color = Color.white;
        }
    }

    #endregion
}
