/*
 * Keeps one QuestPanelUILine per quest id, stacked in the dictionary's enumeration order.
 * InstQuest adds a line for an unseen id, and QuestDone destroys and removes one. Either way,
 * RefreshPositionIcons gives each line a target y of its index times m_HeightQuestPanel, and the
 * line animates there itself. Instance holds the panel that woke last.
 */
using System.Collections.Generic;
using UnityEngine;
using MindClasses;

public class QuestPanelUI : MonoBehaviour
{
    private Dictionary<string, QuestPanelUILine> m_QuestsLines = new Dictionary<string, QuestPanelUILine>();
    private float m_HeightQuestPanel = 400.0f;

    public static QuestPanelUI Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public void InstQuest(string questid)
    {
        // Ignores duplicate ids, so a quest gets one line however often it is announced.
        if (!m_QuestsLines.ContainsKey(questid))
            QuestAppear(questid);
    }

    public void QuestDone(string id)
    {
        if (m_QuestsLines.ContainsKey(id))
        {
            Destroy(m_QuestsLines[id].gameObject);
            m_QuestsLines.Remove(id);
            RefreshPositionIcons();
        }
        else
        {
            // An id with no line only logs a warning.
            Debug.LogWarning("Cannot done quest");
        }
    }

    private void QuestAppear(string questId)
    {
        GameObject questObj = new GameObject("QuestInfo");
        QuestPanelUILine questLine = questObj.AddComponent<QuestPanelUILine>();
        questLine.rectTransform.SetParent(transform);
        questLine.rectTransform.localScale = Vector2.one;
        questLine.SetText(questId);
        // The new line starts at y 400 and then animates to its slot. With no other lines, it
        // slides from 400 down to 0.
        questLine.rectTransform.anchoredPosition = new Vector2(0.0f, m_HeightQuestPanel);
        m_QuestsLines.Add(questId, questLine);
        RefreshPositionIcons();
    }

    private void RefreshPositionIcons()
    {
        int i = 0;
        foreach (KeyValuePair<string, QuestPanelUILine> pair in m_QuestsLines)
        {
            pair.Value.SetPosition(new Vector2(0.0f, i * m_HeightQuestPanel));
            i++;
        }
    }
}
