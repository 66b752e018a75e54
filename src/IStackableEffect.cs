/// <summary>
/// Отвечает за определение эффекта, как накладывающегося стека
/// определяет правила для нескольких наложенных эффектов одного типа
/// </summary>
public interface IStackableEffect
{
    /// <summary>
    /// Reports how many stacks are currently applied.
    /// </summary>
    int GetStackCount();

    /// <summary>
    /// Returns one Effect that represents the whole stack.
    /// </summary>
    Effect GetStackedEffect();
}
