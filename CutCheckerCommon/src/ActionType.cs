namespace CutChecker.Common
{
    /// <summary>
    /// Представляет типы действий.
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// Тип действий "Момент активации".
        /// </summary>
        ClickAreaAction,

        /// <summary>
        /// Тип действий "Точка".
        /// </summary>
        ClickPointAction,

        /// <summary>
        /// Тип действий "Линия".
        /// </summary>
        DrawLineAction,

        /// <summary>
        /// Тип действий "Замкнутая фигура".
        /// </summary>
        DrawAreaAction,

        /// <summary>
        /// Тип действия "Вопрос с ответом в тектовом варианте".
        /// </summary>
        TextQuestion,

        /// <summary>
        /// Тип действия "Вопрос с ответом в картиночном варианте".
        /// </summary>
        ImageQuestion
    }
}
