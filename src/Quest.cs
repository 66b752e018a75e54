/*
 * Holds the quest data read by QuestParse and two checks that QuestSystem calls for each event.
 * One check feeds the event to the activation dependencies and the other to the completion
 * dependencies. Each reports whether every entry in its list is now met.
 */
using System.Collections.Generic;

public class Quest
{
    private string hintId;
    /// <summary>
    /// Set by QuestSystem once the timed activation has been scheduled, so the delayed second pass
    /// activates the quest instead of rescheduling it.
    /// </summary>
    public bool timerLapsed = false;

    public string HintId
    {
        get
        {
            return hintId;
        }
        set
        {
            // Setting a hint id also marks the quest as a hint; nothing here clears IsHint again.
            this.IsHint = true;
            this.hintId = value;
        }
    }

    public List<QuestDependency> ActivationDependency { get; set; }

    public List<QuestDependency> CompleteDependency { get; set; }

    public bool IsHint { get; set; }

    public float timer { get; set; }

    public string Id { get; set; }

    /// <summary>
    /// Проверка задания на выполнение
    /// </summary>
    /// <param name="type">тип зависимости</param>
    /// <param name="value">значение зависимости</param>
    /// <returns>выполнено задание или нет</returns>
    public bool CheckComplete(QuestDependency.DependencyType type, string value)
    {
        // Every dependency sees the event first. Completion is sticky, so dependencies met by
        // earlier events stay met. An empty list returns true.
        for (var i = 0; i < CompleteDependency.Count; i++)
        {
            CompleteDependency[i].Check(type, value);
        }
        for (var i = 0; i < CompleteDependency.Count; i++)
        {
            if (!this.CompleteDependency[i].IsComplete)
            {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// Проверка доступности задания
    /// </summary>
    /// <param name="type">тип зависимости</param>
    /// <param name="value">значение зависимости</param>
    /// <returns>доступно задание или нет</returns>
    public bool CheckActivation(QuestDependency.DependencyType type, string value)
    {
        // Same two passes as CheckComplete, over the activation list.
        for (var i = 0; i < ActivationDependency.Count; i++)
        {
            ActivationDependency[i].Check(type, value);
        }
        for (var i = 0; i < ActivationDependency.Count; i++)
        {
            if (!this.ActivationDependency[i].IsComplete)
            {
                return false;
            }
        }
        return true;
    }

}
