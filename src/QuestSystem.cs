/*
 * Drives quests through their states as game events arrive. Pending quests move to activated when
 * all activation dependencies are met, and activated ones move to completed when all completion
 * dependencies are met. Quests flagged once are checked against every event from the start; those
 * finished before activation are parked as early and complete the moment they activate. Completing
 * a quest raises a CompleteQuest event with its id, so chains of quests cascade within one
 * NotifyEvent. Progress is saved as three id lists and restored in a coroutine once the quest
 * panel exists.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

/// <summary>
/// Система заданий
/// </summary>
public class QuestSystem : Singleton<QuestSystem>
{
    private List<Quest> questActivated;
    private List<Quest> quests;
    private List<Quest> questCompleted;
    /// <summary>
    /// The parser's own once list, so removals here also change what QuestParse hands out.
    /// </summary>
    private List<Quest> questOnce;
    /// <summary>
    /// Once quests whose completion conditions were met before they were activated.
    /// </summary>
    private List<Quest> questEarly;

    public QuestSystem()
    {
        quests = Singleton<QuestParse>.GetInstance().Parse();
        questActivated = new List<Quest>();
        questCompleted = new List<Quest>();
        questEarly = new List<Quest>();
        questOnce = Singleton<QuestParse>.GetInstance().GetOnceQuests();
    }

    /// <summary>
    /// Re-sends the same event after the delay, so CheckToActivate sees it a second time.
    /// </summary>
    IEnumerator NotifyWithWait(QuestDependency.DependencyType type, string value, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        NotifyEvent(type, value);
    }

    public void NotifyEvent(QuestDependency.DependencyType type, string value, float waitTime)
    {
        // Runs on JobMaker.jobMaker, so the delayed event only arrives while that object keeps
        // running coroutines.
        JobMaker.jobMaker.StartCoroutine(NotifyWithWait(type, value, waitTime));
    }

    /// <summary>
    /// Получает поступившее событие и проверяет квесты
    /// </summary>
    /// <param name="type">тип события</param>
    /// <param name="value">название события</param>
    public void NotifyEvent(QuestDependency.DependencyType type, string value)
    {
        // Once quests are checked first, whatever their state; i-- after RemoveAt stops the
        // next quest from being skipped.
        for (var i = 0; i < questOnce.Count; i++)
        {
            if (questOnce[i].CheckComplete(type, value))
            {
                questEarly.Add(questOnce[i]);
                questOnce.RemoveAt(i);
                i--;
            }
        }
        // Activation runs before completion, so a quest activated by this event is also checked
        // for completion by it.
        CheckToActivate(type, value);
        CheckToComplete(type, value);
    }

    private void CheckToActivate(QuestDependency.DependencyType type, string value)
    {
        for (var i = 0; i < quests.Count; i++)
        {
            if (quests[i].CheckActivation(type, value))
            {
                // Timed activation: the first time the conditions hold, the event is re-sent after
                // timer seconds and the flag is set. Example: with timer 3, an event at t=0
                // schedules a resend; at t=3 the sticky dependencies still pass and the quest
                // activates.
                if (quests[i].timer > 0 && !quests[i].timerLapsed)
                {
                    NotifyEvent(type, value, quests[i].timer);
                    quests[i].timerLapsed = true;
                }
                else
                {
                    ActiveQuest(quests[i]);
                    // ActiveQuest removed the quest from quests, so the index steps back to the
                    // shifted element.
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Проверка квеста на выполнение
    /// </summary>
    /// <param name="type">тип зависимости</param>
    /// <param name="value">значение зависимости</param>
    private void CheckToComplete(QuestDependency.DependencyType type, string value)
    {
        for (var i = 0; i < questActivated.Count; i++)
        {
            if (questActivated[i].CheckComplete(type, value))
            {
                CompleteQuest(questActivated[i]);
                // CompleteQuest removed it from questActivated, and its cascade may have removed
                // quests before it too, so the scan starts over; a rechecked quest stays unmet.
                i = -1;
            }
        }
    }

    private void ActiveQuest(Quest quest)
    {
        var id = quest.Id;
        questActivated.Add(quest);
        quests.Remove(quest);
        // QuestPanelUI.Instance must exist here; LoadingBalance waits for it before calling in.
        QuestPanelUI.Instance.InstQuest(id);
        // A quest already finished early completes at once, which also raises its CompleteQuest
        // event.
        for (var i = 0; i < questEarly.Count; i++)
        {
            if (questEarly[i].Id == id)
            {
                CompleteQuest(questEarly[i]);
            }
        }
    }

    private void CompleteQuest(Quest quest)
    {
        var id = quest.Id;
        questCompleted.Add(quest);
        questActivated.Remove(quest);
        QuestPanelUI.Instance.QuestDone(id);
        if (questEarly.Contains(quest))
        {
            questEarly.Remove(quest);
        }
        // Recursive: this event can activate or complete further quests before the call returns.
        NotifyEvent(QuestDependency.DependencyType.CompleteQuest, id);
    }

    public void SetBsonData(Bson.BSONObject l_BsonData)
    {
        // Deferred until the quest panel exists; until the coroutine runs, the lists hold only the
        // parsed state.
        JobMaker.jobMaker.StartCoroutine(LoadingBalance(l_BsonData));
    }

    public Bson.BSONObject GetBsonData()
    {
        // Only quest ids are written; per-dependency progress and timer flags are not part of the
        // save.
        var l_BsonData = new Bson.BSONObject();

        var l_CompletedQuestList = new Bson.BSONArray();
        for (var i = 0; i < questCompleted.Count; i++)
        {
            l_CompletedQuestList.Add(questCompleted[i].Id);
        }

        var l_ActivatedQuestList = new Bson.BSONArray();
        for (var i = 0; i < questActivated.Count; i++)
        {
            l_ActivatedQuestList.Add(questActivated[i].Id);
        }

        var l_EarlyCompletedQuestList = new Bson.BSONArray();
        for (var i = 0; i < questEarly.Count; i++)
        {
            l_EarlyCompletedQuestList.Add(questEarly[i].Id);
        }

        l_BsonData["CompletedQuestList"] = l_CompletedQuestList;
        l_BsonData["ActivatedQuestList"] = l_ActivatedQuestList;
        l_BsonData["EarlyCompletedQuestList"] = l_EarlyCompletedQuestList;

        return l_BsonData;
    }

    IEnumerator LoadingBalance(Bson.BSONObject l_BsonObject)
    {
        // Polls each frame until the quest panel exists, since ActiveQuest calls into it.
        while (QuestPanelUI.Instance == null)
        {
            yield return new WaitForEndOfFrame();
        }
        var l_CompletedQuestList = (Bson.BSONArray)l_BsonObject["CompletedQuestList"];
        for (var i = 0; i < l_CompletedQuestList.Count; i++)
        {
            // Completed ids move straight to questCompleted with no panel call or CompleteQuest
            // event; ids not found in quests are ignored.
            for (var j = 0; j < quests.Count; j++)
            {
                if (quests[j].Id == l_CompletedQuestList[i].stringValue)
                {
                    questCompleted.Add(quests[j]);
                    questOnce.Remove(quests[j]);
                    quests.Remove(quests[j]);
                    break;
                }
            }
        }

        var l_ActivatedQuestList = (Bson.BSONArray)l_BsonObject["ActivatedQuestList"];
        for (var i = 0; i < l_ActivatedQuestList.Count; i++)
        {
            for (var j = 0; j < quests.Count; j++)
            {
                if (quests[j].Id == l_ActivatedQuestList[i].stringValue)
                {
                    // Goes through ActiveQuest, so the panel shows the quest and an early-finished
                    // one completes at once.
                    ActiveQuest(quests[j]);
                    break;
                }
            }
        }

        var l_EarlyCompletedQuestList = (Bson.BSONArray)l_BsonObject["EarlyCompletedQuestList"];
        for (var i = 0; i < l_EarlyCompletedQuestList.Count; i++)
        {
           for (var j = 0; j < quests.Count; j++)
            {
                if (quests[j].Id == l_EarlyCompletedQuestList[i].stringValue)
                {
                    // The quest stays in quests, so when its activation conditions are met,
                    // ActiveQuest finds it in questEarly and completes it. Like a completed one,
                    // it leaves the once list, as it did when it was first finished.
                    questEarly.Add(quests[j]);
                    questOnce.Remove(quests[j]);
                    break;
                }
            }
        }
    }       

    public void SkipQuestsToQuest(string questId)
    {
        // Completes every activated quest other than questId. After each completion, a recursive
        // call rescans from the start, so quests activated by the cascade are completed too.
        for (var i = 0; i < questActivated.Count; i++)
        {
            if (questActivated[i].Id!=questId)
            {
                CompleteQuest(questActivated[i]);
                SkipQuestsToQuest(questId);
            }
        }
    }
}
