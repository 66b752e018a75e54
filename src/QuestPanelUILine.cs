/*
 * One quest entry built entirely in code. Awake creates its rect, a CanvasGroup panel holding the
 * background, and a toggle button. SetText adds the localized title and info labels into that
 * panel. SetPosition sets a target that Update eases toward; the first arrival plays a sound and,
 * for one quest id, calls MindSystem.ShowMind. Clicking the button flips the panel between hidden
 * and fully shown.
 */
using UnityEngine;
using ButtonExtended;
using System;
using UnityEngine.UI;
using MindClasses;

public class QuestPanelUILine : MonoBehaviour, IButtonListener
{
    private CanvasGroup m_CanvasGroup;
    private float m_VisibleTime = 5.0f;
    private float m_TimerVisible;
    private float m_SpeedInvisible = 2.0f;
    private Vector2 m_TargetPosition;
    private bool m_IsVisible = true;
    private bool m_IsMoves;
    private bool m_Appeared;
    private string m_QuestId;

    public RectTransform rectTransform { get; private set; }

    void IButtonListener.OnClickButton(int theId)
    {
        // Changes only the panel's alpha. The button is parented outside the CanvasGroup, so it
        // stays visible to toggle the panel back.
        m_CanvasGroup.alpha = (m_IsVisible == true) ? (0.0f) : (1.0f);
        m_IsVisible = !m_IsVisible;
    }

    public void Awake()
    {
        // The RectTransform must exist before any child is attached below.
        rectTransform = gameObject.AddComponent<RectTransform>();

        m_CanvasGroup = new GameObject("Panel").AddComponent<CanvasGroup>();
        m_CanvasGroup.transform.SetParent(rectTransform);

        Image panelBG = UITools.CreateImage(m_CanvasGroup.transform, new Rect(12, 0, 375, 125));
        panelBG.sprite = SpritesCollection.GetInstance().GetSprite("quest_bg");

        SimpleButton btnShowInfo = UITools.CreateSimpleButton(rectTransform, new Rect(-171, 45, 38, 38), SpritesCollection.GetInstance().GetSprite("quest_btn"));
        btnShowInfo.id = 0;
        btnShowInfo.listener = this;
        btnShowInfo.gameObject.AddComponent<SimpleAtRotBlocker>();
    }

    public void SetText(string questId)
    {
        m_QuestId = questId;
        LocalizationSystem localizationSystem = LocalizationSystem.GetInstance();
        // Builds localization keys by appending "_title" and "_info" to the id, so id "q1" reads
        // "q1_title". Must run after Awake, since the labels go into m_CanvasGroup.
        Text questName = UITools.CreateLabel(m_CanvasGroup.transform, new Rect(12, 32, 320, 70), localizationSystem.GetText(questId + "_title").ToUpper(), 22);
        questName.font = Resources.Load<Font>("Fonts/Brandon_bld");
        questName.color = new Color(0.9f, 0.65f, 0.23f);
        Text questInfo = UITools.CreateLabel(m_CanvasGroup.transform, new Rect(12, -16, 315, 60), localizationSystem.GetText(questId + "_info").ToUpper(), 16);
        questInfo.font = Resources.Load<Font>("Fonts/Brandon_reg");
        questInfo.resizeTextMaxSize = 16;
        questInfo.resizeTextForBestFit = true;
    }

    public void SetPosition(Vector2 anchorPosition)
    {
        m_TargetPosition = anchorPosition;
        m_IsMoves = true;
    }

    private void Update()
    {
        if (m_IsMoves)
        {
            Move();
        }
    }

    private void Move()
    {
        // Each frame covers a 10 × deltaTime share of the remaining gap, for example 20% at 0.02
        // s. Under 0.1 units it snaps onto the target.
        rectTransform.anchoredPosition = Vector2.Lerp(rectTransform.anchoredPosition, m_TargetPosition, Time.deltaTime * 10.0f);

        if ((rectTransform.anchoredPosition - m_TargetPosition).magnitude < 0.1f)
        {
            rectTransform.anchoredPosition = m_TargetPosition;
            m_IsMoves = false;
            // only the line's first arrival is the quest appearing; later moves shift it in the list
            if (m_Appeared)
            {
                return;
            }
            m_Appeared = true;
            if (m_QuestId == "Quest:IRIS816Flight:TryToFind")
            {
                MindSystem.GetInstance().ShowMind("FindAirplaneTail", true, 100, 4.0f);
            }
            BackgroundSound.instance.PlaySound("QuestAppend", 0.0f);
        }
    }

    /// <summary>
    /// After m_VisibleTime seconds, fades the panel at m_SpeedInvisible per second, then resets the
    /// timer and marks the line hidden once alpha reaches zero.
    /// </summary>
    private void VisibleHandle()
    {
        if (m_TimerVisible < m_VisibleTime)
        {
            m_TimerVisible += Time.deltaTime;
        }
        else
        {
            m_CanvasGroup.alpha -= Time.deltaTime * m_SpeedInvisible;

            if (m_CanvasGroup.alpha <= 0.0f)
            {
                m_TimerVisible = 0.0f;
                m_IsVisible = false;
            }
        }
    }
}
