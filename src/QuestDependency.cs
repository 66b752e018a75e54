/// <summary>
/// One condition of a quest: a fixed event type and value pair. It becomes complete the first time
/// Check receives the same type with a value string that compares equal (ordinal, case-sensitive).
/// From then on it stays complete, because Check never resets the flag. NONE is what QuestParse
/// assigns when the type attribute is missing or unreadable.
/// </summary>
public class QuestDependency
{
    public enum DependencyType
    {
        NONE = -1,
        BEGIN = 0,
        PickUp = 1,
        LevelUp = 2,
        Kill = 3,
        Build = 4,
        Research = 5,
        Craft = 6,
        Drop = 7,
        CompleteQuest = 8,
        Start = 9,
        Reached = 10,
        Use = 11,
        Collect = 12,
        MouseAction = 13,
        END = 14,
    }

    private DependencyType type;
    private string value;
    private bool isComplete;

    public QuestDependency(DependencyType type, string value)
    {
        this.type = type;
        this.value = value;
    }
    public DependencyType Type
    {
        get
        {
            return type;
        }
    }

    public string Value
    {
        get
        {
            return value;
        }
    }

    public bool IsComplete
    {
        get
        {
            return isComplete;
        }
        set
        {
            isComplete = value;
        }
    }

    /// <summary>
    /// Проверка выполнения зависимости
    /// </summary>
    /// <param name="type">тип зависимости</param>
    /// <param name="value">значение зависимости</param>
    /// <returns>выполнена зависимость или нет</returns>
    public bool Check(DependencyType type, string value)
    {
        if (this.type == type && this.value == value)
        {
            IsComplete = true;
            return true;
        }
        return false;
    }
}
